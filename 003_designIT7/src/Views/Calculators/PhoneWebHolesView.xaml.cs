/*
 * Lets the user enter web holes for a joist member, preview them on a beam drawing, check them
 * with a joist-hole analysis and save the result to the project. The constructor snapshots the
 * member's design. Typing in the entries runs ValidateEntry, which builds a preview HoleModel and
 * enables the Add button. Adding, deleting or redesigning a hole changes the view model's hole
 * list, and VerifyHoles then re-analyses a clone of the design to decide whether the list can be
 * sent to the project. SimpleHoleView separately shows a hole distance report and can export it as
 * a PDF.
 */
using solsaFen;
using solsaFen.Exceptions;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;

using Newtonsoft.Json;

using Syncfusion.Maui.Buttons;
using designIT7.CustomControls;

using designIT7.Views.PDFViews;
using designIT7.Models;
using designIT7.Services;


namespace designIT7.Views.Calculators
{
    public partial class PhoneWebHoleView : ContentView
    {
        public EventHandler MemberAdded;
        public EventHandler ClosePopUp;

        private designIT7.ViewModels.ScreenViewModel ViewModel;
		TwoDImageView WebImg;
		byte[] mSpanImg;
        /// <summary>
        /// Set only at the end of the constructor, so text and picker events raised while controls
        /// are set up do not reach ValidateEntry's checks.
        /// </summary>
        bool mAfterLoad;
		solsaFen.Members.calsavikCS_MemberCalculator mMember;
		/// <summary>
		/// Copy of the member's design and results taken before any editing; btnAdd_Clicked
		/// restores the member from it.
		/// </summary>
		calsavikCS_ScenarioDesign OrigDesign;
		const string UPDATEMEMBER = "Update member";
        /// <summary>
        /// When true, VerifyHoles runs a second analysis in which wall loads over openings use
        /// their opening-equivalent values.
        /// </summary>
        bool mCalcWithOpening;

        public EventHandler<Models.HoleModel> RedrawBeam;
        public PhoneWebHoleView(designIT7.ViewModels.ScreenViewModel viewmodel, solsaFen.Members.calsavikCS_MemberCalculator member, byte[] SpanImg, bool calcwithopening)
		{
			try
			{
                mCalcWithOpening = calcwithopening;
                ViewModel = viewmodel;
				mMember = member;
                OrigDesign = mMember.ScenarioDesign.CloneWithoutResults();
                OrigDesign.Results = mMember.ScenarioDesign.Results.Clone();
				mSpanImg = SpanImg;
				// Spans are reset before the controls are built and bound to the view model.
				viewmodel.ResetSpans();
				InitializeComponent();

                this.BindingContext = ViewModel;

				txtPosition.Keyboard = Keyboard.Numeric;
				txtHgt.Keyboard = Keyboard.Numeric;
				txtWid.Keyboard = Keyboard.Numeric;

				lblProdSection.Text = ((calsavikCS_MatrixDesign)mMember.ScenarioDesign).ProductAndSection.ToStringPretty();
				WebImg = new TwoDImageView(viewmodel, 180)
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					mAltSpanSuppColl = ((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList
					
				};
                // A member with an outrigger or reinforcement shows the invalid back span notice.
                if (((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList.HasAnOutrigger || ((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList.HasReinforcement)
                {
					stckInvalidBackSpan.IsVisible = true;
                }
				WebImg.Context = TwoDImageView.eContext.JoistHoles;               
				WebImg.ProductAndSection = ((calsavikCS_MatrixDesign)mMember.ScenarioDesign).ProductAndSection;
				stckAdd.Children.Add(WebImg);
                lblProdSection.Text = ((calsavikCS_MatrixDesign)mMember.ScenarioDesign).ProductAndSection.ToStringPretty();

                ParentResized();
                viewmodel.AddMemberText = UPDATEMEMBER;

                if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
				{
                    // On small displays the view fills a page of its own, so the close button that
                    // raises ClosePopUp is hidden.
                    btnClose.IsVisible=false;
				}
                mAfterLoad = true;
            }

            catch (Exception e)
            {
                Globals.HandleException(e, "Error");
            }
        }
        public void ParentResized()
        {
            WebImg.Context = TwoDImageView.eContext.JoistHoles;
            WebImg.Rebuild();
            WebImg.canvasView.InvalidateSurface();
        }
		public void LoadCombos()
		{
			cmbGeometry.SelectedIndex = 0;
		}
		private void DoRedrawBeam(Models.HoleModel temphole)
		{
			WebImg.Context = TwoDImageView.eContext.JoistHoles;
			WebImg.Rebuild(temphole);

			WebImg.canvasView.InvalidateSurface();
        }
		
		/// <summary>
		/// Resets the member to a fresh copy of the snapshot, adds the pending hole, then re-runs
		/// the whole-list check to enable saving to the project.
		/// </summary>
		private void btnAdd_Clicked(object sender, EventArgs e)
		{
			mMember.ScenarioDesign = OrigDesign.CloneWithoutResults();
			mMember.ScenarioDesign.Results= OrigDesign.Results.Clone();
			
			ViewModel.AddWebHole(ViewModel.NewHole);
			cmbGeometry.SelectedIndex = 0;
			btnAdd.IsEnabled = false;
			DoRedrawBeam(null);
			btnAddToProject.IsEnabled=VerifyHoles();
		}
		/// <summary>
		/// Parses position, height and width as whole numbers. An empty field leaves its value at
		/// -1. A later failing field overwrites an earlier message, so width errors show over
		/// height errors and height errors over position errors. The position must lie between 0
		/// and the total span-and-support length, both ends included.
		/// </summary>
		private void ValidateEntry()
		{
			int ixH = -1, ixW = -1, ixD = -1;
			lblError.Text = "";
			if (mAfterLoad)
			{
				if (!string.IsNullOrWhiteSpace(txtPosition.Text))
				{
					if (!int.TryParse(txtPosition.Text, out ixH))
					{
						lblError.Text = "Invalid Position";
					}
					else if(ixH<0 | ixH > ViewModel.SpanSuppColl.TotalLengthSpansAndSupports)
					{
						lblError.Text = "Hole position is outside the beam length";
					}
				}
				if (!string.IsNullOrWhiteSpace(txtHgt.Text))
				{
					if (!int.TryParse(txtHgt.Text, out ixD))
					{
						lblError.Text = "Invalid Height";
					}

				}
				if (!string.IsNullOrWhiteSpace(txtWid.Text))
				{
					if (!int.TryParse(txtWid.Text, out ixW))
					{
						lblError.Text = "Invalid Width";
					}

				}
				if (lblError.Text != "")
				{
					btnAdd.IsEnabled = false;
					return;
				}
				designIT7.Models.HoleModel tmphole = null;
				if (cmbGeometry.SelectedItem != null)
				{
					// Square and rectangular positions are moved right by half the hole size,
					// using integer division. A square at position 1000 with height 200 is stored
					// at 1100. A rectangle at 1000 with width 300 is stored at 1150. A circle
					// keeps the typed position.
					switch (cmbGeometry.SelectedItem.ToString().ToUpper())
					{
						case "SQUARE":
							ixH = ixH + ixD / 2;
							tmphole = new Models.HoleModel(ixH, calsavikEnumHoleShape.RECTANGULAR, ixD, ixD);
							break;
						case "CIRCULAR":
							tmphole = new Models.HoleModel(ixH, calsavikEnumHoleShape.CIRCULAR, ixD, ixD);
							break;
						case "RECTANGULAR":
							ixH = ixH + ixW / 2;
							tmphole = new Models.HoleModel(ixH, calsavikEnumHoleShape.OVAL, ixD, ixW);
							break;
						default:
							break;
					}
				}
				ViewModel.NewHole = tmphole;
				if (tmphole == null)
				{
					btnAdd.IsEnabled = false;
					return;
				}
                // The view model checks the preview hole against the member, and any message it
                // finds is read from the hole's HoleErrorMessage below.
                ViewModel.ValidateHoleEntry(mMember);
				DoRedrawBeam(tmphole);
				// With no shape selected, tmphole stays null and the method has already returned.
				lblError.Text = tmphole.HoleErrorMessage;
				if (lblError.Text != "")
				{
					btnAdd.IsEnabled = false;
					return;
				}
				// A disabled width entry (circular or square) means only position and height are
				// required before Add is enabled.
				if (txtWid.IsEnabled)
				{
					if (!string.IsNullOrWhiteSpace(txtPosition.Text) && !string.IsNullOrWhiteSpace(txtHgt.Text) && !string.IsNullOrWhiteSpace(txtWid.Text))
					{
						btnAdd.IsEnabled = true;
					}
					else
					{
						btnAdd.IsEnabled = false;
					}
				}
				else
				{
					if (!string.IsNullOrWhiteSpace(txtPosition.Text) && !string.IsNullOrWhiteSpace(txtHgt.Text) )
					{
						btnAdd.IsEnabled = true;
					}
					else
					{
						btnAdd.IsEnabled = false;
					}
				}
			}
		}
		private void txt_TextChanged(object sender, TextChangedEventArgs e)
		{
			ValidateEntry();
		}
		/// <summary>
		/// The deleted hole is the row's binding context. An emptied list disables saving without
		/// running an analysis; otherwise the remaining holes are re-verified.
		/// </summary>
		private void btnDeleteRow_Clicked(object sender, EventArgs e)
		{
			Models.HoleModel button = (sender as Button)?.BindingContext as Models.HoleModel;
			ViewModel.RemoveHoleCommand.Execute(button);
            DoRedrawBeam(null);
            if (ViewModel.HoleItems.Count == 0)
			{
				btnAddToProject.IsEnabled = false;
			}
			else
			{
				btnAddToProject.IsEnabled = VerifyHoles();
			}

		}
		/// <summary>
		/// Puts a listed hole back into the entry form. The picker is set to -1 first, so the
		/// following assignment always raises SelectedIndexChanged even when the index does not
		/// change, and the handler ignores -1. Shapes map to picker indexes 0, 1 and 2.
		/// </summary>
		private void btnRedesign_Clicked(object sender, EventArgs e)
		{
			Models.HoleModel button = (sender as Button)?.BindingContext as Models.HoleModel;

			cmbGeometry.SelectedIndex=-1;
			switch(button.HoleShape)
			{
				case calsavikEnumHoleShape.CIRCULAR:
					cmbGeometry.SelectedIndex = 0;
					break;
				case calsavikEnumHoleShape.RECTANGULAR:
					cmbGeometry.SelectedIndex = 1;
					break;
                case calsavikEnumHoleShape.OVAL:
                    cmbGeometry.SelectedIndex = 2;
                    break;
            }
			ViewModel.RemoveHoleCommand.Execute(button);
			btnAddToProject.IsEnabled = ViewModel.HoleItems.Count > 0 && VerifyHoles();
            ViewModel.RedesignHole(button);
            DoRedrawBeam(button);
        }
        /// <summary>
        /// Builds a clone of the design whose hole list is replaced by the current HoleItems, then
        /// analyses it. An analysis failure shows its message and returns false. On success the
        /// fail numbers set the per-hole messages, and the result is true only when no hole reports
        /// an error. Any exception also returns false.
        /// </summary>
        private bool VerifyHoles()
		{
			try
			{
				// A one-element array passed by ref, which the analysis may replace.
				int[] iFailNo = { 0 };
				string errmsg = string.Empty;

				calsavikCS_ScenarioDesign memberclone = mMember.ScenarioDesign.CloneWithoutResults();
				((calsavikCS_MatrixDesign)memberclone).SpanSupportList.Member_Holes.Clear();
                foreach (var item in ViewModel.HoleItems)
                {
					((calsavikCS_MatrixDesign)memberclone).SpanSupportList.Member_Holes.Add(new calsavikMemberHole(item));
                }
				
				if (!memberclone.AnalyseFloorJoistHole(ref iFailNo, ref errmsg))
				{
					Globals.MessageBox(errmsg,"");
					return false;
				}
				else
				{
                    if (mCalcWithOpening)
                    {
                        // The fail numbers are reset, so the messages below come only from the
                        // opening-adjusted analysis.
                        iFailNo = new int[] { 0 };
                        if (!Assign_Opening_Equiv_RLW(ref iFailNo, memberclone))
                        {
                            return false;
                        }
                    }
                    ViewModel.UpdateHoleMessages(iFailNo);
                }
				DoRedrawBeam(null);
				ItemsListView.ItemsSource = ViewModel.HoleItems;
				return !ViewModel.HasHoleErrors();
			}
			catch (Exception e)
			{
				Globals.HandleException(e, "Error");
				return false;
			}
		}
        /// <summary>
        /// Clones the member through the current analysis with the member's product and section.
        /// The clone gets fresh, empty results, with reactions sized to the member's support count.
        /// On each wall point load with an opening greater than zero, RLW is replaced by
        /// Opening_Equiv_RLW before the clone is re-analysed. The fail numbers are returned through
        /// HoleFailNo.
        /// </summary>
        private bool Assign_Opening_Equiv_RLW(ref int[] HoleFailNo, calsavikCS_ScenarioDesign memberclone)
        {
            calsavikCS_ScenarioDesign mclone = Globals.CurrentJobElement.CurrentAnalysis.CloneScenarioMember(memberclone, ((calsavikCS_MatrixDesign)mMember.ScenarioDesign).ProductAndSection);
            mclone.Results = new solsaFen.Matrix.calsavikCS_MatrixCollatedScenarioResults();

            ((calsavikCS_Results)mclone.Results).Reactions = new solsaFen.Results.calsavikCS_LoadCaseReactions(((calsavikCS_MatrixDesign)mMember.ScenarioDesign).SpanSupportList.SupportCount);
            ((calsavikCS_Results)mclone.Results).LoadCaseCollection = new solsaFen.Results.calsavikColl_LoadCases();
            foreach (var item in ((calsavikCS_MatrixDesign)mclone).AllLoads.PointLoadWallColl)
            {
                if (item.Opening > 0) item.RLW = item.Opening_Equiv_RLW;
            }
            string errmsg = "";
            if (!mclone.AnalyseFloorJoistHole(ref HoleFailNo, ref errmsg))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Redraws without a preview hole so that the captured image shows only the listed holes.
        /// It hands the image and member to the view model, notifies listeners and, on small
        /// displays, leaves the page this view fills.
        /// </summary>
        private async void btnAddToProject_Clicked(object sender, EventArgs e)
		{
			DoRedrawBeam(null);
			byte[] SpanImage = WebImg.GetImageBytes();
            ViewModel.AddWebHoleCase(ref mMember, SpanImage, mCalcWithOpening);

            MemberAdded?.Invoke(this, new EventArgs());
            if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
            {

                await Application.Current.MainPage.Navigation.PopAsync();
            }
        }

		private void btnClose_Clicked(object sender, EventArgs e)
		{
			ClosePopUp?.Invoke(this, new EventArgs());
			
		}

		/// <summary>
		/// Circular clears and disables width, square disables width but keeps its text, and any
		/// other shape enables it. The entry is then validated again for the new shape.
		/// </summary>
		private void cmbGeometry_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cmbGeometry.SelectedIndex >= 0)
			{
				switch (cmbGeometry.SelectedItem.ToString().ToUpper())
				{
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
		private void cmbGeometry_Focused(object sender, FocusEventArgs e)
		{
			lblHelp.Text = "Select the hole type";
		}

		private void txtHgt_Focused(object sender, FocusEventArgs e)
		{
			lblHelp.Text = "Enter the height/diameter of the hole";
			DoFocus(sender);
		}

		private void txtWid_Focused(object sender, FocusEventArgs e)
		{
			lblHelp.Text = "Enter the width of the hole";
			DoFocus(sender);
		}

		private void txtPosition_Focused(object sender, FocusEventArgs e)
		{
			lblHelp.Text = "Enter the position of the hole from left";
			DoFocus(sender);
		}
		/// <summary>
		/// Only tablets that report a small display type replace the system keyboard: it is hidden
		/// and a numeric keypad popup is anchored to the focused entry.
		/// </summary>
		private async void DoFocus(object sender)
		{
			if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet && Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
			{
				try
				{
					((calsavikEntry)sender).HideSoftInputAsync(System.Threading.CancellationToken.None);
                    NumericKeyboardPopup tmp = new NumericKeyboardPopup((View)sender, true);
					tmp.Anchor = (View)sender;

					var popup = await Application.Current.MainPage.ShowPopupAsync(tmp);
				}
				catch (Exception ex)
				{
					Globals.HandleException(ex, "Error");
				}
			}
			
		}
	}
    public class SimpleHoleView : ContentView
    {

        Grid mGrid;
        List<solsaFen.Members.calsavikCS_DCElement> holereport;
        solsaFen.Engineering_Simple.calsavikCS_hyJOISTHoles mhyjoistHoles;
        int mWidth;
        calsavikButton mbtnEmail;
        calsavikButton mbtnClose;
        bool mPDFFinished;

        string pdffilename;

        /// <summary>
        /// The hole distance report of the simple web-hole calculator, with PDF and close buttons.
        /// </summary>
        public SimpleHoleView(solsaFen.Engineering_Simple.calsavikCS_hyJOISTHoles hyjoistHoles, int width)
        {
            // The report is generated once here and rendered as HTML in the upper star row, with
            // the buttons right-aligned in the auto-height row below.
            mhyjoistHoles = hyjoistHoles;
            mWidth = width;
            holereport = hyjoistHoles.hyJOISTHoleReport();
            mbtnEmail = new calsavikButton() { Text = "PDF" };
            mbtnEmail.Clicked += MbtnEmail_Clicked;
            mbtnClose = new calsavikButton() { Text = "Close" };
            mbtnClose.Clicked += MbtnClose_Clicked;
            mGrid = new Grid() { RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto) } };
            mGrid.Add(new WebView() { Source = new HtmlWebViewSource() { Html = Globals.CreateHtmlFromReportElements(holereport, width) } }, 0, 0);
            mGrid.Add(new HorizontalStackLayout() { Spacing = 10, HorizontalOptions = LayoutOptions.End, Children = { mbtnEmail, mbtnClose } }, 0, 1);
            Content = mGrid;
        }

		private async void MbtnClose_Clicked(object sender, EventArgs e)
		{
            await Application.Current.MainPage.Navigation.PopAsync();
		}

		private async void EmilBtn_Clicked(object sender, EventArgs e)
        {
            string strFilePath = Globals.CurrentJobElement.FullFileName;
        }
		/// <summary>
		/// Generates the report again, writes it to a temporary PDF and titles it "Hole distance",
		/// followed by the project name when a job is open. Android pushes a certificate page;
		/// other platforms show a popup sized to this view.
		/// </summary>
		private async void MbtnEmail_Clicked(object sender, EventArgs e)
		{
			try
			{

                string filename = Globals.GetTempPDFName();
                PrintReport x = new PrintReport(mhyjoistHoles.hyJOISTHoleReport(), filename);
                if (await x.WritePDF())
                {
                    if (!string.IsNullOrEmpty(filename))
                    {

                        string t = "Hole distance" ;
						if (Globals.CurrentJobElement.CurrentJob != null)
						{								
							t = t + ": " + Globals.CurrentJobElement.CurrentJob.ProjectName;

						}
                        if(Globals.DevicePlatform== DevicePlatform.Android)
						{
							AndroidCertificatePage tmppdfview = new AndroidCertificatePage(t, filename);
							await Application.Current.MainPage.Navigation.PushAsync(tmppdfview);
                        }
                        else
						{
                            CertificatePage tmppdfview = new CertificatePage(t, true, filename, this.Width, this.Height);

                            await Application.Current.MainPage.ShowPopupAsync(tmppdfview);
                        }
					}
                }
            }
            catch (Exception ex)
            {
            }

        }
        private void MhtmltopdfService_PDFComplete(object sender, string e)
        {
            EmailProjectOutput(pdffilename);
        }
        public bool EmailProjectOutput(string filepath)
        {
            try
            {
                EmailSent();

                return true;
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "Error");
                return false;
            }
        }
        /// <summary>
        /// Does nothing where email composing is unsupported; otherwise opens a message with
        /// pdffilename attached.
        /// </summary>
        private async void EmailSent()
        {              
            if (Microsoft.Maui.ApplicationModel.Communication.Email.Default.IsComposeSupported)
            {
                string subject = "Hole Distance";
                string body = "Please find attachment below";

                var message = new Microsoft.Maui.ApplicationModel.Communication.EmailMessage()
                {
                    Subject = subject,
                    Body = body,
                };
                message.Attachments.Add(new Microsoft.Maui.ApplicationModel.Communication.EmailAttachment(pdffilename));

                await Microsoft.Maui.ApplicationModel.Communication.Email.Default.ComposeAsync(message);
            }
        }


    }
    
}
