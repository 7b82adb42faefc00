/*
 * Hosts a calculator screen for floor joists, bearers or lower lintels, with a data-entry panel, a
 * results panel and an image area that shows either a 2D load diagram or an action image. The
 * constructor picks the screen definition from the calculator type, adjusts some fields, builds
 * the child views and wires their events to this view's handlers. Data entry raises a calculate
 * event, and Calculate runs the matrix that matches the screen ID. Result buttons open popups or
 * pages for brackets, openings, concentrated loads, web holes or special members, and the results
 * are then refreshed. mSpansSupportImage is set only in OnAppearing, so any popup or calculation
 * started before that call gets null.
 */
using solsaFen;
using solsaFen.Members;
using solsaFen.Matrix;
using galriTia;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;
using designIT7.CustomControls;
using designIT7.Models;
using designIT7.ViewModels;
using designIT7.Views;
using designIT7.Views.Calculators;
using designIT7.Views.Popups;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using static solsaFen.calsavikColl_Brackets;

namespace designIT7.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DesktopDoCalculateView : ContentView
{
    #region Private Properties

    /// <summary>
    /// Shared by the data entry, results and image views, and also set as this view's
    /// BindingContext.
    /// </summary>
    private CalculatorViewModel mCalculatorViewModel;
    private TwoDImageView mTwoDImage;
    private ImageContentView mImageContentView;
    private DataEntryContentView mDataEntryContentView;
    /// <summary>
    /// Span and support image bytes from OnAppearing, passed on to CalculatorModel and to the
    /// openings, concentrated-load and web-hole popups.
    /// </summary>
    private byte[] mSpansSupportImage;
    public DesktopCalculatorResultsView ResultsView;
    /// <summary>
    /// Which supports the bracket popup designs for, set from the button Tag in ViewPopUp; an
    /// unmatched Tag keeps the value from the previous call.
    /// </summary>
    private enumDesignBracketsFor type;
	private CalcPostProcessPopup mPostProcessPopup;
    /// <summary>
    /// Raised when the data entry view's back action fires.
    /// </summary>
    public EventHandler GoBack;


    private eCalculatorType mCalcType;

    private solsaFen.calsavikEnumSystem mWhichSystem;
    /// <summary>
    /// Passed only to the floor joist calculation, together with mCommonMemberDL; when non-null,
    /// the results view's special-member selection is forwarded.
    /// </summary>
    private calsavikCS_MemberCalculator mCommonMember;
    private calsavikLoadCaseBase mCommonMemberDL;
    private string fred;
    /// <summary>
    /// Handed to the results view at construction and not used elsewhere here.
    /// </summary>
    private calsavikCS_MemberCalculator mMemberToReplace;


    #endregion Private Properties

    #region Public events

    /// <summary>
    /// Carries mCommonMember and the newly chosen member to the owner; see PassSpecialMember.
    /// </summary>
    public EventHandler<PostProcessAcceptEventArgs> AcceptPostProcessMember;

    #endregion

    #region constructor

    /// <summary>
    /// Order matters: the screen object must exist before the field tweaks and the child views, and
    /// mDataEntryContentView must exist before ParentResized subscribes to it.
    /// </summary>
    public DesktopDoCalculateView(CalculatorViewModel viewmodel, eCalculatorType CalcType, calsavikEnumSystem whichsystem, calsavikCS_MemberCalculator CommonMember, calsavikLoadCaseBase LCDL, calsavikCS_MemberCalculator MemberToReplace)
    {
        InitializeComponent();
        mMemberToReplace = MemberToReplace;
        mCommonMember = CommonMember;
        mCommonMemberDL = LCDL;
        mCalculatorViewModel = viewmodel;
        mWhichSystem = whichsystem;
        BindingContext = viewmodel;
        mCalcType = CalcType;

        // Any other calculator type leaves the ID empty, and the lookup below is made with that
        // empty ID.
        string ScreenID = "";
        if (CalcType == eCalculatorType.FLOOR_JOIST) ScreenID = "FLOORJOIST_CALCULATOR";
        else if (CalcType == eCalculatorType.BEARER) ScreenID = "BEARER_CALCULATOR";
        else if (CalcType == eCalculatorType.LINTEL_LOWER) ScreenID = "LINTEL_LOWER_CALCULATOR";

        // The screen definition depends on the current analysis and on the job's snow class, both
        // read from Globals.
        mCalculatorViewModel.ScreenObj = Globals.AllHousesScreens.Screen(ScreenID,
                                                                         Globals.CurrentJobElement.CurrentAnalysis,
                                                                         Globals.CurrentJobElement.CurrentJob.ProjectSnowClass,
                                                                         "");

        // For a joist in the flooring system, the commercial minimum field is shown and the
        // commercial input is set to "true" before the data entry view reads the screen.
        if(CalcType == eCalculatorType.FLOOR_JOIST && whichsystem == calsavikEnumSystem.FLOORING)
        {
            calsavikSCR_InputField myFld;
            myFld = ((calsavikSCR_InputFieldCollection)viewmodel.ScreenObj).FindInputField("MINIMUM_FLOORING_COMM", false);
            myFld.Visible = true;
            myFld.Enabled = true;
            myFld = ((calsavikSCR_InputFieldCollection)viewmodel.ScreenObj).FindInputField("ISCOMMERCIAL", false);
            ((calsavikSCR_Input)myFld).Value = "true";
            
        }
       
        viewmodel.SettingsVisible = false;

        mDataEntryContentView = new DataEntryContentView(viewmodel)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        // Post-process runs let the user choose the number of sections.
        if (mCalculatorViewModel.IsPostProcess)
        {
            calsavikSCR_InputField myFld;
            myFld = ((calsavikSCR_InputFieldCollection)mCalculatorViewModel.ScreenObj).FindInputField("NUM_SECTIONS", false);
            myFld.Visible = true;
            myFld.Enabled = true;
        }
            viewmodel.BackVisible = true;
        mDataEntryContentView.GoBack += DoGoBack;
        // All three calculate events go to the same handler, which chooses the matrix by the
        // screen's ID and not by which event fired.
        mDataEntryContentView.PerformFloorJoistCalculate += Calculate;
        mDataEntryContentView.PerformBearerCalculate += Calculate;
        mDataEntryContentView.PerformLintelLowerCalculate += Calculate;

        stckLHS.Children.Add(mDataEntryContentView);

        ResultsView = new DesktopCalculatorResultsView(viewmodel, mDataEntryContentView, mMemberToReplace)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        ResultsView.UpdatePop += ViewPopUp;
        ResultsView.PopMember += PopMember;
        // Special-member acceptance is forwarded only when a common member was supplied, because
        // PassSpecialMember pairs the two.
        if (CommonMember != null)
        {
            ResultsView.AcceptSpecialMember += PassSpecialMember;
        }
        stckResults.Children.Add(ResultsView);


        ParentResized();

    }
    #endregion

    #region Private Methods

    public void MakeErrorsInvisible()
    {
        mDataEntryContentView.MakeErrorsInvisible();
    }

    private void DoGoBack(object sender, EventArgs e)
    {
        if(GoBack != null)
            GoBack(this, new EventArgs());
    }

    /// <summary>
    /// A member with transitory sub members opens the sub-members popup. Otherwise Android pushes a
    /// member page and other platforms show a member popup.
    /// </summary>
    private async void PopMember(object sender, calsavikCS_MemberCalculator member)
    {
        
        if (member.TransitorySubMembers != null && member.TransitorySubMembers.Count > 0)
        {
            ViewSubMembersPage linkpage = new(member, mCalculatorViewModel.MenuItemSelected, mCalcType, mWhichSystem,
                                              this.Width, this.Height);

            await Application.Current.MainPage.ShowPopupAsync(linkpage);
            return;
        }
        else if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            MemberPage memberPage = new MemberPage(member);
            await this.Navigation.PushAsync(memberPage);
        }
        else
        {
            MemberPopView popup2 = new MemberPopView(member, this.Width, this.Height);
            await Application.Current.MainPage.ShowPopupAsync(popup2);

        }
    }

    /// <summary>
    /// Dispatches on the sender button's Text and Tag. The bracket check is a separate if, so the
    /// else-if chain below still runs on the same press. Every path ends by remeasuring and
    /// refreshing the results. For "Special" that happens once the page is pushed, not when it
    /// closes.
    /// </summary>
    private async void ViewPopUp(object sender, calsavikCS_MemberCalculator SelectedMember)
	{
		if (((calsavikButton)sender).Text == "Bracket for Support A" || 
			((calsavikButton)sender).Text == "Bracket for Support B" || 
			((calsavikButton)sender).Text == "Bracket for Both Supports")
		{
			if(((calsavikButton)sender).Tag =="Left")
			{
				type = enumDesignBracketsFor.a;
			}
			if(((calsavikButton)sender).Tag == "Right")
			{
				type = enumDesignBracketsFor.b;
			}
			if(((calsavikButton)sender).Tag == "Both")
			{
				type = enumDesignBracketsFor.both;
			}
			// ShowPopupAsync resolves with whatever the popup closes with; a non-null result is
			// shown as a message.
			BracketSelectionPage popup = new (mCalculatorViewModel, SelectedMember, type, this.Width, this.Height);
			object result = await Application.Current.MainPage.ShowPopupAsync(popup);
			if(result != null)
			{
				await Globals.MessageBox(result.ToString(), "Bracket design");
			}
		}

		if(((calsavikButton)sender).Text == "Openings")
		{
			LBLWallOpeningsNew openings = new LBLWallOpeningsNew(mCalculatorViewModel, SelectedMember, mSpansSupportImage, this.Width, this.Height);
			// A result that is not CalculatorPostProcessEventArgs, for example a dismissal,
			// becomes null and nothing is processed.
			CalculatorPostProcessEventArgs result = await Application.Current.MainPage.ShowPopupAsync(openings) as CalculatorPostProcessEventArgs;
			if(result != null)
			{
				OpeningsAcceptPressed(result);
			}
		}
		else if(((calsavikButton)sender).Tag =="Concentrated")
		{
			// This popup reports through its AcceptPressed event instead of its close result.
			ConcentratedLoadsPopup popup = new (SelectedMember, mSpansSupportImage, mWhichSystem, this.Width, this.Height);
			popup.AcceptPressed += ConcentratedAcceptPressed;
			await Application.Current.MainPage.ShowPopupAsync(popup);
		}
		else if(((calsavikButton)sender).Tag == "WebHoles")
		{
            // Android navigates to a full page; other platforms show a popup. Both pass false for
            // the final flag.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                WebHolePage webholepopup = new WebHolePage(SelectedMember, mCalculatorViewModel, mSpansSupportImage, false);
                await this.Navigation.PushAsync(webholepopup);
            }
            else
            {
                WebHoleFullPopUp webholepopup = new WebHoleFullPopUp(SelectedMember, mCalculatorViewModel, mSpansSupportImage, false);
                await Application.Current.MainPage.ShowPopupAsync(webholepopup);
            }
            
		}
		else if(((calsavikButton)sender).Tag == "WebHolesOpening")
		{
            // The two tags differ only in the final flag: true here, false for
            // "WebHolesNoOpening".
            WebHoleFullPopUp webholepopup = new WebHoleFullPopUp(SelectedMember, mCalculatorViewModel, mSpansSupportImage, true);
            await Application.Current.MainPage.ShowPopupAsync(webholepopup);
		}
        else if (((calsavikButton)sender).Tag == "WebHolesNoOpening")
        {
            WebHoleFullPopUp webholepopup = new WebHoleFullPopUp(SelectedMember, mCalculatorViewModel, mSpansSupportImage, false);
            await Application.Current.MainPage.ShowPopupAsync(webholepopup);
        }
		else if(((calsavikButton)sender).Tag == "Special")
		{
            // Opens a nested calculator page for the selected member. Its calculate view's accept
            // event is routed to AcceptSpecialMember so the chosen member ends up under
            // SelectedMember.
            CalculatorContentPage page = new(SelectedMember, mCalculatorViewModel,
                                                    mWhichSystem,
                                                    Globals.CurrentJobElement.CurrentJob.SupplierPreference,
                                                    mCalculatorViewModel.MenuItem,
                                                    designITNavigationPage.eBackButtonStyle.Back, true,
                                                    null);

			// Fields are loaded from the member before spans and supports are finalised and before
			// the page is shown.
			page.LoadScreenFields(SelectedMember);

            page.CalculateView.AcceptPostProcessMember += AcceptSpecialMember;
            page.FinaliseSpansAndSupports();
			await Navigation.PushAsync(page);
		}

		this.InvalidateMeasure();

		ResultsView.DoRefresh();

	}

    private void PassSpecialMember(object sender, calsavikCS_MemberCalculator e)
    {
        // Pairs the common member given at construction with the member chosen in the results.
        PostProcessAcceptEventArgs myargs = new PostProcessAcceptEventArgs(mCommonMember, e);
        if(AcceptPostProcessMember != null)
            AcceptPostProcessMember(this, myargs);
    }

    /// <summary>
    /// Replaces the list instead of appending, so the common member keeps exactly one sub member,
    /// the latest accepted. PopMember will then open the sub-members popup for it.
    /// </summary>
    private void AcceptSpecialMember(object sender, PostProcessAcceptEventArgs e)
    {
        e.CommonMember.TransitorySubMembers = new List<calsavikCS_MemberCalculator>();
        
        e.CommonMember.TransitorySubMembers.Add(e.NewMember);
        this.InvalidateMeasure();
        ResultsView.DoRefresh();
    }

    private void OpeningsAcceptPressed(CalculatorPostProcessEventArgs e)
	{
        // The viewmodel turns the accepted openings into members, and the results are refreshed
        // here. The concentrated-load path relies on the refresh at the end of ViewPopUp.
        mCalculatorViewModel.ProcessOpeningsMembers(e);
        ResultsView.DoRefresh();
	}

	private void ConcentratedAcceptPressed(object sender, CalculatorPostProcessEventArgs e)
	{
        mCalculatorViewModel.ProcessConcentratedMembers(e);
	}

    /// <summary>
    /// Each call discards the previous image views and creates new ones. The 2D view starts in dead
    /// and live load context, and OnAppearing later switches it to all loads.
    /// </summary>
    public void ParentResized()
    {
        mTwoDImage = new TwoDImageView(mCalculatorViewModel, 180)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        
        stckImg.Children.Clear();
        stckImg.Children.Add(mTwoDImage);
        mTwoDImage.Context = TwoDImageView.eContext.DeadAndLiveLoads;
        mTwoDImage.Rebuild();
        mTwoDImage.canvasView.InvalidateSurface();

        // Hidden until an outrigger input's image button is clicked; see DataEntryImageBtnClicked.
        mImageContentView = new ImageContentView(null)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            IsVisible = false
        };

        mDataEntryContentView.ImgBtnClicked += DataEntryImageBtnClicked;

        stckImg.Children.Add(mImageContentView);
    }

    

    /// <summary>
    /// For the four outrigger inputs, the 2D diagram is swapped for the action image and the
    /// field's focus action is drawn. For any other input, the 2D diagram is shown again.
    /// </summary>
    private async void DataEntryImageBtnClicked(object Sender, ImageClickedEventArgs args)
    {
        calsavikSCR_Input Input = (calsavikSCR_Input)args.InptField;

        string inputID = Input.ID;

        if (new[] { "OUTRIGGER_TYPE", "OUTRIGGER_PRODUCT_CMB", "OUTRIGGER_SECTION_CMB", "OUTRIGGER_NUM_SECTIONS" }.Contains(inputID))
        {
            ((VisualElement)mTwoDImage).IsVisible = false;
            ((VisualElement)mImageContentView).IsVisible = true;
            DisplayAction(args.InptField.FocusAction);
        }
        else
        {
            ((VisualElement)mTwoDImage).IsVisible = true;
            ((VisualElement)mImageContentView).IsVisible = false;
        }
    }


    void DisplayAction(string actionid)
    {
        // The canvas is the view's full width and half its current height. For example, a 400 by
        // 600 view gives a 400 by 300 canvas.
        Size myCanvassize = new Size(mImageContentView.Width, mImageContentView.Height / 2);
        mImageContentView.ProcessAction(actionid, myCanvassize, false);
        mImageContentView.DisplayAction(myCanvassize, true);

    }

    /// <summary>
    /// Called when the view appears. It redraws the diagram with all loads and updates the
    /// outrigger field. It stores the image that later popups and calculations use. With
    /// clearresults, it also empties the results, rebinds the results view and disables adding.
    /// </summary>
    public void OnAppearing(byte[] spansupportimage, bool clearresults)
    {
        mTwoDImage.Context = TwoDImageView.eContext.AllLoads;
        mTwoDImage.Rebuild();
        mTwoDImage.canvasView.InvalidateSurface();
        mCalculatorViewModel.ShowOutriggerField();
        if (clearresults)
        {
            mCalculatorViewModel.ClearCalculatorResults();
            ResultsView.BindingContext = mCalculatorViewModel;
            ResultsView.ForceLayout();
            ResultsView.DisableAdd();
        }
        // Lets the data entry view re-evaluate its screen state after the viewmodel changes above.
        mDataEntryContentView.CallScreenStateChanged();
        mSpansSupportImage = spansupportimage;
    }

    /// <summary>
    /// Sets IsBusy while running, and brings the 2D diagram back in case an outrigger image was
    /// showing. If no screen ID matches, nothing is calculated, but adding is still disabled and
    /// IsBusy cleared.
    /// </summary>
    private async void Calculate(object sender, EventArgs e)
    {
        mCalculatorViewModel.IsBusy = true;
        ((VisualElement)mTwoDImage).IsVisible = true;
        ((VisualElement)mImageContentView).IsVisible = false;
        if ((mCalculatorViewModel.ScreenObj as calsavikSCR_InputFieldCollection).ScreenID == calsavikEnumScreenNames.FLOOR_JOIST_CALCULATOR)
        {
            // Only the joist calculation receives the common member and its load case, for the
            // post-process and special-member flows.
            CalculatorModel calculator = new CalculatorModel(mCalculatorViewModel, mSpansSupportImage, mCommonMember, mCommonMemberDL);
            await calculator.RunJoistMatrix();
        }
        else if ((mCalculatorViewModel.ScreenObj as calsavikSCR_InputFieldCollection).ScreenID == calsavikEnumScreenNames.BEARER_CALCULATOR)
        {
            CalculatorModel calculator = new CalculatorModel(mCalculatorViewModel, mSpansSupportImage);
            await calculator.RunBearerMatrix();
        }
        else if ((mCalculatorViewModel.ScreenObj as calsavikSCR_InputFieldCollection).ScreenID == calsavikEnumScreenNames.LINTEL_LOWER_CALCULATOR)
        {
            CalculatorModel calculator = new CalculatorModel(mCalculatorViewModel, mSpansSupportImage);
            await calculator.RunLintelLowerMatrix();
        }
        ResultsView.DisableAdd();

        mCalculatorViewModel.IsBusy = false;

    }

    private void HandleScenarioMessage(object sender, ScreenMesageEventArgs e)
    {
        Application.Current.MainPage.DisplayAlert("Calculator", e.Message, "Ok");
    }

    /// <summary>
    /// Fills the data-entry fields from an existing member; ViewPopUp calls this on the nested page
    /// before showing it.
    /// </summary>
    public void LoadScreenFields(calsavikCS_MemberCalculator member)
    {
        mDataEntryContentView.LoadCalculatorScreenFields(member, mCalculatorViewModel);
    }
    #endregion

}
