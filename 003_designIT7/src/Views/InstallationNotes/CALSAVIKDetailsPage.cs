/*
 * Provides the pages for browsing installation details and for the phone steps of the member
 * calculator. DetailsPage pairs a master list with a detail view: selecting a note gathers related
 * notes into a list that both the inline view and a full-screen copy open, and events from the
 * master list save a note's image as SVG or PNG or build a PDF of the chosen notes' images.
 * CalcResultsPage shows a calculated member's ratios and leads on to its details, its web holes
 * and adding it to a project, raising MemberAdded once a member is added. DeadLoadsPage edits dead
 * loads, redraws the beam as the list changes and commits the loads to the view model on Accept.
 */
using solsaFen;
using solsaFen.Members;
using solsaFen.Results;
using solsaFen.Matrix;
using calsavikScreen_MAUI;
using designIT7.CustomControls;
using designIT7.Models;
using designIT7.ViewModels;
using designIT7.Views.Calculators;
using designIT7.Views.Popups;
using Microsoft.Maui.Controls.Internals;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using Syncfusion.Maui.ListView.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Maui.Views;

namespace designIT7.Views.InstallationNotes
{

	public class DetailsPage : BaseContentPage
	{
		DetailItemView mDetailItemView;
		DetailsMasterView mDetailsMasterView;
		/// <summary>
		/// The selected note plus its related notes from the last selection; the full-screen view
		/// reopens this same list.
		/// </summary>
		List<calsavikCS_InstallationNote> lstRelated = new();

		DetailsPageViewModel viewModel;

		public DetailsPage(DetailsPageViewModel.calsavikStartUpDisplay startupoption, CustomControls.designITNavigationPage.eBackButtonStyle backbuttonstyle)
			: base(backbuttonstyle)
		{
			try
			{
				var grid = new Grid()
				{
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};

				// A single star row; the columns below decide whether the detail view gets room of
				// its own.
				grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });

				//If this is for a small display, ignore detail view because we'll launch it when we select a detail in the masterview
				if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
				{
					grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
				}
				else
				{
					// Wide layouts split one third for the master list and two thirds for the
					// detail view.
					grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
					grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
				}

				TitleType = eTitleType.ShowTitleImg;
				ShowIJoistInfo = true;	//Default to IJIOST
				// Subscriptions are attached before the views are placed, so events raised by the
				// master list from here on reach this page.
				mDetailsMasterView = new DetailsMasterView(startupoption);
				mDetailsMasterView.ShowSolidInfo += Detailsmasterview_ShowSolidInfo;
				mDetailsMasterView.ShowIJoistInfo += Detailsmasterview_ShowIJoistInfo;



				mDetailsMasterView.DetailSelected += OnDetailSelected;

				mDetailItemView = new DetailItemView();
				mDetailItemView.ShowFullScreen += MDetailItemView_ShowFullScreen;
				mDetailItemView.DoClose += DoClose;
				mDetailsMasterView.CrtPDF += mDetailItemCreatePDF;
				mDetailsMasterView.SvImg += mDetailSaveImage;

				Title = "View Installation Details";



				if (Globals.CurrentJobElement != null && Globals.CurrentJobElement.CurrentJob != null)
				{
					ShowProject = false;
				}
				else
				{
					ShowProject = true;
				}

				// Only small displays omit the detail view from the grid; both orientations of a
				// larger display put the master list in column 0 and the detail view in column 1.
				if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
				{
					//On a smaller device, just dispaly the mastervew on its own.
					grid.Add(mDetailsMasterView, 0, 0);
				}
				else if (Application.Current.MainPage.Width > Application.Current.MainPage.Height)
				{
					grid.Add(mDetailsMasterView, 0, 0);
					grid.Add(mDetailItemView, 1, 0);
				}
				else
				{
					grid.Add(mDetailsMasterView, 0, 0);
					grid.Add(mDetailItemView, 1, 0);
				}

				Content = grid;
			}
			catch (Exception ex)
			{
				Globals.HandleException(ex, "DetailsPage.ctor");
			}
		}
		private async void DoClose(object? sender, EventArgs e)
		{
			await Navigation.PopAsync();
		}
		/// <summary>
		/// e holds the note name at index 0 and the wanted extension at index 1. Only embedded
		/// images whose resolved name ends in ".svg" are handled; any other name saves nothing.
		/// </summary>
		private async void mDetailSaveImage(object sender, string[] e)
		{
			Assembly assembly = GetType().GetTypeInfo().Assembly;

			Stream stream = null;
			string ntename = e[0];
			string ext = e[1];
			MemoryStream newstream = new MemoryStream();

			string imagename = CALSAVIKImagery.SvgVersionName(ntename, Globals.CurrentJobElement.CurrentCountryNumber);
			if (!string.IsNullOrEmpty(imagename) && imagename.EndsWith(".svg"))
			{
				using (stream = assembly.GetManifestResourceStream("designIT7.Resources.DITImages." + imagename))
				{
					// An extension other than ".svg" or ".png" leaves newstream empty, and an
					// empty file is then saved under the SVG name.
					if (ext == ".svg")
					{
						var x = GetConvertedImageBytes(stream);
						newstream = new MemoryStream(x);
					}
					else if (ext == ".png")
					{
						SKSvg svgimage = new();
						svgimage.Load(assembly.GetManifestResourceStream("designIT7.Resources.DITImages." + imagename));

						using SKBitmap bitmap = new((int)svgimage.CanvasSize.Width, (int)svgimage.CanvasSize.Height);
						using SKCanvas canvas = new(bitmap);
						// The white fill gives the PNG an opaque background where the drawing
						// leaves pixels transparent.
						canvas.Clear(SKColors.White);
						canvas.DrawPicture(svgimage.Picture);

						SKImage.FromBitmap(bitmap).Encode().SaveTo(newstream);
						// The stream is rewound so the saver reads the PNG from its first byte.
						newstream.Position = 0;
						imagename = imagename.Replace(".svg", ".png");
					}

				}

				// Falls back to the project folder when the platform reports no app data
				// directory.
				string newfolder = FileSystem.Current.AppDataDirectory; // AppDataDirectory
				if (string.IsNullOrWhiteSpace(newfolder))
				{
					newfolder = Globals.GetProjectFolder().FullName;
				}

				FileSaverResult result = null;

				result = await FileSaver.Default.SaveAsync(newfolder, imagename, newstream);

				if (result.IsSuccessful)
				{
					FileInfo fInfo = new FileInfo(result.FilePath);
					// The directory the user actually saved to is remembered in the settings for
					// later saves.
					Helpers.DITSettings.SaveFolder = fInfo.DirectoryName;
					result.EnsureSuccess();
					newstream.Close();
				}
			}
		}
		/// <summary>
		/// Gathers the image names of every note with a non-empty NoteID, builds a PDF from them
		/// and shows it in a popup only when a file name comes back.
		/// </summary>
		private async void mDetailItemCreatePDF(object sender, List<calsavikCS_InstallationNote> e)
		{
			if (!(e is null))
			{
				Dictionary<string, string> notelist = new Dictionary<string, string>();
				foreach( var item in e)
				{
					if(item.NoteID != "")
					{
						solsaFen.designITLists.ALLINSTALLATIONNOTES(Globals.CurrentJobElement.CurrentCountry).GetImageNames(item.NoteID, ref notelist);
					}
				}

				// Removes duplicate image names while keeping the dictionary's enumeration order;
				// for values x.svg, y.svg, x.svg the list becomes x.svg, y.svg, so a shared image
				// is printed once.
				List<string> imagenames = new();
				foreach (KeyValuePair<string, string >kvp in notelist)
				{
					if (!imagenames.Contains(kvp.Value))
					{
						imagenames.Add(kvp.Value);
					}
				}

				string pdfname = await CreateInstallPDF(imagenames);
				if (!string.IsNullOrEmpty(pdfname))
				{
					CertificatePage cp = new CertificatePage("Installation Details", false, pdfname, Width, Height);
					await Application.Current.MainPage.ShowPopupAsync(cp);
				}
			}
		}

		/// <summary>
		/// Builds the PDF to a temporary path and returns that path, or an empty string when
		/// writing fails. Two images give six elements: header, image, line, image, line and the
		/// closing text.
		/// </summary>
		public static async Task<string> CreateInstallPDF(List<string> ImageList)
		{

			string tmp = "";
			tmp = Globals.GetTempPDFName();

			List<solsaFen.Members.calsavikCS_DCElement> PDFElements = new();


			solsaFen.Members.calsavikCS_DCElementHeader hdr = new(Globals.CurrentJobElement.CurrentCountry);
			PDFElements.Add(hdr);

			foreach (var item in ImageList)
			{
				// Each image is followed by a line element that separates it from the next one.
				var image = new solsaFen.Members.calsavikCS_DCElementImage(item, calsavikCS_DCElementImage.enumOrientation.Horizontal);
				PDFElements.Add(image);
				PDFElements.Add(new calsavikCS_DCElementLine());
			}

			string htmlEnd = calsavikCS_GlobalProcedures.GetDCertString("HTMLEND");
			solsaFen.Members.calsavikCS_DCElementText LastPara = new(htmlEnd);

			PDFElements.Add(LastPara);

			var rpt = new Services.PrintReport(PDFElements, tmp);

			var result = await rpt.WritePDF();
			if (result is true)
			{
				return tmp;
			}
			else
			{
				return "";
			}
		}
		private async void SaveImage(byte[] imageBytes, string fileName)
		{


		}
		private void MDetailItemSaveImage(object sender, EventArgs e)
		{

		}
		/// <summary>
		/// Reads the whole stream, decodes it as UTF-8 and re-encodes it as ASCII, so any non-ASCII
		/// character comes out as '?' while plain ASCII SVG text passes through unchanged.
		/// </summary>
		private static byte[] GetConvertedImageBytes(Stream stream)
		{
			MemoryStream tmp = new MemoryStream();
			stream.CopyTo(tmp);
			var imagebytes = tmp.ToArray();

			var svgtext = System.Text.Encoding.UTF8.GetString(imagebytes);
			return System.Text.Encoding.ASCII.GetBytes(svgtext);
		}
		/// <summary>
		/// The Solid and I-joist flags are set as opposites, and the icons are reloaded to match.
		/// </summary>
		private void Detailsmasterview_ShowIJoistInfo(object? sender, EventArgs e)
		{
			ShowSolidInfo = false;
			ShowIJoistInfo = true;
			ReloadIcons();
		}

		private void Detailsmasterview_ShowSolidInfo(object? sender, EventArgs e)
		{
			ShowSolidInfo = true;
			ShowIJoistInfo = false;
			ReloadIcons();
		}

		/// <summary>
		/// Builds the related list and opens it in the detail view. On a small display a fresh
		/// detail view on a pushed page replaces the field first, so OpenDetail and later size
		/// updates reach the pushed view.
		/// </summary>
		private void OnDetailSelected(object? sender, EventArgs<calsavikCS_InstallationNote> e)
		{
			try
			{
				calsavikCS_InstallationNote tmiNote = e.Value;
				if (!(tmiNote is null))
				{
					if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
					{
						var cp = new ContentPage()
						{
							Title = "Installation Detail",
						};

						mDetailItemView = new DetailItemView();
						cp.Content = mDetailItemView;

						// The push is not awaited, so the list is built and opened while the
						// navigation runs.
						Application.Current.MainPage.Navigation.PushAsync(cp);
					}

					// The selected note always comes first. A note from the current analysis joins
					// when it shares the product and its Group contains any entry of the selected
					// note's GroupList; for GroupList A, B, a note of the same product whose Group
					// contains B is added once, and the break stops further checks of that note.
					lstRelated = new List<calsavikCS_InstallationNote>();
					lstRelated.Add(tmiNote);
					foreach (var newNote in Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.Cast<calsavikCS_InstallationNote>())
					{
						if (tmiNote != newNote)
						{
							if (tmiNote.Product == newNote.Product)
							{
								foreach (var item in tmiNote.GroupList)
								{
									if (newNote.Group.Contains(item) && !lstRelated.Contains(newNote))
									{
										lstRelated.Add(newNote);
										break;
									}
								}
							}
						}
					}


					mDetailItemView.OpenDetail(lstRelated);
				}
			}
			catch (Exception ex)
			{
				Globals.HandleException(ex, "OnDetailSelected");
			}
		}

		/// <summary>
		/// Opens a separate full-screen detail view on the last related list, leaving the inline
		/// view as it is.
		/// </summary>
		private void MDetailItemView_ShowFullScreen(object? sender, EventArgs e)
		{
			ContentPage cp = new ContentPage()
			{
				Title = "Installation Detail",
			};

			DetailItemView tmpViewItem = new DetailItemView()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				IsFullScreen = true
			};
			tmpViewItem.OpenDetail(lstRelated);

			// When the full-screen page goes away, the full-screen button of that temporary view
			// is shown again.
			cp.Disappearing += (s, e) =>
			{
				tmpViewItem.ShowFullScreenBtn();
			};

			cp.Content = tmpViewItem;

			Application.Current.MainPage.Navigation.PushAsync(cp);
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			// Passes the page size to whichever detail view the field currently holds, which after
			// a small-display selection is the pushed one.
			mDetailItemView.NewSz = new Microsoft.Maui.Graphics.Size(width, height);
		}

	}

	public class ProductInfoPage: ContentPage
	{

		/// <summary>
		/// Context selects the strings: Context plus "_HDR" gives the bold heading and Context
		/// alone gives the body, both looked up for the supplier preference in the settings. The
		/// empty label serves as a spacer between them.
		/// </summary>
		public ProductInfoPage(string Context)
		{
			var vwLayout = new StackLayout()
			{
				Padding = 10,
				Children =
				{
					new Label()
					{
						Text = solsaFen.CALSAVIKExternal.GetStringForContext(Helpers.DITSettings.SupplierPreferenceEnum,Context + "_HDR"),
						FontAttributes = FontAttributes.Bold,
					},


					new Label()
					{
						Text = "",
					},
					new Label
					{
						Text =solsaFen.CALSAVIKExternal.GetStringForContext(Helpers.DITSettings.SupplierPreferenceEnum, Context),
					},



				}
			};
			Content = vwLayout;
		}
	}

}

namespace designIT7.Views.Calculators
{
	public class CalcResultsPage : BaseContentPage
	{
		readonly ScreenViewModel? mViewModel;
		readonly CalculatorModel? mCalculatorModel;
		/// <summary>
		/// Span drawing bytes, passed on to the web-holes page and to AddJoistToProject.
		/// </summary>
		readonly byte[]? mSpanBytes;
		TwoDImageView? mSpanImg;
		Grid? mgrdResults;
		StackLayout mStckButtons;
		public EventHandler? MemberAdded;

		CustomControls.calsavikButton btnAddMember;

		calsavikCS_MemberCalculator mMember;

		/// <summary>
		/// The phone's result of the joist-and-hole calculator: the beam, the chosen member and
		/// its options (details, holes, add to the project).
		/// </summary>
		public CalcResultsPage(ScreenViewModel viewModel, calsavikCS_MemberCalculator member, byte[] spanBytes) : base(designITNavigationPage.eBackButtonStyle.Back)
		{
			mViewModel = viewModel;
			mMember = member;
			mSpanBytes = spanBytes;
			Title = "Results";
			mSpanImg = new TwoDImageView(viewModel, 60) { HeightRequest = 150 };
			// Row 0 holds the product and section spanning all three columns, row 1 the headers,
			// row 2 the spans. Rows 3 and 4 appear only for a cantilever of non-zero length.
			mgrdResults = new Grid() { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) } };
			mgrdResults.Add(CreateGridLabel(member.ProductAndSection().ToStringPretty(), true), 0, 0);
			mgrdResults.SetColumnSpan(mgrdResults.Children[0], 3);
			// Header and value cells get the same handlers, so tapping either opens the same
			// explanation.
			AddRatioRow(1, CreateGridLabel(""), CreateUnderlineLabel("Rigidity Ratio", true), CreateUnderlineLabel("Capacity Ratio", true), HeaderRR_Tapped, HeaderCR_Tapped);
			calsavikCS_MatrixCollatedScenarioResults res = member.ScenarioDesign.Results;
			AddRatioRow(2, CreateGridLabel("Spans"), CreateRatioLabel((double)res.LowestRigidityRatio), CreateRatioLabel(res.LowestStrengthRatio), RatioRR_Tapped, RatioCR_Tapped);
			if (viewModel.SpanSuppColl.CantileverALength > 0)
			{
				AddRatioRow(3, CreateGridLabel("Cantilever A"), CreateRatioLabel((double)res.LowestOH1RigRatio), CreateRatioLabel(res.LowestOH1StrengthRatio), RatioRR_Tapped, RatioCR_Tapped);
			}
			if (viewModel.SpanSuppColl.CantileverBLength > 0)
			{
				AddRatioRow(4, CreateGridLabel("Cantilever B"), CreateRatioLabel((double)res.LowestOH2RigRatio), CreateRatioLabel(res.LowestOH2StrengthRatio), RatioRR_Tapped, RatioCR_Tapped);
			}
			CustomControls.calsavikButton btnView = new CustomControls.calsavikButton() { Text = "View" };
			btnView.Clicked += View_Clicked;
			CustomControls.calsavikButton btnHoles = new CustomControls.calsavikButton() { Text = "Web holes" };
			btnHoles.Clicked += BtnHoles_Clicked;
			// The button text depends on whether a current job exists and is refreshed after a
			// member is added from a holes page.
			btnAddMember = new CustomControls.calsavikButton() { Text = Globals.CurrentJobElement.CurrentJob is null ? Constants.Add_Member_NewProject : Constants.Add_Member_CurrentProject };
			btnAddMember.Clicked += BtnAddMember_Clicked;
			mStckButtons = new StackLayout() { Children = { btnView, btnHoles, btnAddMember } };
			Content = new ScrollView() { Content = new VerticalStackLayout() { Children = { mSpanImg, mgrdResults, mStckButtons } } };
			// The beam image is drawn once the page content has been built.
			DoRedrawBeam();
		}

		/// <summary>
		/// A row of the ratio grid: its caption, the rigidity and the capacity ratio; a tap on either
		/// ratio explains it.
		/// </summary>
		private void AddRatioRow(int row, Label caption, Label rr, Label cr, EventHandler<TappedEventArgs> rrTapped, EventHandler<TappedEventArgs> crTapped)
		{
			TapGestureRecognizer tapRR = new TapGestureRecognizer();
			tapRR.Tapped += rrTapped;
			rr.GestureRecognizers.Add(tapRR);
			TapGestureRecognizer tapCR = new TapGestureRecognizer();
			tapCR.Tapped += crTapped;
			cr.GestureRecognizers.Add(tapCR);
			mgrdResults.Add(caption, 0, row);
			mgrdResults.Add(rr, 1, row);
			mgrdResults.Add(cr, 2, row);
		}

		/// <summary>
		/// The view model's holes are reset before either page opens. I-joists go to the web-holes
		/// page, solid sections to the solid-hole page, and any other cross section only gets the
		/// reset.
		/// </summary>
		private async void BtnHoles_Clicked(object? sender, EventArgs e)
		{
			mViewModel.ResetHoles();
			if (mMember.ScenarioDesign.ProductAndSection.Product.CrossSection == calsavikEnumCrossSection.IJoist)
			{
				PhoneWebHolesPage cp = new PhoneWebHolesPage(mViewModel, mMember, mSpanBytes);
				cp.MemberAdded += CpHoles_OnMemberAdded;

				await Application.Current.MainPage.Navigation.PushAsync(cp);

			}
			else if (mMember.ScenarioDesign.ProductAndSection.Product.CrossSection == calsavikEnumCrossSection.Solid)
			{
				SolidHolePage cp = new SolidHolePage(mViewModel, mMember);
				cp.MemberAdded += CpHoles_OnMemberAdded;

				await Application.Current.MainPage.Navigation.PushAsync(cp);


			}

		}
		/// <summary>
		/// Refreshes the button text, since adding a member can change whether a current job
		/// exists, then passes the notification on to this page's subscribers.
		/// </summary>
		private void CpHoles_OnMemberAdded(object arg1, EventArgs arg2)
		{
			if (Globals.CurrentJobElement.CurrentJob is null)
			{
				btnAddMember.Text = Constants.Add_Member_NewProject;
			}
			else
			{
				btnAddMember.Text = Constants.Add_Member_CurrentProject;
			}

			MemberAdded(this, new EventArgs());
		}

		private async void BtnAddMember_Clicked(object? sender, EventArgs e)
		{
			// Read before the member is added so the message reflects the project state as it was
			// when the user tapped.
			bool NewProject = Globals.CurrentJobElement.CurrentJob is null;
			var tmpmem = await mViewModel.AddJoistToProject(mMember, "Floor joist supporting floor loads only", mSpanBytes);
			bool navhome = await Globals.AddToProjectMessage(NewProject, tmpmem.MemberCode, "data entry");

			MemberAdded(this, new EventArgs());

			// The user's answer to the add message decides whether to return to the root page or
			// go back one page.
			if (navhome is true)
			{
				await Application.Current.MainPage.Navigation.PopToRootAsync();
			}
			else
			{
				await Application.Current.MainPage.Navigation.PopAsync();
			}
		}
		/// <summary>
		/// Sets the image to draw spans and supports, rebuilds it and invalidates the canvas so the
		/// new drawing is painted.
		/// </summary>
		private void DoRedrawBeam()
		{
			mSpanImg.Context = TwoDImageView.eContext.SpansAndSupports;
			mSpanImg.Rebuild();
			mSpanImg.canvasView.InvalidateSurface();
		}

		private async void OnRRClicked(object sender, EventArgs e)
		{
			string strText = CALSAVIKExternal.GetStringForAll("RREXPLAINED");
			if (!string.IsNullOrEmpty(strText) && !string.IsNullOrEmpty(strText))
			{
				htmlPopup helpPopup = new htmlPopup(strText, "Rigidity Ratio Explained", 800, 400);
				await Application.Current.MainPage.ShowPopupAsync(helpPopup);
			}
		}
		private async void OnCRClicked(object sender, EventArgs e)
		{
			string strText = CALSAVIKExternal.GetStringForAll("CREXPLAINED");
			if (!string.IsNullOrEmpty(strText) && !string.IsNullOrEmpty(strText))
			{
				htmlPopup helpPopup = new htmlPopup(strText, "Capacity Ratio Explained", 800, 300);
				await Application.Current.MainPage.ShowPopupAsync(helpPopup);
			}
		}

		private async void View_Clicked(object? sender, EventArgs? e)
		{
			try
			{
				var view = new Views.ResultDetails.ResultDetailsPhonePage(mMember);
				await Application.Current.MainPage.Navigation.PushAsync(view);
			}
			catch (Exception ex)
			{
				Globals.HandleException(ex, "Error");
			}
		}

		/// <summary>
		/// Shows the ratio with one decimal, 23.46 as "23.5". Red marks a value below 1.0, and the
		/// test uses the unrounded value, so 0.96 shows as "1.0" in red.
		/// </summary>
		private Label CreateRatioLabel(double ratio)
		{
			Label tmplabel = new Label()
			{

				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = Colors.Black,
			};

			tmplabel.Text = ratio.ToString("####0.0"); // "23.5"

			if (ratio < 1.0)
			{
				tmplabel.TextColor = Colors.Red;
			}

			return tmplabel;
		}

		private Label CreateGridLabel(string str, bool ishdr = false )
		{
			Label tmplabel = new Label()
			{

				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = Colors.Black,

			};

			if(ishdr)
			{
				tmplabel.BackgroundColor = (Color)Application.Current.Resources["CALSAVIK38"];
			}

			tmplabel.Text = str;
			return tmplabel;
		}

		private calsavikLabel CreateUnderlineLabel(string str, bool ishdr =false)
		{
			calsavikLabel tmplabel = new calsavikLabel()
			{

				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = Colors.Black,
			};

			if(ishdr)
			{
				tmplabel.BackgroundColor = (Color)Application.Current.Resources["CALSAVIK38"];
			}

			tmplabel.Text = str;

			return tmplabel;			
		}

		/// <summary>
		/// The four tap handlers only forward to the click handlers with empty event args.
		/// </summary>
		void RatioRR_Tapped(System.Object s, Microsoft.Maui.Controls.TappedEventArgs e)
		{
			OnRRClicked(s, new EventArgs());
		}

		void RatioCR_Tapped(System.Object s, Microsoft.Maui.Controls.TappedEventArgs e)
		{
			OnCRClicked(s, new EventArgs());
		}

		void HeaderRR_Tapped(System.Object s, Microsoft.Maui.Controls.TappedEventArgs e)
		{
			OnRRClicked(s, new EventArgs());
		}

		void HeaderCR_Tapped(System.Object s, Microsoft.Maui.Controls.TappedEventArgs e)
		{
			OnCRClicked(s, new EventArgs());
		}
	}
	public class DeadLoadsPage : BaseContentPage
	{
		public EventHandler? UpdateMainPage;

		DeadLoadView mDeadLoadsView;

		ScreenViewModel mScreenViewModel;

		Button btnAccept;
		public TwoDImageView? BeamImage;

		/// <summary>
		/// The phone's dead-load editor: the beam with its loads above the load list.
		/// </summary>
		public DeadLoadsPage(ScreenViewModel viewModel, designITNavigationPage.eBackButtonStyle backbuttonstyle) : base(backbuttonstyle)
		{
			// The loads are reset before the view's list is filled from the view model, so the
			// editor starts from the model's current dead loads.
			mScreenViewModel = viewModel;
			Title = "Dead loads";
			BeamImage = new TwoDImageView(viewModel, 60) { HeightRequest = 150 };
			mDeadLoadsView = new DeadLoadView(viewModel.WhichSystem);
			viewModel.ResetLoads();
			mDeadLoadsView.ViewModel.SetDeadLoads(viewModel);
			// Each change in the load list redraws the beam straight away.
			mDeadLoadsView.UpdateMainPage += RedrawBeam;
			btnAccept = new Button() { Text = "Accept" };
			btnAccept.Clicked += BtnAccept_Clicked;
			Content = new ScrollView() { Content = new VerticalStackLayout() { Children = { BeamImage, mDeadLoadsView, btnAccept } } };
		}

		/// <summary>
		/// Called from outside after a size change, so the beam is rebuilt to fit and repainted.
		/// </summary>
		public void ParentResized()
		{
			BeamImage.Rebuild();
			BeamImage.canvasView.InvalidateSurface();
		}

		private async void BtnAccept_Clicked(object? sender, EventArgs e)
		{
			// A half-filled entry only triggers a warning; accepting still continues once the
			// message is closed.
			if (mDeadLoadsView.EntryStarted() is true)
			{
				await Globals.MessageBox("There was some data entered in the entry fields. Please ensure all loading is correct before calculation", "Data entered");
			}

			// The loads are committed and the page closes only when a subscriber is attached; with
			// none, Accept changes nothing and the page stays open.
			if (!(UpdateMainPage is null))
			{
				mScreenViewModel.AcceptTempDeadAndLiveLoads();

				UpdateMainPage(this, new EventArgs());
				await Navigation.PopAsync();
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			mDeadLoadsView.OnAppearing();
		}

		private void RedrawBeam(object sender, EventArgs e)
		{
			// The image collection receives the edited loads before acceptance, so the beam shows
			// changes that are not yet committed.
			mScreenViewModel.AllLoadsImageColl.DeadLoadUDLColl = mDeadLoadsView.ViewModel.GetDeadLoads();
			BeamImage.Rebuild();
			BeamImage.canvasView.InvalidateSurface();
		}

		private void DoRedrawBeam()
		{
			BeamImage.Rebuild();
			BeamImage.canvasView.InvalidateSurface();
		}
	}
}
