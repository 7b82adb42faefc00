/*
 * A view for adding web holes to a member: the user enters each hole, sees a preview on a beam
 * drawing, and then commits the holes back to the member. The constructor takes a copy of the
 * member's scenario design and results. Every change to the entry fields runs ValidateEntry, which
 * builds a preview HoleModel, asks the view model to check it, and enables the add button only
 * when the entry is complete. Adding, deleting or redesigning a hole restores the member from that
 * copy, redraws the beam, stores the drawing, and reruns VerifyHoles, which analyses a clone
 * holding the listed holes. btnAddToProject hands the member, the stored drawing and the opening
 * flag to the view model and raises MemberAdded.
 */
using solsaFen;
using solsaFen.Matrix;
using solsaFen.Members;
using solsaFen.Output;
using solsaFen.Results;
using CommunityToolkit.Maui.Views;
using designIT7.CustomControls;
using designIT7.Models;
using designIT7.ViewModels;
using System.Runtime.CompilerServices;

namespace designIT7.Views;

public partial class WebHoleFull : ContentView
{
    private ScreenViewModel ViewModel;
    private TwoDImageView WebImg;
    /// <summary>
    /// Bytes of the beam drawing taken after the last add, delete or redesign, with no preview hole
    /// on it. This image is what gets handed over when the holes are added to the project.
    /// </summary>
    private byte[] LastGoodWebImg;
    /// <summary>
    /// Stays false until the constructor finishes, so the selection-change events raised while the
    /// controls are set up do not run validation.
    /// </summary>
    private bool mAfterLoad = false;
    calsavikCS_MemberCalculator mMember;
    public EventHandler MemberAdded;
    public EventHandler ClosePopUp;
    public EventHandler<HoleModel> RedrawBeam;
    /// <summary>
    /// Copy of the member's design and results taken when the view opens. btnAdd_Clicked restores
    /// the member from it, so each added hole starts from the state the member had on entry.
    /// </summary>
    calsavikCS_ScenarioDesign OrigDesign;
    private const string UPDATEMEMBER = "Update member";
    /// <summary>
    /// When true, VerifyHoles runs a second analysis that uses the opening-equivalent RLW of wall
    /// point loads.
    /// </summary>
    private bool mCalcWithOpening;

    public WebHoleFull(ScreenViewModel viewmodel, solsaFen.Members.calsavikCS_MemberCalculator member, byte[] SpanImg, bool calcwithopening)
    {
        try
        {
            mCalcWithOpening = calcwithopening;
            this.ViewModel = viewmodel;
            mMember = member;
            // The copy is taken without results and the results are cloned separately, so later
            // edits to mMember do not reach OrigDesign.
            OrigDesign = mMember.ScenarioDesign.CloneWithoutResults();
            OrigDesign.Results = mMember.ScenarioDesign.Results.Clone();
            viewmodel.ResetSpans();

            InitializeComponent();
            this.BindingContext = ViewModel;
            viewmodel.GetSupportList(member);
            cmblocateFrm.SetBinding(Syncfusion.Maui.Inputs.SfComboBox.ItemsSourceProperty, "LocateFrm");
            List<string> haTwoOps = new List<string>();
            txtPosition.Keyboard = Keyboard.Numeric;
            txtHgt.Keyboard = Keyboard.Numeric;
            txtWid.Keyboard = Keyboard.Numeric;
            lblProdSection.Text = (mMember.ScenarioDesign as calsavikCS_MatrixDesign).ProductAndSection.ToStringPretty();
            WebImg = new TwoDImageView(viewmodel, 180);
            WebImg.HorizontalOptions = LayoutOptions.FillAndExpand;
            WebImg.VerticalOptions = LayoutOptions.FillAndExpand;
            WebImg.mAltSpanSuppColl = (member.ScenarioDesign as calsavikCS_MatrixDesign).SpanSupportList;

            // The stckInvalidBackSpan panel is shown when the span list has an outrigger or
            // reinforcement.
            if ((member.ScenarioDesign as calsavikCS_MatrixDesign).SpanSupportList.HasAnOutrigger || (member.ScenarioDesign as calsavikCS_MatrixDesign).SpanSupportList.HasReinforcement)
            {
                stckInvalidBackSpan.IsVisible = true;
            }

            WebImg.Context = TwoDImageView.eContext.JoistHoles;
            WebImg.ProductAndSection = (mMember.ScenarioDesign as calsavikCS_MatrixDesign).ProductAndSection;

            this.stckAdd.Children.Add(WebImg);
            lblProdSection.Text = (mMember.ScenarioDesign as calsavikCS_MatrixDesign).ProductAndSection.ToStringPretty();
            ParentResized();
            viewmodel.AddMemberText = UPDATEMEMBER;
            if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
            {
                btnClose.IsVisible = false;
            }
            // Each of these assignments can raise its selection handler; those handlers reach
            // ValidateEntry, which returns early until mAfterLoad is set on the next line.
            cmbGeometry.SelectedIndex = 0;
            cmblocateFrm.SelectedIndex = 0;
            mAfterLoad = true;
        }
        catch (Exception e) { Globals.HandleException(e, "Error"); }
    }

    /// <summary>
    /// Public so the host can ask for a rebuild and repaint of the beam drawing at its new size,
    /// with no preview hole.
    /// </summary>
    public void ParentResized()
    {
        try
        {
            this.WebImg.Context = TwoDImageView.eContext.JoistHoles;
            WebImg.Rebuild();
            WebImg.canvasView.InvalidateSurface();
        }
        catch (Exception ex) { Globals.HandleException(ex, "Error"); }
    }

    public void LoadCombos()
    {
        try
        {
            cmbGeometry.SelectedIndex = 0;

        }
        catch (Exception ex) { Globals.HandleException(ex, "Error"); }
    }

    /// <summary>
    /// Rebuilds the drawing with temphole shown as a preview; null draws only the holes the view
    /// model already has.
    /// </summary>
    void DoRedrawBeam(HoleModel temphole)
    {
        try
        {
            WebImg.Context = TwoDImageView.eContext.JoistHoles;
            WebImg.Rebuild(temphole);
            WebImg.canvasView.InvalidateSurface();
        }
        catch (Exception ex) { Globals.HandleException(ex, "Error"); }

    }

    private void btnAdd_Clicked(object sender, EventArgs e)
    {
        try
        {
            // The member is reset to the snapshot before the new hole joins the view model's list,
            // because VerifyHoles analyses a clone of whatever design mMember holds.
            mMember.ScenarioDesign = OrigDesign.CloneWithoutResults();
            mMember.ScenarioDesign.Results = OrigDesign.Results.Clone();
            this.ViewModel.AddWebHole(ViewModel.NewHole);
            cmbGeometry.SelectedIndex = 0;
            this.btnAdd.IsEnabled = false;
            // Redraws with no preview, then saves that image as the last good drawing before the
            // holes are verified.
            DoRedrawBeam(null);
            LastGoodWebImg = WebImg.GetImageBytes();
            btnAddToProject.IsEnabled = VerifyHoles();
        }
        catch (Exception ex) { Globals.HandleException(ex, "Error"); }

    }

    /// <summary>
    /// Each failed check overwrites lblError, so when several checks fail only the last message is
    /// shown. The order is position, height, width, left/right, then locate-from.
    /// </summary>
    private void ValidateEntry(int cnt = 0)
    {
        try
        {
            decimal tempDecPos = -1;
            int tempHgt = -1;
            int tempWid = -1;
            lblError.Text = "";
            decimal tempDecPos85 = -1;

            if (mAfterLoad)
            {
                if (!string.IsNullOrWhiteSpace(this.txtPosition.Text))
                {
                    if (!decimal.TryParse(this.txtPosition.Text, out tempDecPos))
                    {
                        lblError.Text = "Invalid Position";
                    }
                    else
                    {
                        // Position must lie between 0 and the total length of spans and supports.
                        // A value of exactly 0 passes here, but the check below needs a position
                        // above 0, so no hole is built for it.
                        if (tempDecPos < 0 || tempDecPos > (decimal)this.ViewModel.SpanSuppColl.TotalLengthSpansAndSupports)
                        {
                            lblError.Text = "Hole position is outside the beam length";
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(txtHgt.Text))
                {
                    if (!int.TryParse(this.txtHgt.Text, out tempHgt))
                    {
                        lblError.Text = "Invalid Height";
                    }
                }

                if (!string.IsNullOrWhiteSpace(this.txtWid.Text))
                {
                    if (!int.TryParse(this.txtWid.Text, out tempWid))
                    {
                        lblError.Text = "Invalid Width";
                    }
                }


                if (cmbleftOrright.SelectedItem == null)
                {
                    lblError.Text = "Choose a selection from Left or Right";
                }

                if (this.cmblocateFrm.SelectedItem == null)
                {
                    lblError.Text = "Choose a selection from locate from.";
                }

                if (lblError.Text != "")
                {
                    btnAdd.IsEnabled = false;
                    return;
                }
                HoleModel tempHoleModel = null;
                // Uses non-short-circuit & operators, so every operand is evaluated. The switch
                // below compares the upper-cased item text against fixed names.
                if ((this.cmbGeometry.SelectedItem != null) & (this.cmblocateFrm.SelectedItem != null) & (cmbleftOrright.SelectedItem != null) & tempDecPos > 0)
                {
                    // Keeps the position as it was entered, before the shift to the hole centre.
                    tempDecPos85 = tempDecPos;
                    switch (this.cmbGeometry.SelectedItem.ToString().ToUpper())
                    {
                        case "SQUARE":
                            // A square hole is shifted by half its side, using integer division:
                            // position 100 with height 25 gives 100 + 12 = 112.
                            tempDecPos += (decimal)(tempHgt / 2);
                            tempHoleModel = new HoleModel(tempDecPos, calsavikEnumHoleShape.eSqHole, tempHgt, tempHgt, this.cmblocateFrm.SelectedItem.ToString(), cmbleftOrright.SelectedItem.ToString(), tempDecPos85);
                            break;

                        case "CIRCULAR":
                            // A circular hole is not shifted, so the entered position is used as
                            // it is.
                            tempHoleModel = new HoleModel(tempDecPos, calsavikEnumHoleShape.eRoHole, tempHgt, tempHgt, this.cmblocateFrm.SelectedItem.ToString(), cmbleftOrright.SelectedItem.ToString(), tempDecPos85);
                            break;

                        case "RECTANGULAR":
                            // A rectangular hole is shifted by half its width, also with integer
                            // division.
                            tempDecPos += (decimal)(tempWid / 2);
                            tempHoleModel = new HoleModel(tempDecPos, calsavikEnumHoleShape.eRecHole, tempHgt, tempWid, this.cmblocateFrm.SelectedItem.ToString(), cmbleftOrright.SelectedItem.ToString(), tempDecPos85);
                            break;
                    }
                    this.ViewModel.NewHole = tempHoleModel;
                    // The view model sets the preview hole's left position and then validates it
                    // against the member. Any message it leaves in HoleErrorMessage becomes the
                    // error shown.
                    this.ViewModel.CalculateLeftPos(mMember);
                    ViewModel.ValidateHoleEntry(mMember);
                    DoRedrawBeam(tempHoleModel);
                    lblError.Text = tempHoleModel.HoleErrorMessage;
                }
                if (lblError.Text != "")
                {
                    btnAdd.IsEnabled = false;
                    return;
                }
                // The button is disabled first, then enabled only if a hole was built and position
                // and height hold text. Width text is needed too, but only while the width field
                // is enabled.
                btnAdd.IsEnabled = false;
                if (tempHoleModel == null) return;
                if (txtWid.IsEnabled)
                {
                    if (!string.IsNullOrWhiteSpace(this.txtPosition.Text) && !string.IsNullOrWhiteSpace(txtHgt.Text) && !string.IsNullOrWhiteSpace(this.txtWid.Text))
                    {
                        btnAdd.IsEnabled = true;
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(this.txtPosition.Text) && !string.IsNullOrWhiteSpace(txtHgt.Text))
                    {
                        btnAdd.IsEnabled = true;
                    }
                }
            }
        }
        catch (Exception ex) { Globals.HandleException(ex, "Error"); }
    }

    private void txt_TextChanged(object sender, TextChangedEventArgs e)
    {
        ValidateEntry();
    }

    /// <summary>
    /// Each list row's button has that row's HoleModel as its binding context.
    /// </summary>
    private void btnDeleteRow_Clicked(object sender, EventArgs e)
    {
        var btn = sender as Button;
        HoleModel holemodel = btn.BindingContext as HoleModel;
        this.ViewModel.RemoveHoleCommand.Execute(holemodel);
        DoRedrawBeam(null);
        LastGoodWebImg = WebImg.GetImageBytes();
        // With no holes left there is nothing to verify, so adding to the project is disabled
        // without running an analysis.
        if (this.ViewModel.HoleItems.Count == 0)
        {
            btnAddToProject.IsEnabled = false;
        }
        else
        {
            btnAddToProject.IsEnabled = VerifyHoles();
        }
    }

    private void btnRedesign_Clicked(object sender, EventArgs e)
    {
        var btn = sender as Button;
        HoleModel holemodel = btn.BindingContext as HoleModel;
        // Clearing the selection first makes the change handler run even when the shape matches
        // the current selection; that handler ignores index -1. The indexes used are 0 for
        // circular, 1 for square and 2 for rectangular.
        cmbGeometry.SelectedIndex = -1;
        switch (holemodel.HoleShape)
        {
            case calsavikEnumHoleShape.eRoHole: cmbGeometry.SelectedIndex = 0; break;
            case calsavikEnumHoleShape.eSqHole: cmbGeometry.SelectedIndex = 1; break;
            case calsavikEnumHoleShape.eRecHole: cmbGeometry.SelectedIndex = 2; break;
        }
        // The hole is removed and the rest are checked before RedesignHole, so the stored image
        // and the add-to-project state cover only the remaining holes. The redesigned hole is then
        // drawn as a preview.
        this.ViewModel.RemoveHoleCommand.Execute(holemodel);
        DoRedrawBeam(null);
        LastGoodWebImg = WebImg.GetImageBytes();
        btnAddToProject.IsEnabled = this.ViewModel.HoleItems.Count > 0 && VerifyHoles();
        this.ViewModel.RedesignHole(holemodel);
        DoRedrawBeam(holemodel);
    }

    /// <summary>
    /// Returns true only if the analysis succeeds and no listed hole has an error afterwards. A
    /// thrown exception also makes it return false.
    /// </summary>
    bool VerifyHoles()
    {
        try
        {
            // Single-element array passed by ref to the analysis and then to UpdateHoleMessages.
            int[] HoleFailNo = { 0 };
            string tError = "";
            // The clone's hole list is cleared and rebuilt from ViewModel.HoleItems, so the
            // analysis sees the listed holes rather than any holes already on the member.
            calsavikCS_ScenarioDesign memberclone = mMember.ScenarioDesign.CloneWithoutResults();
            (memberclone as calsavikCS_MatrixDesign).SpanSupportList.Member_Holes.Clear();
            foreach (HoleModel holemodel in ViewModel.HoleItems)
            {
                (memberclone as calsavikCS_MatrixDesign).SpanSupportList.Member_Holes.Add(new solsaFen.calsavikMemberHole(holemodel));
            }
            // If the analysis fails, the message is shown, hole messages are not updated and
            // false is returned.
            if (!memberclone.AnalyseFloorJoistHole(ref HoleFailNo, ref tError))
            {
                Globals.MessageBox(tError);
                return false;
            }
            else
            {
                if (mCalcWithOpening)//need to re analyse the member with Web Punching Opening Equivalent RLW
                {
                    // When the second analysis runs, its HoleFailNo replaces the first one, and
                    // that second result is what sets the hole messages.
                    HoleFailNo = new int[] { 0 };
                    if (!Assign_Opening_Equiv_RLW(ref HoleFailNo, memberclone)) return false;
                }

                ViewModel.UpdateHoleMessages(HoleFailNo);
            }
            DoRedrawBeam(null);
            // Sets the list's items source again so the rows show the messages that were just
            // updated.
            ItemsListView.ItemsSource = ViewModel.HoleItems;
            if (ViewModel.HasHoleErrors()) return false;
            else return true;
        }
        catch (Exception ex) { Globals.HandleException(ex, "Error"); return false; }
    }

    /// <summary>
    /// Analyses a scenario built from memberclone with the same product and section. Before the
    /// analysis, the RLW of every wall point load with an opening is replaced by its
    /// opening-equivalent value. The analysis error text is dropped here, so a failure returns
    /// false with no message.
    /// </summary>
    bool Assign_Opening_Equiv_RLW(ref int[] HoleFailNo, calsavikCS_ScenarioDesign memberclone)
    {
        try
        {
            calsavikCS_ScenarioDesign tpMemberInit = Globals.CurrentJobElement.CurrentAnalysis.CloneScenarioMember(memberclone, (mMember.ScenarioDesign as calsavikCS_MatrixDesign).ProductAndSection);
            // The new scenario starts with empty results. Its reaction set is sized to the
            // member's support count and its load-case collection is empty.
            tpMemberInit.Results = new calsavikCS_MatrixCollatedScenarioResults();
            (tpMemberInit.Results as calsavikCS_Results).Reactions = new calsavikCS_LoadCaseReactions((mMember.ScenarioDesign as calsavikCS_MatrixDesign).SpanSupportList.SupportCount);
            (tpMemberInit.Results as calsavikCS_Results).LoadCaseCollection = new calsavikColl_LoadCases();

            foreach (solsaFen.calsavikLoads.calsavikPointLoad_Wall pl in (tpMemberInit as calsavikCS_MatrixDesign).AllLoads.PointLoadWallColl)
            {
                // Wall loads whose Opening is 0 or less keep their own RLW.
                if (pl.Opening > 0)
                {
                    pl.RLW = pl.Opening_Equiv_RLW;
                }
            }
            string tError = "";
            if (!tpMemberInit.AnalyseFloorJoistHole(ref HoleFailNo, ref tError)) return false;
            return true;
        }
        catch (Exception ex) { Globals.HandleException(ex, "Error"); return false; }

    }

    private async void btnAddToProject_Clicked(object sender, EventArgs e)
    {
        // mMember is passed by ref, so the view model can replace this view's member reference.
        // The image passed is the last one saved without a preview hole.
        this.ViewModel.AddWebHoleCase(ref mMember, this.LastGoodWebImg, this.mCalcWithOpening);

        if (this.MemberAdded != null)
        {
            this.MemberAdded.Invoke(this, new EventArgs());
        }
        // On small displays this view is hosted on a page of its own, so that page is popped after
        // the add; larger displays close through ClosePopUp.
        if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)// Popup Hosted into new window
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }
    }

    private void btnClose_Clicked(object sender, EventArgs e)
    {
        if (this.ClosePopUp != null)
        {
            this.ClosePopUp.Invoke(this, new EventArgs());
        }
    }

    private void cmbGeometry_Focused(object sender, FocusEventArgs e)
    {
        try
        {
            this.lblHelp.Text = "Select the hole type";
        }
        catch (Exception ex) { Globals.HandleException(ex, "Error"); }
    }

    private void txtHgt_Focused(object sender, FocusEventArgs e)
    {
        try
        {
            this.lblHelp.Text = "Enter the height/diameter of the hole";
            DoFocus(sender);
        }
        catch (Exception ex) { Globals.HandleException(ex, "Error"); }
    }

    private void txtWid_Focused(object sender, FocusEventArgs e)
    {
        try
        {
            this.lblHelp.Text = "Enter the width of the hole";
            DoFocus(sender);
        }
        catch (Exception ex) { Globals.HandleException(ex, "Error"); }
    }

    private void txtPosition_Focused(object sender, FocusEventArgs e)
    {
        this.lblHelp.Text = "Enter the position of the hole from left";
        DoFocus(sender);
    }

    /// <summary>
    /// On a medium-display tablet, this hides the system keyboard and shows a numeric keypad popup
    /// anchored to the focused control. On other devices it does nothing. Because the method is
    /// async void, errors are caught inside it.
    /// </summary>
    async void DoFocus(object sender)
    {
        try
        {
            if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet && Globals.DeviceDisplayType == eDeviceType.MediumDisplay)
            {
                try
                {
                    ((sender as calsavikEntry)).HideSoftInputAsync(CancellationToken.None);
                    NumericKeyboardPopup popup = new NumericKeyboardPopup(sender as View, true);
                    popup.Anchor = sender as View;
                    await Application.Current.MainPage.ShowPopupAsync(popup);

                    return;
                }
                catch (Exception ex) { Globals.HandleException(ex, "Error"); }
            }
        }
        catch (Exception ex) { Globals.HandleException(ex, "Error"); }
    }

    private void cmblocateFrm_Focused(object sender, FocusEventArgs e)
    {
        this.lblHelp.Text = "Select the Locate from";
        DoFocus(sender);
    }

    private void cmbleftOrright_Focused(object sender, FocusEventArgs e)
    {
        try
        {
            this.lblHelp.Text = "Select Left or Right";
            DoFocus(sender);
        }
        catch (Exception ex) { Globals.HandleException(ex, "Error"); }
    }

    private void cmbGeometry_SelectedIndexChanged(object sender, Syncfusion.Maui.Inputs.SelectionChangedEventArgs e)
    {
        try
        {
            if (cmbGeometry.SelectedIndex >= 0)
            {
                switch (cmbGeometry.SelectedItem.ToString().ToUpper())
                {
                    // Circular holes use height as the diameter, so the width field is cleared and
                    // disabled. Square keeps any width text but disables the field. Every other
                    // shape enables it, which makes ValidateEntry require a width.
                    case "CIRCULAR":
                        txtWid.Text = "";
                        txtWid.IsEnabled = false;
                        break;

                    case "SQUARE":
                        txtWid.IsEnabled = false;

                        break;

                    default:
                        txtWid.IsEnabled = true;
                        break;
                }
                ValidateEntry();
            }
        }
        catch (Exception ex) { Globals.HandleException(ex, "Error"); }
    }

    private void cmblocateFrm_SelectionChanged(object sender, Syncfusion.Maui.Inputs.SelectionChangedEventArgs e)
    {
        try
        {
            // Left/right is cleared, and ValidateLeftRight refills its options for the chosen
            // reference. When two options are offered, the second is selected, and otherwise the
            // first, so left/right is set again before validation runs.
            this.cmbleftOrright.SelectedIndex = -1;

            ViewModel.ValidateLeftRight(cmblocateFrm.SelectedItem.ToString(), mMember);

            if (ViewModel.LeftOrRig.Count == 2)
            {
                cmbleftOrright.SelectedIndex = 1;
            }
            else
            {
                cmbleftOrright.SelectedIndex = 0;
            }

            ValidateEntry();
        }
        catch (Exception ex) { Globals.HandleException(ex, "Error"); }
    }

    private void cmbleftOrright_SelectionChanged(object sender, Syncfusion.Maui.Inputs.SelectionChangedEventArgs e)
    {
        try
        {
            ValidateEntry();
        }
        catch (Exception ex) { Globals.HandleException(ex, "Error"); }
    }
}
