/*
 * Shows a popup in which the user picks a bracket for one support of the member being calculated,
 * chooses a joint group and a fastener, and runs the bracket check. The constructor builds a grid
 * for I-joists or one for solid/glulam sections. It fills the grid from the current analysis's
 * brackets that fit the member's section, with one row per manufacturer and one tappable label per
 * bracket id, the label's Tag holding the manufacturer. Tapping a label selects it and sets which
 * fastener options apply. Checking a fastener enables the design button, which sends bracket,
 * support number, joint group and fastener to the calculator's results and closes the popup with
 * the result text.
 */
using solsaFen;
using solsaFen.Members;
using CommunityToolkit.Maui.Core.Extensions;
using designIT7.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Collections.Generic;
using static solsaFen.calsavikColl_Brackets;

namespace designIT7.Views.Calculators
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BracketSelectionPage : CommunityToolkit.Maui.Views.Popup
    {
        ScreenViewModel mViewModel;
        private string msg { get; set; }
        /// <summary>
        /// Member calculator; supplies the section used for bracket lookups and the results object
        /// that verifies the chosen bracket.
        /// </summary>
        calsavikCS_MemberCalculator mCalculator;
        TwoDImageView mImage;
        /// <summary>
        /// Every bracket label from the grids, so a tap can clear the highlight on all of them
        /// before marking the new one.
        /// </summary>
        List<designIT7.CustomControls.calsavikLabel> mBrLabels;
        /// <summary>
        /// End marked in the drawing; set from the support in the constructor and reused on every
        /// redraw.
        /// </summary>
        TwoDImageView.eDrawBrackets supportEnd;
        /// <summary>
        /// Label last tapped; its Text (bracket id) and Tag (manufacturer) identify the bracket
        /// when designing. Null until the first tap on a non-empty label.
        /// </summary>
        CustomControls.calsavikLabel selectedLbl;
        double mWidth, mHeight;
        calsavikColl_Brackets.enumDesignBracketsFor mConfigType;
        public eCloseJob PopupResult;
        /// <summary>
        /// Holds only the recognizer created last; each label keeps its own in its
        /// GestureRecognizers.
        /// </summary>
        Microsoft.Maui.Controls.TapGestureRecognizer tap;

        public BracketSelectionPage(ScreenViewModel viewModel, calsavikCS_MemberCalculator memberCalculator, enumDesignBracketsFor configuration_Type, double parentwidth, double parentheight)
        {
            mViewModel = viewModel;
            this.Size = new Microsoft.Maui.Graphics.Size(700, 700);
            InitializeComponent();
            BindingContext = mViewModel;
            mViewModel.JoistVisible = ((calsavikCS_MatrixDesign)memberCalculator.ScenarioDesign).ProductAndSection.Product.CrossSection == calsavikEnumCrossSection.Joist;
            mViewModel.SolidVisible = ((calsavikCS_MatrixDesign)memberCalculator.ScenarioDesign).ProductAndSection.Product.CrossSection == calsavikEnumCrossSection.SolidOrGlulam;
            lblMember.Text = ((calsavikCS_MatrixDesign)memberCalculator.ScenarioDesign).ProductAndSection.ToStringPretty();
            mCalculator = memberCalculator;

            // Must be set before the joist grid is built, because AddBracketsToJoistGrid reads it
            // to decide on the top mount column.
            mViewModel.showTopMount = calsavikColl_Brackets.ShowTopMountBrackets(mCalculator, configuration_Type);
            // For any other cross section neither grid is filled.
            if (memberCalculator.ProductAndSection().Product.CrossSection == calsavikEnumCrossSection.Joist)
            {
                AddBracketsToJoistGrid();
                grdIJoistBrackets.IsVisible = true;
                grdAllSolid.IsVisible = false;
            }
            else if (memberCalculator.ProductAndSection().Product.CrossSection == calsavikEnumCrossSection.SolidOrGlulam)
            {
                AddBracketToSolidGrid();
                grdAllSolid.IsVisible = true;
                grdIJoistBrackets.IsVisible = false;
            }
            mConfigType = configuration_Type;
            // Support A marks the right end, Support B the left, and the combined case neither.
            if (configuration_Type == enumDesignBracketsFor.SupportA)
            {
                lblForBracket.Text = "Support A";
                supportEnd = TwoDImageView.eDrawBrackets.right;
            }
            if (configuration_Type == enumDesignBracketsFor.SupportB)
            {
                lblForBracket.Text = "Support B";
                supportEnd = TwoDImageView.eDrawBrackets.left;
            }
            if (configuration_Type == enumDesignBracketsFor.SupportForBoth)
            {
                lblForBracket.Text = "Support for Both";
                supportEnd = TwoDImageView.eDrawBrackets.none;
            }

            mImage = new TwoDImageView(mViewModel, 150) { HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand, VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand };
            // The drawing raises ForceReDraw when it needs repainting; the handler rebuilds it
            // with supportEnd.
            mImage.ForceReDraw += MImage_ForceReDraw;
            mImage.Context = TwoDImageView.eContext.Brackets;
            stckImage.Children.Add(mImage);
            List<string> Joints = new List<string>();
            if (mCalculator.Country== calsavikEnumCountry.America)
            {
                Joints.Add("J1");
                Joints.Add("J2");
                Joints.Add("J3");
                Joints.Add("J4");
                Joints.Add("J5");
                // These item texts are later parsed with Enum.Parse into calsavikEnumJointGroups,
                // so each one must match an enum member name.
                cmbJointGroup.ItemsSource = Joints;
                // Index 4 is the fifth item, so J5 is selected by default.
                cmbJointGroup.SelectedIndex = 4;
            }
            else
            {
                Joints.Add("JD1");
                Joints.Add("JD2");
                Joints.Add("JD3");
                Joints.Add("JD4");
                Joints.Add("JD5");
                Joints.Add("JD6");
                cmbJointGroup.ItemsSource = Joints;
                // Index 3 selects JD4 from the six items.
                cmbJointGroup.SelectedIndex = 3;
            }
            // Below High display detail the fastener choices and prompt stay hidden until a
            // bracket is tapped; at High they are shown but disabled until then.
            if (Globals.DeviceDisplayDetail != EDeviceDisplayDetail.High)
            {
                radNails.IsVisible = false;
                radScrews.IsVisible = false;
                txtDesign.IsVisible = false;
            }
            else
            {
                radNails.IsEnabled= false;
                radScrews.IsEnabled = false;
            }
        }

        private void MImage_ForceReDraw(object sender, EventArgs e)
        {
            // Rebuild the bracket drawing first, then invalidate the canvas so the new drawing is
            // painted.
            mImage.Rebuild(mImage.Context, supportEnd);
            mImage.canvasView.InvalidateSurface();
        }
        private void Tap_Tapped(object sender, EventArgs e)
        {
            // Each tap starts over: the button is disabled and both fasteners unchecked, so the
            // new bracket needs a fresh fastener choice.
            btnDesignBrackets.IsEnabled = false;
            this.radNails.IsChecked = false;
            this.radScrews.IsChecked = false;
            var lbl = (CustomControls.calsavikLabel)sender;
            var brID = lbl.Text;
            // Labels with empty text fill column slots with no bracket; tapping them changes
            // nothing.
            if (!string.IsNullOrEmpty(brID))
            {
                // The id alone is not the lookup key; it is paired with the manufacturer stored in
                // the label's Tag.
                var bracket = Globals.CurrentJobElement.CurrentAnalysis.BracketCollection.Item(brID, lbl.Tag);
                if (Globals.DeviceDisplayDetail != EDeviceDisplayDetail.High)
                {
                    radNails.IsVisible = bracket.NailType != calsavikEnumFastener.NotAvailable;
                    radScrews.IsVisible = bracket.ScrewType != calsavikEnumFastener.NotAvailable;
                    txtDesign.IsVisible = radNails.IsVisible | radScrews.IsVisible;
                }
                else
                {
                    radNails.IsEnabled = bracket.NailType != calsavikEnumFastener.NotAvailable;
                    radScrews.IsEnabled = bracket.ScrewType != calsavikEnumFastener.NotAvailable;
                }                
                // If both fasteners apply neither is checked and the user must choose. If only one
                // applies it is checked, and its CheckedChanged handler enables the button.
                // Example: NailType NotAvailable and a screw type set leaves only screws enabled,
                // so radScrews becomes checked and design is enabled.
                if (radScrews.IsEnabled & radNails.IsEnabled)
                {
                    radScrews.TextColor = Microsoft.Maui.Graphics.Colors.Black;
                    radNails.TextColor = Microsoft.Maui.Graphics.Colors.Black;
                    btnDesignBrackets.IsEnabled = false;
                }
                else
                {
                    if (radScrews.IsEnabled & !radNails.IsEnabled)
                    {
                        radScrews.TextColor = Microsoft.Maui.Graphics.Colors.Black;
                        radScrews.IsChecked = true;
                    }
                    else if (!radScrews.IsEnabled & radNails.IsEnabled)
                    {
                        radNails.IsChecked = true;
                        radNails.TextColor = Microsoft.Maui.Graphics.Colors.Black;
                    }
                }
                // Clears the highlight on the labels of every grid before the tapped label gets
                // the application's resource colour.
                foreach (var label in mBrLabels)
                {
                    label.BackgroundColor = Microsoft.Maui.Graphics.Colors.White;
                }
                lbl.BackgroundColor = (Microsoft.Maui.Graphics.Color)(Microsoft.Maui.Controls.Application.Current.Resources["CHHORANGE"]);
                this.txtDesign.Text = "Design bracket " + lbl.Text + " using:";
                selectedLbl = lbl;
            }
            
        }


        /// <summary>
        /// Merges brackets into rows keyed by manufacturer in slot 0, putting each bracket id in
        /// column index (1 to 4). Example: (M, B1) at index 1 then (M, B2) at index 2 gives ["M",
        /// "B1", "B2", null, null]. A later bracket of the same manufacturer and column replaces
        /// the earlier id.
        /// </summary>
        void AddBracketsToArray(List<calsavikCS_Bracket> lstBrackets, int index, ref List<string[]> strArr)
        {

            foreach (var bracket in lstBrackets)
            {
                bool Found = false;
                foreach (var arr in strArr)
                {
                    if (arr[0] == bracket.Manufacturer)
                    {
                        arr[index] = bracket.BracketID;
                        Found = true;
                        break;
                    }
                }
                if (!Found)
                {
                    // Five slots: the manufacturer plus four bracket columns; unused slots stay
                    // null and show as empty labels.
                    string[] brackets = new string[5];
                    brackets[0] = bracket.Manufacturer;
                    brackets[index] = bracket.BracketID;
                    strArr.Add(brackets);
                }
            }
        }


        /// <summary>
        /// The brackets that fit the I-joist: face mount of its size, face mount of any fitting
        /// size and, where allowed, top mount; one row per manufacturer.
        /// </summary>
        void AddBracketsToJoistGrid()
        {
            List<string[]> rows = new List<string[]>();
            // The designation coverage gives brackets for this exact size or better; Any gives
            // every bracket that fits.
            List<calsavikCS_Bracket> exact = FittingBrackets(calsavikCS_Bracket.calsavikEnumBracketCoverage.DesignationOrbetter);
            List<calsavikCS_Bracket> any = FittingBrackets(calsavikCS_Bracket.calsavikEnumBracketCoverage.Any);
            AddBracketsToArray(exact.FindAll(b => !b.TopMount), 1, ref rows);
            // Brackets already in column 1 are left out, so each face mount bracket shows once.
            AddBracketsToArray(any.FindAll(b => !b.TopMount && !exact.Contains(b)), 2, ref rows);
            if (mViewModel.showTopMount)
            {
                AddBracketsToArray(any.FindAll(b => b.TopMount), 3, ref rows);
            }
            FillBracketGrid(grdJstBrackets, new[] { "Manufacturer", "Face mount", "Face mount (fits)", "Top mount" }, rows);
        }

        /// <summary>
        /// The brackets that fit the solid section: face mount, and top mount under its own header
        /// where allowed; one row per manufacturer.
        /// </summary>
        void AddBracketToSolidGrid()
        {
            List<string[]> rows = new List<string[]>();
            List<calsavikCS_Bracket> any = FittingBrackets(calsavikCS_Bracket.calsavikEnumBracketCoverage.Any);
            AddBracketsToArray(any.FindAll(b => !b.TopMount), 1, ref rows);
            AddBracketsToArray(any.FindAll(b => b.TopMount), 2, ref rows);
            // The header goes in its own grid with no rows; the body is filled without headers, so
            // its first manufacturer row is row 0.
            FillBracketGrid(grdSolidBracketsHdr, new[] { "Manufacturer", "Face mount", "Top mount" }, new List<string[]>());
            FillBracketGrid(grdSolidBrackets, null, rows);
        }

        List<calsavikCS_Bracket> FittingBrackets(calsavikCS_Bracket.calsavikEnumBracketCoverage coverage)
        {
            calsavikCS_ProductAndSection ps = mCalculator.ProductAndSection();
            // Queries the analysis's bracket collection by the member's number of sections and its
            // section, filtered by coverage.
            return Globals.CurrentJobElement.CurrentAnalysis.BracketCollection.GetBracketForSize(ps.NumSections, ps.Section, coverage);
        }

        /// <summary>
        /// A header row, then a row per manufacturer with a tappable label per bracket id.
        /// </summary>
        void FillBracketGrid(Microsoft.Maui.Controls.Grid grid, string[] headers, List<string[]> rows)
        {
            // Created once and kept across calls; the solid page calls this twice, and the
            // header-only call adds no labels.
            mBrLabels ??= new List<CustomControls.calsavikLabel>();
            int row = 0;
            if (headers != null)
            {
                for (int c = 0; c < headers.Length; c++)
                {
                    grid.Add(new CustomControls.calsavikLabel() { Text = headers[c], FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold }, c, row);
                }
                row++;
            }
            foreach (string[] bracketRow in rows)
            {
                grid.Add(new CustomControls.calsavikLabel() { Text = bracketRow[0] }, 0, row);
                // Rows always have five slots, so every row gets labels in columns 1 to 4 even
                // where there are fewer headers; null ids become empty text.
                for (int c = 1; c < bracketRow.Length; c++)
                {
                    // Tag carries the manufacturer so Tap_Tapped and the design step can look the
                    // bracket up by id and manufacturer.
                    CustomControls.calsavikLabel lbl = new CustomControls.calsavikLabel() { Text = bracketRow[c] ?? "", Tag = bracketRow[0], BackgroundColor = Microsoft.Maui.Graphics.Colors.White };
                    tap = new Microsoft.Maui.Controls.TapGestureRecognizer();
                    tap.Tapped += Tap_Tapped;
                    lbl.GestureRecognizers.Add(tap);
                    mBrLabels.Add(lbl);
                    grid.Add(lbl, c, row);
                }
                row++;
            }
        }

        private async void btnDesignBrackets_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Uses the label from the last tap; its id and manufacturer locate the bracket
                // again.
                var theBracket =  Globals.CurrentJobElement.CurrentAnalysis.BracketCollection.Item(selectedLbl.Text, selectedLbl.Tag);
                // The selected text is parsed by name, so it must match a calsavikEnumJointGroups
                // member exactly.
                var jointGroup = (calsavikEnumJointGroups)(Enum.Parse(typeof(calsavikEnumJointGroups), cmbJointGroup.SelectedItem.ToString()));
                calsavikEnumFastenerType faster;
                // Screws are used whenever nails are not checked.
                if (radNails.IsChecked)
                {
                    faster = calsavikEnumFastenerType.Nail;
                }
                else
                {
                    faster = calsavikEnumFastenerType.Screw;
                }
                string strResult = "";
                int SupportValue;
               
                // Support A maps to 1, Support B to 2, and the combined case to 3.
                if (mConfigType == enumDesignBracketsFor.SupportA)
                {
                    SupportValue = 1;
                }
                else if (mConfigType == enumDesignBracketsFor.SupportB)
                {
                    SupportValue = 2;
                }
                else
                {
                    SupportValue = 3; //this means its for end number 3 or all...ie the support combined forces case
                }

                // VerifyBracket writes its message into strResult through the ref argument; the
                // popup then closes and returns that text as its result. Any exception is shown in
                // a message box and the popup stays open.
                mCalculator.ResultsBase().VerifyBracket(theBracket, calsavikEnumScreenNames.cmnBracketEntryScreen, SupportValue, jointGroup, faster, ref strResult);
                msg = strResult;
                await this.CloseAsync(strResult);

            }
            catch (Exception ex)
            { await Globals.MessageBox(ex.Message, ""); }
        }
        private void radNails_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Unchecking does not disable the button; Tap_Tapped does that when a new bracket is
            // chosen.
            if (e.Value)
                btnDesignBrackets.IsEnabled = true;
            radNails.Opacity = 1;
        }
        private void radScrews_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
                btnDesignBrackets.IsEnabled = true;
            radScrews.Opacity = 1;
        }

        private async void btnClose_Clicked(object sender, EventArgs e)
        {
            // Closes without passing a result, unlike the design button.
            await this.CloseAsync();
        }
    }
}
