/*
 * A calculator page for joists, bearers and lintels in lower storeys. The user first enters spans
 * and supports in a span/support view and accepts them. They then open one load-entry panel at a
 * time into stckData, and each panel's UpdateMainPage event writes its loads into the shared
 * mViewModel.AllLoads and redraws the 2D beam image and the context image scroll view. The Next
 * button warns about entries that were started but not committed, then swaps absMain from grdMain
 * to CalculateView. LoadCalculator compares a text snapshot of spans and loads with the previous
 * one to decide whether to recalculate, and GoBack from CalculateView swaps grdMain back in.
 */
using CommunityToolkit.Maui.Views;
using designIT7.Models;
using designIT7.ViewModels;
using designIT7.Views.Calculators;
using designIT7.Views.ProjectPages;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace designIT7.Views;

public partial class CalculatorContentPage : BaseProjectPage
{
	/// <summary>
	/// Set once at construction; it picks the page title, whether NUM_SECTIONS gets an extra
	/// option, whether perpendicular walls treat the beam as a bearer, and whether accepting spans
	/// opens floor load width entry.
	/// </summary>
	private solsaFen.eCalculatorType mCalcType;

	private DITMenuItem mMenuItem;

	private solsaFen.calsavikEnumSystem mWhichSystem;

	private CalculatorViewModel mViewModel;

	#region Control references
	/// <summary>
	/// Each load panel below is rebuilt every time its button is clicked, and its field keeps the
	/// latest instance so the update handlers can read it and the Next button can ask it whether
	/// entry was started; each stays null until its button is first clicked.
	/// </summary>
	private SpanSupportView mSpanSupportView;

	private TwoDImageView mtwoDImageView;

	private FLWView mFLWView;

	private DeadLoadView mDeadLoadView;

	private LiveLoadView mLiveLoadView;

	private PerpLBWalls mPerpLBWalls;

	private FloorAreaView mFloorAreaView;

	private RoofLoadUDLView mRoofLoadUDLView;

	private RoofLoadConcentratedView mRoofLoadConcentratedView;
	#endregion 

	/// <summary>
	/// Bytes of the rendered 2D image, handed to CalculateView.OnAppearing.
	/// </summary>
	private byte[] SpansSupportImage;

	/// <summary>
	/// Built in the constructor but only shown when the Next button replaces absMain's children
	/// with it.
	/// </summary>
	public DesktopDoCalculateView CalculateView;

	/// <summary>
	/// Spans and loads text captured at the end of the last LoadCalculator; empty until the first
	/// call, so the first calculation always runs.
	/// </summary>
	private string mSnapShot;

	/// <summary>
	/// Set to true when spans are accepted and back to false when entry is cleared.
	/// </summary>
	private bool mSpansEdited;

	/// <summary>
	/// Set only by the common member constructor.
	/// </summary>
	private bool mIsPostProcess;

	//summary: When calcs are done from MemberCommonJoist, this is the member that should replace the calculated values; typically, this will be the member that is being looked at in comparison with the proposed common member
	private solsaFen.Members.calsavikCS_MemberCalculator mCommonMember;

	//summary: When calcs are done from MemberCommonJoist, this is the member that is being looked at in comparison with the proposed common member
	private solsaFen.Members.calsavikCS_MemberCalculator mPostProcessMember;

	//Summary: When doing calcs in context, the this is the member that should be replaced WHEN THE USER SAYS SO
	private solsaFen.Members.calsavikCS_MemberCalculator mMemberToReplace;

	/// <summary>
	/// True is the starting layout, where brd spans two rows and stckImage sits in row 4 spanning
	/// two rows.
	/// </summary>
	private bool DataEntryIsExpanded = true;

	/// <summary>
	/// Used when comparing against a common member: it always runs the joist calculator and hands
	/// the member's first dead load case to the calculate view.
	/// </summary>
	public CalculatorContentPage(solsaFen.Members.calsavikCS_MemberCalculator CommonMember, CalculatorViewModel commonViewModel, solsaFen.calsavikEnumSystem whichsystem, string supplierpreference, DITMenuItem inMenuItem, designIT7.CustomControls.designITNavigationPage.eBackButtonStyle backbuttonstyle, bool ispostprocess, solsaFen.Members.calsavikCS_MemberCalculator MemberToReplace = null) : base(whichsystem, backbuttonstyle)
	{
		mCommonMember = CommonMember;
		mMemberToReplace = MemberToReplace;
		mIsPostProcess = true;

		// Stays null when the member has no serviceability or strength dead load case, and null is
		// then passed on to DesktopDoCalculateView.
		solsaFen.Matrix.calsavikLoadCaseBase DLCollObj = null;
		// The break stops at the first matching case, so a later matching case is ignored.
		foreach (solsaFen.Matrix.calsavikLoadCaseBase LCObj in mCommonMember.ScenarioDesign.LoadCases())
		{
			if (LCObj.LoadCaseId == solsaFen.calsavikEnumLoadCases.SERVICIBILITY_DEAD || LCObj.LoadCaseId == solsaFen.calsavikEnumLoadCases.STRENGTH_DEAD)
			{
				DLCollObj = LCObj;
				break;
			}
		}
		ctor(whichsystem, solsaFen.eCalculatorType.JoistCalculator, supplierpreference, inMenuItem, CommonMember, DLCollObj);

		// These settings must come after ctor, because ctor is what creates mViewModel.
		mViewModel.IsSpecialLoadCase = true;

		mViewModel.CommonTitle = mCommonMember.MemberDescription;
		// The member title is the product and section text followed by " as the common joist".
		mViewModel.MemberTitle = mCommonMember.ScenarioDesign.ProductAndSection.ToStringPretty() + " as the common joist";

		mViewModel.IsPostProcess = true;
	}

	/// <summary>
	/// The standalone entry point, which has no common member and no dead load case for the
	/// calculate view.
	/// </summary>
	public CalculatorContentPage(solsaFen.calsavikEnumSystem whichsystem, solsaFen.eCalculatorType Calctype, string supplierpreference, DITMenuItem inMenuItem, designIT7.CustomControls.designITNavigationPage.eBackButtonStyle backbuttonstyle, bool ispostprocess, solsaFen.Members.calsavikCS_MemberCalculator MemberToReplace = null) : base(whichsystem, backbuttonstyle)
	{
		mMemberToReplace = MemberToReplace;
		ctor(whichsystem, Calctype, supplierpreference, inMenuItem, null, null);
	}

	/// <summary>
	/// Setup shared by both constructors. Any exception is passed to Globals.HandleException, which
	/// leaves the page only partly built.
	/// </summary>
	private void ctor(solsaFen.calsavikEnumSystem whichsystem, solsaFen.eCalculatorType Calctype, string supplierpreference, DITMenuItem inMenuItem, solsaFen.Members.calsavikCS_MemberCalculator CommonMember, solsaFen.Matrix.calsavikLoadCaseBase LCDL)
	{
		try
		{
			mWhichSystem = whichsystem;

			TitleType = BaseContentPage.eTitleType.ShowProjectScreenName;

			ShowMenu = true;

			mMenuItem = inMenuItem;

			mCalcType = Calctype;

			// Must run before grdRHS, imgscrollView, scrollSpanSupportContainer and the other
			// markup-named elements are used below.
			InitializeComponent();

			// Calculator types not listed here get no title from this method.
			if (Calctype == solsaFen.eCalculatorType.JoistCalculator)
			{
				Title = "Joist calculator";
			}
			else if (Calctype == solsaFen.eCalculatorType.BearerCalculator)
			{
				Title = "Bearer calculator";
			}
			else if (Calctype == solsaFen.eCalculatorType.LinteldesignIT)
			{
				Title = "Lintels in lower storey calculator";
			}

			// The fourth argument is true only on the common member path.
			mViewModel = new CalculatorViewModel(mMenuItem, Calctype, whichsystem, CommonMember != null, mMemberToReplace);

			// Starts with an empty loads container; every panel, the 2D image and the snapshot
			// read from this object.
			mViewModel.AllLoads = new solsaFen.calsavikLoads.calsavikAllLoads();

			BindingContext = mViewModel;

			mViewModel.EnableSpansSupport += EnableSpansSupportControl;

			#region Span and support image control
			// Placed in row 0, column 0 of grdRHS, above the data entry area.
			mtwoDImageView = new TwoDImageView(mViewModel, 180)
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};

			grdRHS.Add(mtwoDImageView, 0, 0);

			// A click on a sub-image in the scroll view is routed through DisplayAction.
			imgscrollView.ImageClicked += ImageClicked;
			#endregion

			#region Span and support capture control
			mSpanSupportView = new SpanSupportView(mViewModel);

			// UpdateMainPage only toggles the span edit button, while RedrawBeam copies the spans
			// into the view model and redraws.
			mSpanSupportView.TheViewModel.UpdateMainPage += MSpansAndSupportsView_UpdateMainPage;

			mSpanSupportView.TheViewModel.RedrawBeam += RedrawSpansSupports;

			mSpanSupportView.GotFocus += DisplayContextImage;

			scrollSpanSupportContainer.Content = mSpanSupportView;
			#endregion

			#region Calculation display
			// It receives the same view model, so it sees whatever the panels have written into
			// AllLoads.
			CalculateView = new DesktopDoCalculateView(mViewModel, mCalcType, mWhichSystem, CommonMember, LCDL, mMemberToReplace)
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
			};
			CalculateView.GoBack += DoGoBack;
			// The proportional bounds (0, 0, 1, 1) with all flags proportional make it fill the
			// whole absolute layout.
			AbsoluteLayout.SetLayoutBounds(CalculateView, new Rect(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(CalculateView, AbsoluteLayoutFlags.All);
			#endregion

			#region Display per beam restrictions
			// For bearers and lintels, "3" is added as a choice for NUM_SECTIONS. The cast assumes
			// the field is a combo, and if it is not, the resulting InvalidCastException goes to
			// the catch below.
			if (Calctype == solsaFen.eCalculatorType.BearerCalculator | Calctype == solsaFen.eCalculatorType.LinteldesignIT)
			{
				galriTia.calsavikSCR_InputField SCRI = mViewModel.ScreenObj.FindInputField("NUM_SECTIONS");
				if (SCRI != null)
				{
					galriTia.calsavikSCR_InputFieldCombo ISC = (galriTia.calsavikSCR_InputFieldCombo)SCRI;
					ISC.AddCaptionAndValue("3", "3");
					SCRI.RefreshUIValue = true;
				}
			}
			#endregion 
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "Error");
		}
	}

	/// <summary>
	/// This runs on every appearance, so the span view is refreshed and the beam redrawn each time
	/// the page returns to the screen.
	/// </summary>
	protected override async void OnAppearing()
	{
		base.OnAppearing();

		mSpanSupportView.TheViewModel.OnAppearing();

		mSpanSupportView.TheViewModel.DoRedrawBeam();

		// The snow notice shows only when the overhang strength snow load is positive and the
		// current job is a floor joist system.
		if (Globals.CurrentJobElement.CurrentSnowClass.Ground_SnowLoad_Overhang_Strength > 0 & Globals.CurrentJobElement.CurrentJob.WhichSystem == solsaFen.calsavikEnumSystem.SystemFloorJoists)
		{
			await Globals.MessageBox($"Snow loads will be applied for roofs over structures only, the design of exposed floors/decks are not covered by designIT", "designIT7");
		}
		// On Android the calculate view's error display is hidden each time the page appears.
		if (Globals.DevicePlatform == DevicePlatform.Android)
		{
			CalculateView.MakeErrorsInvisible();
		}
	}

	/// <summary>
	/// Every size change redraws the 2D image, resets the context image to the fixed "BEARING"
	/// action and tells the calculate view to relayout.
	/// </summary>
	protected override void OnSizeAllocated(double width, double height)
	{
		base.OnSizeAllocated(width, height);

		Redraw2DImage();

		DisplayContextImage(this, new ContextImageEventArgs("BEARING"));

		CalculateView.ParentResized();
	}

	/// <summary>
	/// Rebuild recomputes the drawing and InvalidateSurface asks the canvas to repaint it; the
	/// other redraw paths below call the same pair.
	/// </summary>
	private void Redraw2DImage()
	{
		mtwoDImageView.Rebuild();
		mtwoDImageView.canvasView.InvalidateSurface();
	}

	/// <summary>
	/// Handler for the view model's EnableSpansSupport event; it turns span and support entry on or
	/// off.
	/// </summary>
	void EnableSpansSupportControl(object sender, bool toggle)
	{
		mSpanSupportView.EnableControl(toggle);
	}

	private void btnFLW_Clicked(object sender, EventArgs e)
	{
		ShowFLW();
	}

	/// <summary>
	/// This is the pattern every load panel follows: create it, seed it from the view model, clear
	/// stckData, colour the border, add the panel, subscribe to its events, then set the 2D image
	/// context and redraw. Bearer and lintel calculators also reach this method automatically when
	/// spans are accepted and no floor load width loads exist yet.
	/// </summary>
	void ShowFLW()
	{
		try
		{
			mFLWView = new FLWView()
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
			};

			mFLWView.ViewModel.SetFLW(mViewModel);

			stckData.Children.Clear();

			// The border colour marks the open panel: purple for floor load width, blue for dead,
			// green for live, maroon for perpendicular walls, teal for floor area, dark slate blue
			// for roof uniform and dark orange for roof concentrated.
			brd.Stroke = Colors.Purple;

			stckData.Children.Add(mFLWView);

			// Focus is set after the panel is added to stckData.
			mFLWView.FocusOnFLW();

			mFLWView.UpdateMainPage += UpdateFLW;

			mFLWView.DisplayContextImage += DisplayContextImage;

			mFLWView.ExpandContract += ExpandContractDataEntry;

			mtwoDImageView.Context = TwoDImageView.eContext.AllLoads;

			Redraw2DImage();
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "Error");
		}
	}

	private void btnDL_Clicked(object sender, EventArgs e)
	{
		try
		{
			// The dead and live load panels both set TempLoadsForDLLLEntry to the current AllLoads
			// before seeding.
			mViewModel.TempLoadsForDLLLEntry = mViewModel.AllLoads;

			mDeadLoadView = new DeadLoadView(mWhichSystem)
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
			};

			mDeadLoadView.ViewModel.SetDeadLoads(mViewModel);

			//Hide all other images, we need room!
			stckData.Children.Clear();

			brd.Stroke = Colors.Blue;

			stckData.Children.Add(mDeadLoadView);

			mDeadLoadView.UpdateMainPage += UpdateDeadLoads;

			mDeadLoadView.DisplayContextImage += DisplayContextImage;

			mDeadLoadView.ExpandContract += ExpandContractDataEntry;

			mtwoDImageView.Context = TwoDImageView.eContext.AllLoads;

			Redraw2DImage();
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "Error");
		}
	}

	/// <summary>
	/// Swaps the image and entry areas between two row layouts. Collapsing gives brd three rows and
	/// puts stckImage in row 5 with a span of 1, and expanding reverses that. stckImage is removed
	/// first so the Add calls never put it into the grid twice.
	/// </summary>
	private void ExpandContractDataEntry(object sender, EventArgs e)
	{
		grdRHS.Children.Remove(stckImage);

		if (DataEntryIsExpanded)
		{
			DataEntryIsExpanded = false;
			Grid.SetRowSpan(brd, 3);
			grdRHS.Add(stckImage, 0, 5);
			Grid.SetRowSpan(stckImage, 1);
		}
		else
		{
			DataEntryIsExpanded = true;
			Grid.SetRowSpan(brd, 2);
			grdRHS.Add(stckImage, 0, 4);
			Grid.SetRowSpan(stckImage, 2);
		}
	}

	private void UpdateDeadLoads(object sender, EventArgs e)
	{
		// Replaces the whole dead load list with the panel's list and does not merge them.
		mViewModel.AllLoads.DeadLoadUDLColl = mDeadLoadView.ViewModel.GetDeadLoads().ToList();

		//Clear any flooring calc comm option, it's state is now out of sync
		galriTia.calsavikSCR_InputFieldLabelAndCommand LC = (galriTia.calsavikSCR_InputFieldLabelAndCommand)mViewModel.ScreenObj.FindInputFieldByToken("MINIMUM_FLOORING_COMM");

		if (LC != null)
		{
			LC.Value = "";
			LC.ButtonText = "";
			LC.RefreshUIValue = true;
		}

		// Shared by the dead load path: it redraws with all loads shown and refreshes the context
		// image view.
		DoUpdateDeadLoads();
	}

	private void DoUpdateDeadLoads()
	{
		mtwoDImageView.Context = TwoDImageView.eContext.AllLoads;
		Redraw2DImage();
		imgscrollView.ProcessAction();
	}

	private void btnLL_Clicked(object sender, EventArgs e)
	{
		try
		{
			mViewModel.TempLoadsForDLLLEntry = mViewModel.AllLoads;

			// The first live load list entry is passed as the panel's starting value; an empty
			// list throws here, and the catch reports it.
			mLiveLoadView = new LiveLoadView(mWhichSystem, mViewModel.LiveLoadList[0].ToString())
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
			};

			mLiveLoadView.ViewModel.SetLiveLoads(mViewModel);

			//Hide all other images, we need room!
			stckData.Children.Clear();

			brd.Stroke = Colors.Green;

			stckData.Children.Add(mLiveLoadView);

			mLiveLoadView.UpdateMainPage += UpdateLiveLoads;

			mLiveLoadView.DisplayContextImage += DisplayContextImage;

			mLiveLoadView.ExpandContract += ExpandContractDataEntry;

			mtwoDImageView.Context = TwoDImageView.eContext.AllLoads;

			Redraw2DImage();
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "Error");
		}
	}

	private void UpdateLiveLoads(object sender, EventArgs e)
	{
		// Works like UpdateDeadLoads but redraws before clearing the flooring command field.
		mViewModel.AllLoads.LiveLoadUDLColl = mLiveLoadView.ViewModel.GetLiveLoads().ToList();

		mtwoDImageView.Context = TwoDImageView.eContext.AllLoads;
		mtwoDImageView.Rebuild();
		mtwoDImageView.canvasView.InvalidateSurface();

		//Clear any flooring calc comm option, it's state is now out of sync
		galriTia.calsavikSCR_InputFieldLabelAndCommand LC = (galriTia.calsavikSCR_InputFieldLabelAndCommand)mViewModel.ScreenObj.FindInputFieldByToken("MINIMUM_FLOORING_COMM");

		if (LC != null)
		{
			LC.Value = "";
			LC.ButtonText = "";
			LC.RefreshUIValue = true;
		}

		imgscrollView.ProcessAction();
	}

	private void UpdatePerpLBWalls(object sender, EventArgs e)
	{
		// Replaces the wall point loads and redraws in the PerpWalls context.
		mViewModel.AllLoads.PointLoadWallColl = mPerpLBWalls.ViewModel.GetWalls().ToList();
		mtwoDImageView.Context = TwoDImageView.eContext.PerpWalls;
		mtwoDImageView.Rebuild();
		mtwoDImageView.canvasView.InvalidateSurface();

		imgscrollView.ProcessAction();
	}

	/// <summary>
	/// Redraws for the position carried by the event without changing AllLoads; the stored walls
	/// change only in UpdatePerpLBWalls.
	/// </summary>
	private void RedrawPerpLoads(object sender, PerpWallEventArgs e)
	{
		mtwoDImageView.Rebuild(e.WallPos, TwoDImageView.eContext.PerpWalls);
		mtwoDImageView.canvasView.InvalidateSurface();
	}

	/// <summary>
	/// Of the update handlers, only this floor load width path also runs CheckFLW and ValidateEntry
	/// on the view model.
	/// </summary>
	public void UpdateFLW(object sender, EventArgs e)
	{
		mViewModel.AllLoads.FLWLoadUDLColl = mFLWView.ViewModel.GetFLWLoads().ToList();

		DoUpdateFLWImage();

		mViewModel.CheckFLW();
		mViewModel.ValidateEntry();
	}

	private void DoUpdateFLWImage()
	{
		mtwoDImageView.Context = TwoDImageView.eContext.FLW;
		mtwoDImageView.Rebuild();
		mtwoDImageView.canvasView.InvalidateSurface();

		imgscrollView.ProcessAction();
	}

	private async void btnPerpLoad_Clicked(object sender, EventArgs e)
	{
		try
		{
			// The walls panel is told the beam is a bearer for both bearer and lintel calculators.
			bool BeamIsBearer = mCalcType == solsaFen.eCalculatorType.BearerCalculator | mCalcType == solsaFen.eCalculatorType.LinteldesignIT;
			mPerpLBWalls = new PerpLBWalls(BeamIsBearer)
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
			};

			mPerpLBWalls.ViewModel.LoadData(mViewModel);

			//Hide all other images, we need room!
			stckData.Children.Clear();

			brd.Stroke = Colors.Maroon;

			stckData.Children.Add(mPerpLBWalls);

			mPerpLBWalls.UpdateMainPage += UpdatePerpLBWalls;

			mPerpLBWalls.RedrawPerpWalls += RedrawPerpLoads;

			mPerpLBWalls.DisplayContextImage += DisplayContextImage;

			mPerpLBWalls.ExpandContract += ExpandContractDataEntry;

			mtwoDImageView.Context = TwoDImageView.eContext.AllLoads;

			Redraw2DImage();
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "Error");
		}
	}

	private void btnFloorArea_Clicked(object sender, EventArgs e)
	{
		try
		{
			// The first argument is true only for deck joist systems, and the first live load list
			// entry is the panel's starting value.
			mFloorAreaView = new FloorAreaView((mWhichSystem == solsaFen.calsavikEnumSystem.SystemDeckJoists), mViewModel.LiveLoadList[0].ToString())
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
			};

			mFloorAreaView.ViewModel.SetFloorAreas(mViewModel);

			//Hide all other images, we need room!
			stckData.Children.Clear();

			brd.Stroke = Colors.Teal;

			stckData.Children.Add(mFloorAreaView);

			mFloorAreaView.UpdateMainPage += UpdateFloorArea;

			mFloorAreaView.RedrawPointLoads += RedrawFloorAreapointLoad;

			mFloorAreaView.DisplayContextImage += DisplayContextImage;

			mFloorAreaView.ExpandContract += ExpandContractDataEntry;

			mtwoDImageView.Context = TwoDImageView.eContext.FloorAreaConcentrated;
			Redraw2DImage();
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "Error");
		}
	}

	private void RedrawFloorAreapointLoad(object sender, PerpWallEventArgs e)
	{
		// Used as a live redraw while point loads change; AllLoads is only replaced in
		// UpdateFloorArea.
		mtwoDImageView.Rebuild(e.WallPos, TwoDImageView.eContext.FloorAreaConcentrated);
		mtwoDImageView.canvasView.InvalidateSurface();
	}

	private void UpdateFloorArea(object sender, EventArgs e)
	{
		mViewModel.AllLoads.PointLoadFloorConcentratedColl = mFloorAreaView.ViewModel.GetFloorAreas().ToList();

		DoUpdateFloorArea();
	}

	private void DoUpdateFloorArea()
	{
		// Point loads are renumbered before the redraw, which passes -1 as the position instead of
		// an event position.
		mViewModel.AllLoads.RenumberPointLoads();
		mtwoDImageView.Rebuild(-1, TwoDImageView.eContext.FloorAreaConcentrated);
		mtwoDImageView.canvasView.InvalidateSurface();

		imgscrollView.ProcessAction();
	}

	private void btnRoofParallelUniform_Clicked(object sender, EventArgs e)
	{
		try
		{
			// The panel is built with the total length of spans and supports currently in the view
			// model.
			mRoofLoadUDLView = new RoofLoadUDLView(mViewModel.SpanSuppColl.TotalLengthSpansAndSupports)
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
			};

			mRoofLoadUDLView.ViewModel.SetRoofUDLLoads(mViewModel);

			//Hide all other images, we need room!
			stckData.Children.Clear();

			brd.Stroke = Colors.DarkSlateBlue;

			stckData.Children.Add(mRoofLoadUDLView);

			mRoofLoadUDLView.UpdateMainPage += UpdateRoofUDLLoads;

			mRoofLoadUDLView.DisplayContextImage += DisplayContextImage;

			mRoofLoadUDLView.ExpandContract += ExpandContractDataEntry;

			mtwoDImageView.Context = TwoDImageView.eContext.RoofLoads;
			Redraw2DImage();

		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "Error");
		}
	}

	private void UpdateRoofUDLLoads(object sender, EventArgs e)
	{
		// One panel fills three separate collections: RLW, RM and wall loads.
		mViewModel.AllLoads.RLWLoadUDLColl = mRoofLoadUDLView.ViewModel.GetRLWUDLLoads().ToList();

		mViewModel.AllLoads.RMLoadUDLColl = mRoofLoadUDLView.ViewModel.GetRMUDLLoads().ToList();

		mViewModel.AllLoads.WallLoadUDLColl = mRoofLoadUDLView.ViewModel.GetWallLoadUDLLoads().ToList();

		DoUpdateRoofLoads();
	}

	/// <summary>
	/// Shared by the roof uniform and roof concentrated paths; it renumbers point loads, then
	/// redraws in the RoofLoads context.
	/// </summary>
	private void DoUpdateRoofLoads()
	{
		mViewModel.AllLoads.RenumberPointLoads();

		mtwoDImageView.Context = TwoDImageView.eContext.RoofLoads;
		mtwoDImageView.Rebuild();
		mtwoDImageView.canvasView.InvalidateSurface();

		imgscrollView.ProcessAction();
	}

	private void btnRoofConcentrated_Clicked(object sender, EventArgs e)
	{
		try
		{
			// The panel receives the count of floor concentrated point loads already in AllLoads.
			mRoofLoadConcentratedView = new RoofLoadConcentratedView(mViewModel.AllLoads.PointLoadFloorConcentratedColl.Count)
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
			};

			mRoofLoadConcentratedView.ViewModel.SetRoofConcentratedLoads(mViewModel);

			//Hide all other images, we need room!
			stckData.Children.Clear();

			brd.Stroke = Colors.DarkOrange;

			stckData.Children.Add(mRoofLoadConcentratedView);

			mRoofLoadConcentratedView.UpdateMainPage += UpdateRoofConcentratedLoads;

			mRoofLoadConcentratedView.DisplayContextImage += DisplayContextImage;

			mRoofLoadConcentratedView.RedrawPointLoads += RedrawRoofAreapointLoad;

			mRoofLoadConcentratedView.ShowRoofDialog += ShowRoofLoadsDialog;

			mRoofLoadConcentratedView.ExpandContract += ExpandContractDataEntry;

			mtwoDImageView.Context = TwoDImageView.eContext.RoofAreaConcentrated;
			Redraw2DImage();
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "Error");
		}
	}

	private void RedrawRoofAreapointLoad(object sender, PerpWallEventArgs e)
	{
		// Draws in the RoofLoads context, the same context DoUpdateRoofLoads uses.
		mtwoDImageView.Rebuild(e.WallPos, TwoDImageView.eContext.RoofLoads);
		mtwoDImageView.canvasView.InvalidateSurface();
	}

	/// <summary>
	/// Opens the SCR_DLG_CONCENTRATED data entry screen as a popup sized to this page. It always
	/// passes the floor joist system and the current job's supplier preference, and the result
	/// comes back through GetDialogReturnValue.
	/// </summary>
	private async void ShowRoofLoadsDialog(object sender, EventArgs e)
	{
		DITMenuItem MI = new DITMenuItem();
		MI.Screen = "SCR_DLG_CONCENTRATED";
		MI.Text = "Define conentrated loads";
		MI.TopMenu = "Flooring";

		DataEntryPopup DEP = new DataEntryPopup(solsaFen.calsavikEnumSystem.SystemFloorJoists, Globals.CurrentJobElement.CurrentJob.SupplierPreference, MI, Width, Height);
		DEP.GetReturnValue += GetDialogReturnValue;

		await Application.Current.MainPage.ShowPopupAsync(DEP);
	}

	private void GetDialogReturnValue(object sender, decimal dialogvalue)
	{
		// decimal.ToString() uses the current culture, so 12.5 becomes "12.5" or "12,5" depending
		// on the device.
		mRoofLoadConcentratedView.ViewModel.RoofArea = dialogvalue.ToString();
	}

	private void UpdateRoofConcentratedLoads(object sender, EventArgs e)
	{
		mViewModel.AllLoads.PointLoadRoofConcentratedColl = mRoofLoadConcentratedView.ViewModel.GetRoofConcentratedLoads().ToList();

		DoUpdateRoofLoads();
	}

	/// <summary>
	/// The span edit button is enabled only when the span collection is not marked as indicative
	/// information.
	/// </summary>
	public void MSpansAndSupportsView_UpdateMainPage(object sender, SpanSupportEventArgs e)
	{
		try
		{
			if (!e.SpanSuppColl.IsIndicitiveSpanInfo)
			{
				mViewModel.EnableSpanEditButton(true);
			}
			else
			{
				mViewModel.EnableSpanEditButton(false);
			}
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "Error");
		}
	}

	void RedrawSpansSupports(object sender, SpanSupportEventArgs e)
	{
		try
		{
			// Only the span collection is updated here, and the image context is left as it was.
			mViewModel.SpanSuppColl = e.SpanSuppColl;
			mtwoDImageView.Rebuild();
			mtwoDImageView.canvasView.InvalidateSurface();
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "Error");
		}
	}

	private void ImageClicked(object sender, SubImageClickedEventArgs e)
	{
		DisplayAction(e.ActionId, e.ParentActionId);
	}

	/// <summary>
	/// A null or empty action id does nothing. The size is taken from stckImage, while
	/// DisplayContextImage sizes from imgscrollView.
	/// </summary>
	private void DisplayAction(string actionid, List<string> backactionid)
	{
		if (!string.IsNullOrEmpty(actionid))
		{
			Size sz = new Size(stckImage.Width, stckImage.Height);

			imgscrollView.ProcessAction(actionid, sz, backactionid, false);

			imgscrollView.DisplayAction(sz, false);
		}
	}

	private void DisplayContextImage(object sender, ContextImageEventArgs e)
	{
		try
		{
			// A MAUI view reports Width as -1 before layout, so nothing is drawn until the scroll
			// view has been measured.
			if (imgscrollView.Width >= 0)
			{
				Size sz = new Size(imgscrollView.Width, imgscrollView.Height);

				// With no event args or no action id, it falls back to the parameterless
				// ProcessAction.
				if (e != null && !string.IsNullOrEmpty(e.ActionId))
				{
					imgscrollView.ProcessAction(e.ActionId, sz, false);
					imgscrollView.DisplayAction(sz, true);
				}
				else
				{
					imgscrollView.ProcessAction();
				}
			}
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "Error");
		}
	}

	/// <summary>
	/// Only panels that have been opened are checked. One unfinished panel gives a single sentence
	/// such as "...started entering a dead load...", while two or more list each name on its own
	/// indented line.
	/// </summary>
	private async void btnEntryNext_Clicked(object sender, EventArgs e)
	{
		List<string> MemberNotFinished = new List<string>();

		if (mPerpLBWalls != null)
		{
			if (mPerpLBWalls.EntryStarted())
			{
				MemberNotFinished.Add("perpendicular load bearing wall");
			}
		}
		if (mDeadLoadView != null)
		{
			if (mDeadLoadView.EntryStarted())
			{
				MemberNotFinished.Add("dead load");
			}
		}
		if (mLiveLoadView != null)
		{
			if (mLiveLoadView.EntryStarted())
			{
				MemberNotFinished.Add("live load");
			}
		}
		if (mFLWView != null)
		{
			if (mFLWView.EntryStarted())
			{
				MemberNotFinished.Add("floor load width");
			}
		}
		if (mFloorAreaView != null)
		{
			if (mFloorAreaView.EntryStarted())
			{
				MemberNotFinished.Add("floor area");
			}
		}
		if (mRoofLoadUDLView != null)
		{
			if (mRoofLoadUDLView.EntryStarted())
			{
				MemberNotFinished.Add("roof uniform load");
			}
		}
		if (mRoofLoadConcentratedView != null)
		{
			if (mRoofLoadConcentratedView.EntryStarted())
			{
				MemberNotFinished.Add("roof concentrated load");
			}
		}
		if (MemberNotFinished.Count > 0)
		{
			string MSG = "";
			if (MemberNotFinished.Count == 1)
			{
				MSG = $"It looks like you started entering a {MemberNotFinished[0]}. Please ensure all intended loads have been added";
			}
			else
			{
				MSG = $"It looks like you started entering data for:";
				foreach (string member in MemberNotFinished)
				{
					MSG += $"\r\n      {member}";
				}
				MSG += "\r\nPlease ensure all intended loads have been added";
			}
			await Globals.MessageBox(MSG, "Please check...");
		}
		// The calculation goes ahead whether or not the warning was shown; the message only waits
		// to be dismissed.
		LoadCalculator();

		// This replaces the data entry grid, and DoGoBack restores grdMain the same way.
		absMain.Children.Clear();

		absMain.Add(CalculateView);
	}

	private void DoGoBack(object sender, EventArgs e)
	{
		absMain.Children.Clear();

		absMain.Add(grdMain);
	}

	/// <summary>
	/// For example, on the first call mSnapShot is empty and NeedCalc stays true. On later calls
	/// NeedCalc is false only when the span and load text is exactly equal to the stored snapshot.
	/// The new snapshot is taken after RenumberPointLoads.
	/// </summary>
	void LoadCalculator()
	{
		//Check to see if we're just doing a fresh OnAppearing, in which case we don't need to recalculate
		//or the spans/loads have changed and we need to recalculate
		//The snapshot is initially blank
		bool NeedCalc = true;

		if (!string.IsNullOrEmpty(mSnapShot))
		{
			//Get data from screens
			string CurrentShot = CreateSnapShot();

			NeedCalc = !System.String.Equals(mSnapShot, CurrentShot);
		}

		//Draw the 2dimage based on Spans/Supports and loads;
		mtwoDImageView.Context = TwoDImageView.eContext.AllLoads;
		mtwoDImageView.Rebuild();
		mtwoDImageView.canvasView.InvalidateSurface();

		//Create the actual image - the image is now only the image, the associated context image data is in the Analysis base as a list of actionids
		SpansSupportImage = mtwoDImageView.GetImageBytes();

		CalculateView.OnAppearing(SpansSupportImage, NeedCalc);

		mViewModel.AllLoads.RenumberPointLoads();

		mSnapShot = CreateSnapShot();
	}

	string CreateSnapShot()
	{
		// Any difference in either match string triggers a recalculation in LoadCalculator.
		return mViewModel.SpanSuppColl.MatchString() + mViewModel.AllLoads.MatchString();
	}

	private void btnEditSpans_Clicked(object sender, EventArgs e)
	{
		FinaliseSpansAndSupports();
	}

	/// <summary>
	/// The branch follows the button text: "Accept" commits the span view's spans to the view model
	/// and redraws all loads, while any other text shows spans and supports only. stckData is
	/// cleared unless the floor load width panel was just opened. Load entry is then enabled only
	/// when EditSpanText reads "Edit" after EditSpansClicked.
	/// </summary>
	public async void FinaliseSpansAndSupports()
	{
		try
		{
			bool DoShowFLW = true;

			if (btnEditSpans.Text == "Accept")
			{
				mViewModel.AcceptSpans(mSpanSupportView.TheViewModel.SpanSupportColl);

				//Create the actual image - the image is now only the image, the associated context image data is in the Analysis base as a list of actionids
				SpansSupportImage = mtwoDImageView.GetImageBytes();

				//Draw the 2dimage based on Spans/Supports and loads
				mtwoDImageView.Context = TwoDImageView.eContext.AllLoads;
				Redraw2DImage();

				// This condition is true only for bearer or lintel calculators that have no floor
				// load width loads yet.
				if (mViewModel.AllLoads.FLWLoadUDLColl.Count == 0 & (mCalcType == solsaFen.eCalculatorType.BearerCalculator | mCalcType == solsaFen.eCalculatorType.LinteldesignIT))
				{
					ShowFLW();
					DoShowFLW = false;
				}
				mSpansEdited = true;
			}
			else
			{
				mtwoDImageView.Context = TwoDImageView.eContext.SpansAndSupports;
				Redraw2DImage();
			}
			if (DoShowFLW)
			{
				stckData.Children.Clear();
			}
			mViewModel.EditSpansClicked();
			mViewModel.EnableLoadEntry(mViewModel.EditSpanText == "Edit");
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "Error");
		}
	}

	private void btnEntryClear_Clicked(object sender, EventArgs e)
	{
		// Resets span entry to a new empty collection, so ResetSpans and the 2D image start from
		// nothing.
		mSpanSupportView.TheViewModel.SpanSupportColl = new solsaFen.calsavikCS_SpanSupportCollection();
		mSpanSupportView.ResetSpans();

		mViewModel.ClearEntryFields();

		//Clear other images, we need room!
		stckData.Children.Clear();

		mtwoDImageView.Context = TwoDImageView.eContext.SpansAndSupports;
		Redraw2DImage();

		//Allow the ui controls to be active so spans can be re-entered
		mSpanSupportView.EnableControl(true);

		// Setting EditSpanText to "Accept" makes the next span button click take the accept branch
		// of FinaliseSpansAndSupports.
		mViewModel.mLastBeamLength = 0;

		mViewModel.EditSpanText = "Accept";
		mSpansEdited = false;
	}

	public void LoadScreenFields(solsaFen.Members.calsavikCS_MemberCalculator member)
	{
		// Fills the page from an existing member. The span list goes through two separate Clone
		// calls, one for the view model and one for the span view.
		mViewModel.AllLoads = member.ScenarioDesign.AllLoads.Clone();
		mViewModel.SpanSuppColl = member.ScenarioDesign.SpanSupportList.Clone();
		mSpanSupportView.TheViewModel.SpanSupportColl = member.ScenarioDesign.SpanSupportList.Clone();

		mSpanSupportView.TheViewModel.LoadEntryFields();

		mViewModel.EditSpanEnabled = true;
		// These assignments make the view model's dead and live lists the same list objects as the
		// ones inside AllLoads.
		mViewModel.DeadLoadUDLColl = mViewModel.AllLoads.DeadLoadUDLColl;
		mViewModel.LiveLoadUDLColl = mViewModel.AllLoads.LiveLoadUDLColl;

		mViewModel.mLastBeamLength = member.ScenarioDesign.SpanSupportList.TotalLengthSpansAndSupports;

		// The calculate view is loaded from the same member after the entry fields.
		CalculateView.LoadScreenFields(member);
	}

	/// <summary>
	/// Leaves the page through the navigation stack and does not run the unfinished entry check.
	/// </summary>
	private async void btnEntryBack_Clicked(object sender, EventArgs e)
	{
		await Navigation.PopAsync();
	}
}
