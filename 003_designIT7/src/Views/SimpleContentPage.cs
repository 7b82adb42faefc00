/*
 * Builds a design screen for one menu item: a data-entry column on the left and, on large displays
 * only, a right-hand panel that swaps between results, dead- and live-load calculators and
 * image/action views, with a floating calculator overlay above both. The constructor creates the
 * ScreenViewModel and its screen object and settles the title. It then calls CreatePanels to lay
 * out the grid and build the right-hand views, and CreateScreen to build the data-entry view and
 * wire its events. Events from the data-entry and results views either swap the right-hand panel
 * through SwapRHWView or, on smaller displays, push separate pages. Shared state includes
 * ViewModel.ScreenObj, the last allocated size in mWidth/mHeight, and the one-shot mDisableFocus
 * flag.
 */
using solsaFen;
using solsaFen.Engineering_Simple;
using solsaFen.Members;
using galriTia;

using calsavikScreen_MAUI;

using CommunityToolkit.Maui.Views;

using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;

using designIT7.Helpers;
using designIT7.Models;
using designIT7.Services;
using designIT7.ViewModels;
using designIT7.Views.Calculators;


namespace designIT7.Views

{

    public class SimpleContentPage : ProjectPages.BaseProjectPage
    {

        #region Fields
        /// <summary>
        /// Raised with the page as sender when either the data-entry view or the results view
        /// reports an added member, after the project icons have been reloaded.
        /// </summary>
        public EventHandler MemberAdded;
        /// <summary>
        /// Receives the value forwarded from the data-entry view's return-value event. The page
        /// pops itself right after raising it, so a caller that pushes this page to obtain a value
        /// subscribes here before pushing.
        /// </summary>
        public EventHandler<decimal> GetReturnValue;
        string mSupplierPreference;

        StackLayout stckActivity;
        ActivityIndicator? mActivity;

        StackLayout LHSstck;
        StackLayout RHSstck;

        Label mScreenCaption;

        ImageContentView? ImagesView;
        public DataEntryContentView DataEntryView;

        ResultsSummaryDesktopView mResultsView;
        DeadLoadView mDeadLoadView;
        LiveLoadView mLiveLoadView;

        DITMenuItem mDITMenuItem;

        public ScreenViewModel ViewModel;
        /// <summary>
        /// Last width and height seen in OnSizeAllocated. Both stay 0 until the first allocation,
        /// so code reading them during construction sees zero. They also place the calculator
        /// overlay at the page's bottom-right corner.
        /// </summary>
        double mWidth, mHeight;
        string mCaptionOverride;

        Grid? mGrid, mRHSGrid;
        AbsoluteLayout? mAbsoluteLayout, mabsCalculator;
        View? mLastKeyboardView;
        /// <summary>
        /// Re-entry guard for OnSizeAllocated. ForceLayout inside the rebuild can cause another
        /// size allocation, and this flag stops that nested call from rebuilding again.
        /// </summary>
        bool mBuilding;
        string mFullCaption, mPhoneCaption;
        /// <summary>
        /// Set in the constructor when a small display gets a shortened title. CreatePanels reads
        /// it to insert the caption row, so it has to be decided before CreatePanels runs.
        /// </summary>
        bool mLargeTitle;
        /// <summary>
        /// One-shot flag set when detailed results are opened. The next image-button click is
        /// swallowed and clears it.
        /// </summary>
        bool mDisableFocus;

        /// <summary>
        /// Saved inputs that DoForceLayout applies to the screen object once and then sets back to
        /// null.
        /// </summary>
        public List<string> LoadDesignInputs;

        Border brdrCalculator, brdrKeyboard;
        TwoDImageView mSpansImg;
        calsavikCS_MemberBase mMemberToReplace;
        CustomControls.calsavikLabel lblCalcTitle;
        StackLayout mCalcStack;

        /// <summary>
        /// Base width for column 0 on non-small displays. The grid column is this value plus 20.
        /// </summary>
        int mWidthOverride;




        #endregion Fields



        public SimpleContentPage(calsavikEnumSystem whichsystem, string supplierpreference, DITMenuItem inMenuItem, CustomControls.designITNavigationPage.eBackButtonStyle backbuttonstyle, string CaptionOverride = "", calsavikCS_MemberBase MemberToReplace = null, int widthOverride = -1, string BackOverride = "") : base(whichsystem, backbuttonstyle)
        {
            try
            {
                // A negative widthOverride (the default is -1) falls back to the global data-entry
                // width. Zero or more is taken as given, so 0 still yields a 20-unit left column.
                if (widthOverride >= 0)
                {
                    mWidthOverride = widthOverride;
                }
                else
                {
                    mWidthOverride = Globals.DATA_ENTRY_WIDTH;
                }

                // Display types are compared as ints here and throughout the page. Only small
                // displays show the project.
                if ((int)Globals.DeviceDisplayType == (int)eDeviceType.SmallDisplay)
                {
                    ShowProject = true;
                }
                else
                {
                    ShowProject = false;
                }

                mMemberToReplace = MemberToReplace;

                TopMenu = inMenuItem.TopMenu;
                TitleType = eTitleType.ShowProjectScreenName;
                ShowLogo = true;

                LHSstck = new StackLayout();

                mSupplierPreference = supplierpreference;

                // The view model becomes the binding context, so bound properties such as BackText
                // and BackVisible resolve against it.
                ViewModel = new ViewModels.ScreenViewModel(inMenuItem, whichsystem);
                BindingContext = ViewModel;
                mCaptionOverride = CaptionOverride;

                if (!string.IsNullOrEmpty(BackOverride))
                {
                    // If button needs to go "Back" to previous screen
                    ViewModel.BackText = BackOverride;
                }


                mDITMenuItem = ViewModel.MenuItemSelected;


                // Without a current job, a snow class is built from the country settings.
                // Otherwise the job's own snow class is reused, so the screen object is created
                // with the open project's snow data.
                calsavikCS_SnowLoad snowClass;
                if (Globals.CurrentJobElement.CurrentJob == null)
                {
                    snowClass = new calsavikCS_SnowLoad(DITSettings.CountryEnum, DITSettings.ProjectSnowDetailsForCountry(DITSettings.CountryEnum));
                }
                else
                {
                    snowClass = Globals.CurrentJobElement.CurrentSnowClass;
                }

                ViewModel.ScreenObj = Globals.AllHousesScreens.Screen(mDITMenuItem.Screen, Globals.CurrentJobElement.CurrentAnalysis, snowClass, mSupplierPreference);

                // Every ROOF_PITCH input gets the settings pitch as both its current value and its
                // default.
                foreach (calsavikSCR_InputField fld in ViewModel.ScreenObj.GetInputs())
                {
                    // Override RoofPitch with value in Settings
                    if (fld.ID == "ROOF_PITCH")
                    {
                        fld.Value = DITSettings.RoofPitch;
                        fld.SetDefaultValue(DITSettings.RoofPitch);
                    }
                }

                // Large displays use the full screen caption as the title. Other displays build
                // "ParentMenu: PhoneCaption" unless an override caption is given, which then
                // serves as both the full and the phone caption.
                if ((int)Globals.DeviceDisplayType == (int)eDeviceType.LargeDisplay)
                {
                    mFullCaption = ViewModel.ScreenObj.Caption;
                    Title = mFullCaption;
                    ViewModel.BackVisible = true;
                }
                else
                {
                    if (string.IsNullOrEmpty(mCaptionOverride))
                    {
                        mFullCaption = $"{ViewModel.ScreenObj.ParentMenu}: {ViewModel.ScreenObj.PhoneCaption}";
                        mPhoneCaption = ViewModel.ScreenObj.PhoneCaption;
                    }
                    else
                    {
                        mFullCaption = mCaptionOverride;
                        mPhoneCaption = mCaptionOverride;
                    }

                    // The '|' evaluates both sides. On small displays, a caption over 40
                    // characters or a main page narrower than 375 units puts only the parent menu
                    // in the title and flags the phone caption for its own row. For example, a
                    // 45-character caption on a 414-wide page takes this path.
                    if ((int)Globals.DeviceDisplayType == (int)eDeviceType.SmallDisplay && (mFullCaption.Length > 40 | Application.Current.MainPage.Width < 375))
                    {
                        Title = ViewModel.ScreenObj.ParentMenu;
                        mLargeTitle = true;
                    }
                    else
                    {
                        Title = mFullCaption;
                    }
                }

                mGrid = new Grid()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    BackgroundColor = (Color)Application.Current.Resources["CALSAVIK100"],
                    RowSpacing = 0,
                    ColumnSpacing = 0
                };

                // CreatePanels places LHSstck (created above) into grid column 0 and builds the
                // right-hand grid, results and load views used later by the event handlers.
                // CreateScreen then fills LHSstck with the data-entry view.
                CreatePanels();

                CreateScreen();



                // The main grid fills an absolute layout proportionally (bounds 0,0,1,1 with All
                // flags), so the calculator overlay can be layered over it.
                mAbsoluteLayout = new AbsoluteLayout()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                };

                mAbsoluteLayout.Children.Add(mGrid);
                AbsoluteLayout.SetLayoutFlags(mGrid, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(mGrid, new Rect(0, 0, 1, 1));


                // Calculator overlay, hidden until AnimateCalculator shows it. Its bounds are set
                // in absolute units by OnSizeAllocated and AnimateCalculator.
                mabsCalculator = new AbsoluteLayout()
                {
                    BackgroundColor = Colors.Transparent,
                    IsVisible = false
                };

                // Rounded border that fills the overlay proportionally. It holds a title label
                // above mCalcStack, which AnimateCalculator clears and refills with the
                // calculator's inputs.
                brdrCalculator = new Border()
                {
                    Stroke = (Color)Application.Current.Resources["CALSAVIK100"],
                    StrokeThickness = 2,
                    BackgroundColor = (Color)Application.Current.Resources["CALSAVIK20"],
                    StrokeShape = new RoundRectangle()
                    {
                        CornerRadius = new CornerRadius(10, 10, 10, 10)
                    },

                    Margin = new Thickness(2, 0, 0, 2)
                };

                mabsCalculator.Children.Add(brdrCalculator);

                lblCalcTitle = new CustomControls.calsavikLabel()
                {
                    Text = "",
                    Padding = new Thickness(10, 0, 0, 0),
                    BackgroundColor = (Color)Application.Current.Resources["CALSAVIK100"],
                    TextColor = Colors.White
                };

                var mcalcStack = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                brdrCalculator.Content = mcalcStack;

                mcalcStack.Children.Add(lblCalcTitle);

                mCalcStack = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                };

                mcalcStack.Children.Add(mCalcStack);

                AbsoluteLayout.SetLayoutFlags(brdrCalculator, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(brdrCalculator, new Rect(0, 0, 1, 1));

                // Added after mGrid, so the overlay is drawn on top of the grid.
                mAbsoluteLayout.Children.Add(mabsCalculator);


                // Layout holding a busy indicator, sized to fill proportionally. OnAppearing stops
                // the indicator and hides the layout.
                stckActivity = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                AbsoluteLayout.SetLayoutFlags(stckActivity, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(stckActivity, new Rect(0, 0, 1, 1));

                mActivity = new ActivityIndicator
                {
                    IsRunning = true,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Opacity = 0.5f,
                    IsVisible = true
                };
                stckActivity.Children.Add(mActivity);

                Content = mAbsoluteLayout;

            }
            catch (Exception ex)
            {
                // Any failure during construction goes to the global handler tagged with the page
                // name. The page keeps whatever parts were built before the failure.
                Globals.HandleException(ex, "SimpleContentPage");
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Input fields are prepared on every appearance, including a return from a page pushed
            // on top of this one.
            if (DataEntryView is not null)
            {
                DataEntryView.PrepInputFields();
            }
            mActivity.IsRunning = false;
            stckActivity.IsVisible = false;
        }
        public void DoForceLayout()
        {
            // Probably don't need this any more
            if (LoadDesignInputs is not null)
            {
                // The list is set to null after loading, so a later call does not load the same
                // saved inputs over the current values.
                ViewModel.ScreenObj.LoadSavedDesignInputs(LoadDesignInputs);
                DataEntryView.RefreshAllInputs();
                LoadDesignInputs = null;
            }

            // Runs on every call, whether or not saved inputs were applied. DataEntryView must
            // already exist.
            DataEntryView.CallScreenStateChanged();

            DataEntryView.ForceLayout();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Non-short-circuit '|': the rebuild runs when either width or height differs from
            // the last allocation.
            if (width != mWidth | height != mHeight)
            {

                mWidth = width;
                mHeight = height;

                // The rebuild runs only when the size actually changed and no rebuild is already
                // in progress.
                if (!mBuilding)
                {
                    mBuilding = true;
                    if (DataEntryView is not null)
                    {
                        // Rebuild the build screen with new dimensions
                        if (Globals.DevicePlatform == DevicePlatform.Android)
                        {
                            // On Android, error markers are hidden before the relayout.
                            DataEntryView.MakeErrorsInvisible();
                        }
                        DataEntryView.ForceLayout();
                        DataEntryView.CallScreenStateChanged();
                    }
                    mBuilding = false;
                }
            }

            // On every allocation, the overlay is reset to a 250x250 absolute box in the
            // bottom-right corner. For example, a 1024x768 page gives x=774 and y=518. This
            // replaces any taller bounds AnimateCalculator set earlier.
            AbsoluteLayout.SetLayoutFlags(mabsCalculator, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mabsCalculator, new Rect(mWidth - 250, mHeight - 250, 250, 250));
        }
        void CreatePanels()
        {
            try
            {

                // captionHt stays 0 unless the caption row is added below.
                double captionHt = 0;
                double captionFontSize = 14;

                // Row 0 is auto-sized. On large displays it holds a 2-unit horizontal border
                // spanning two columns.
                mGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });


                // Row 2 - Screen
                int irow = 0;

                if (Globals.DeviceDisplayType == eDeviceType.LargeDisplay)
                {
                    //Span Button Border
                    var vwBorder = new CustomControls.calsavikBorderView()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 2
                    };
                    mGrid.Add(vwBorder, 0, irow);
                    mGrid.SetColumnSpan(vwBorder, 2);
                }

                // irow now points at the first content row. It advances once more if a caption row
                // is inserted, so the data-entry column lands in row 1 or row 2.
                irow++;


                // Row 3 : Column 0
                if ((int)Globals.DeviceDisplayType == (int)eDeviceType.SmallDisplay)
                {
                    // Small displays give column 0 all the width. Others give it a fixed width of
                    // mWidthOverride + 20, for example 420 for an override of 400.
                    mGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                }
                else
                {
                    mGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(mWidthOverride + 20, GridUnitType.Absolute) });
                }

                // A 20-unit caption row showing the phone caption, truncated at the tail, used
                // when the constructor shortened the title.
                if (mLargeTitle)
                {
                    captionHt = 20;

                    // Caption
                    var captionContentView = new StackLayout
                    {
                        BackgroundColor = (Color)Application.Current.Resources["CALSAVIK100"],
                        HeightRequest = captionHt
                    };


                    mScreenCaption = new Label();
                    mScreenCaption.Text = mPhoneCaption;

                    mScreenCaption.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    mScreenCaption.VerticalOptions = LayoutOptions.CenterAndExpand;

                    mScreenCaption.HorizontalTextAlignment = TextAlignment.Center;
                    mScreenCaption.VerticalTextAlignment = TextAlignment.Center;

                    mScreenCaption.FontSize = captionFontSize;
                    mScreenCaption.TextColor = (Color)Application.Current.Resources["CALSAVIK20"];
                    mScreenCaption.LineBreakMode = LineBreakMode.TailTruncation;

                    captionContentView.Children.Add(mScreenCaption);

                    mGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(captionHt) });



                    mGrid.Add(captionContentView, 0, irow);
                    if ((int)Globals.DeviceDisplayType == (int)eDeviceType.LargeDisplay && mWidth > mHeight)
                    {
                        mGrid.SetColumnSpan(captionContentView, 2);
                    }

                    irow++;
                }


                // Column 0
                LHSstck.BackgroundColor = (Color)Application.Current.Resources["CALSAVIK20"];

                // The data-entry row takes all remaining height.
                mGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                //Span Button Bar
                mGrid.Add(LHSstck, 0, irow);


                // RHSstck is created on every display but placed in the grid only on large
                // displays. There it sits in column 2 (star weight 2) beside a 2-unit vertical
                // border in auto-sized column 1.
                RHSstck = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                };
                RHSstck.BackgroundColor = Colors.White;

                // Column 1
                if ((int)Globals.DeviceDisplayType == (int)eDeviceType.LargeDisplay)
                {
                    mGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
                    var vwBorder = new CustomControls.calsavikBorderView()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        WidthRequest = 2
                    };
                    mGrid.Add(vwBorder, 1, irow);

                    //// Column 2 - handle different backgrounds for panel
                    mGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });

                    mGrid.Add(RHSstck, 2, irow);
                }

                // Single-column grid with two star rows in a 2:1 ratio, so row 0 gets two thirds
                // of the height (for example, 600 splits into 400 and 200). DisplayAction puts
                // ImagesView in row 0.
                mRHSGrid = new Grid()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                mRHSGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                mRHSGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
                mRHSGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });


                // Results-view events: MemberAdded is re-raised, DetailedResultsSelected sets the
                // one-shot focus flag, and PopMember opens the member popup.
                mResultsView = new ResultsSummaryDesktopView(mMemberToReplace)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                mResultsView.MemberAdded += ResultsView_MemberAdded;
                mResultsView.DetailedResultsSelected += DisableFocusOnReturn;
                mResultsView.PopMember += DoViewMember;


                // Both load calculators are built with AUS_DesignId whatever system the page was
                // given. Their UpdateMainPage events copy loads back into the page view model.
                mLiveLoadView = new Calculators.LiveLoadView(calsavikEnumSystem.AUS_DesignId, "")
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                mLiveLoadView.UpdateMainPage += LiveLoadView_UpdateMainPage;

                mDeadLoadView = new Calculators.DeadLoadView(calsavikEnumSystem.AUS_DesignId)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                mDeadLoadView.UpdateMainPage += DeadLoadView_UpdateMainPage;



                // Image view sharing the page view model, rendered in the spans-and-supports
                // context at a requested height of 200.
                mSpansImg = new TwoDImageView(ViewModel, 180)
                {
                    HeightRequest = 200
                };
                mSpansImg.Context = TwoDImageView.eContext.SpansAndSupports;
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "CreatePanels");
            }

        }

        private void DataEntryView_LiveLoadsClicked(object? sender, EventArgs e)
        {
            // Loads are reset on the page view model before the live-load calculator is seeded
            // from it. The calculator then replaces the right-hand panel contents.
            ViewModel.ResetLoads();
            mLiveLoadView.ViewModel.SetLiveLoads(ViewModel);
            SwapRHWView(mLiveLoadView);
        }

        private void DataEntryView_DeadLoadsClicked(object? sender, EventArgs e)
        {
            // Same sequence as for live loads: reset, seed the dead-load calculator from the page
            // view model, then show it in the right-hand panel.
            ViewModel.ResetLoads();
            mDeadLoadView.ViewModel.SetDeadLoads(ViewModel);
            SwapRHWView(mDeadLoadView);
        }

        private void DeadLoadView_UpdateMainPage(object? sender, EventArgs e)
        {
            // The view-model dead-load collection is replaced before the data-entry view is asked
            // to update.
            ViewModel.AllLoads.DeadLoadUDLColl = mDeadLoadView.ViewModel.GetDeadLoads();
            DataEntryView.UpdateDLLoadsColl(sender, e);
        }

        private void LiveLoadView_UpdateMainPage(object? sender, EventArgs e)
        {
            // The live-load result goes into LiveLoadUDLColl. The same data-entry update method
            // used for dead loads is then called.
            ViewModel.AllLoads.LiveLoadUDLColl = mLiveLoadView.ViewModel.GetLiveLoads();
            DataEntryView.UpdateDLLoadsColl(sender, e);
        }

        private void DataEntryView_SpansAndSupportsClicked(object? sender, EventArgs e)
        {
        }

        private void RedrawSpansSupports(object? sender, EventArgs e)
        {
            // Rebuild recomputes the drawing, and InvalidateSurface makes the canvas repaint with
            // it.
            mSpansImg.Rebuild();
            mSpansImg.canvasView.InvalidateSurface();
        }

        private void ReturnSpansImage(ref byte[] img)
        {
            // The caller's array reference is replaced with the current rendered image bytes.
            byte[] imgbytes = mSpansImg.GetImageBytes();
            img = imgbytes;
        }

        private void MSpansAndSupportsView_UpdateMainPage(object? sender, SpanSupportEventArgs e)
        {
            // The spans collection is updated first, then the rendered image is attached to the
            // event args. The raiser can read SpanSupportImage once the handler returns.
            DataEntryView.UpdateSpansSuppColl(sender, e);

            byte[] img = mSpansImg.GetImageBytes();
            e.SpanSupportImage = img;
        }
        void CreateScreen()
        {
            try
            {
                // LHSstck is cleared and a new DataEntryView is built on each call, so
                // ReLoadScreen can rebuild the column. Handlers are subscribed on the new instance
                // only.
                LHSstck.Children.Clear();

                DataEntryView = new DataEntryContentView(ViewModel);
                DataEntryView.GetReturnValue += DoGetReturnValue;



                DataEntryView.SimpleCalcClicked += CalcClicked;
                DataEntryView.SettingsClicked += SettingsClicked;
                DataEntryView.ImgBtnClicked += ImgButtonClicked;
                DataEntryView.CalcImgBtnClicked += CalcImgButtonClicked;
                DataEntryView.MemberAdded += DataEntryView_MemberAdded;
                DataEntryView.CheckHoleDistance += CheckHoleDistance;
                DataEntryView.ScreenChanged += ScreenHasChanged;


                DataEntryView.VerticalOptions = LayoutOptions.FillAndExpand;




                DataEntryView.GoBack += GoBack;

                // Only large displays subscribe the spans, dead-load and live-load buttons,
                // matching the fact that RHSstck is in the grid only there.
                if (Globals.DeviceDisplayType == eDeviceType.LargeDisplay)
                {
                    DataEntryView.SpansAndSupportsClicked += DataEntryView_SpansAndSupportsClicked;
                    DataEntryView.DeadLoadsClicked += DataEntryView_DeadLoadsClicked;
                    DataEntryView.LiveLoadsClicked += DataEntryView_LiveLoadsClicked;

                    DataEntryView.Margin = new Thickness(10, 10, 5, 2);
                }
                else
                {
                    DataEntryView.Margin = new Thickness(0, 0, 0, 0);
                }
                LHSstck.Children.Add(DataEntryView);
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "CreateScreen");
            }
        }

        private async void GoBack(object? sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
        private async void DoGetReturnValue(object? sender, decimal value)
        {
            // The value is forwarded to GetReturnValue subscribers with the page as sender. The
            // page is then popped whether or not anyone subscribed.
            if (GetReturnValue != null)
            {
                GetReturnValue?.Invoke(this, value);
            }
            await Navigation.PopAsync();
        }
        private void DataEntryView_MemberAdded(object sender, EventArgs e)
        {
            // ReloadIcons runs before the event is re-raised, so subscribers see refreshed icons.
            ReloadIcons();
            MemberAdded?.Invoke(this, new EventArgs());
        }

        private void ResultsView_MemberAdded(object sender, EventArgs e)
        {
            ReloadIcons();
            MemberAdded?.Invoke(this, new EventArgs());
        }

        void ReLoadScreen(Dictionary<string, string>? PriorValues = null)
        {
            try
            {
                // Unlike the constructor, this always uses the current job's snow class when
                // building the fresh screen object.
                ViewModel.ScreenObj = Globals.AllHousesScreens.Screen(mDITMenuItem.Screen, Globals.CurrentJobElement.CurrentAnalysis, Globals.CurrentJobElement.CurrentSnowClass, mSupplierPreference);
                CreateScreen();
                if (PriorValues != null)
                {
                    // Each key is matched by ID against InputFieldsRecursive. The first matching
                    // field takes the value and is flagged to refresh its UI, and keys with no
                    // matching field are skipped. For example, {"SPAN_M":"4.2"} changes only the
                    // SPAN_M field.
                    foreach (KeyValuePair<string, string> kp in PriorValues)
                    {
                        foreach (calsavikSCR_InputField inf in ViewModel.ScreenObj.InputFieldsRecursive)
                        {
                            if (kp.Key == inf.ID)
                            {
                                inf.Value = kp.Value;
                                inf.RefreshUIValue = true;
                                break;
                            }
                        }
                    }
                    // The screen-state change is raised only when values were restored.
                    // SettingsClicked raises it again afterwards.
                    DataEntryView.CallScreenStateChanged();
                }
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "ReLoadScreen");
            }
        }

        void SwapRHWView(View theView)
        {
            // The right-hand panel holds one view at a time: clearing first removes whatever was
            // shown.
            RHSstck.Children.Clear();
            RHSstck.Add(theView);
        }

        private void ScreenHasChanged(object? sender, ScreenChangedEventArgs e)
        {
            // Any screen change returns the right-hand panel to the image grid.
            SwapRHWView(mRHSGrid);
        }
        private async void CalcClicked(object? Sender, EventArgs<calsavikCS_SimpleDesign> args)
        {
            try
            {
                // The calculator overlay is hidden first. Large displays then show the design in
                // the results view with adding disabled, while other displays push a results page.
                AnimateCalculator(null);

                if ((int)Globals.DeviceDisplayType == (int)eDeviceType.LargeDisplay)
                {
                    SwapRHWView(mResultsView);

                    mResultsView.viewModel.LoadData(args.Value);

                    mResultsView.DisableAdd();

                }
                else
                {
                    await Navigation.PushAsync(new ResultsPhonePage(args.Value, CustomControls.designITNavigationPage.eBackButtonStyle.Back));

                }

            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "CalcClicked");
            }
        }

        private void DisableFocusOnReturn(object? sender, EventArgs e)
        {
            // Consumed by the next call to ImgButtonClicked or CalcImgButtonClicked, which then
            // does nothing.
            mDisableFocus = true;
        }

        async void ImgButtonClicked(object? Sender, ImageClickedEventArgs args)
        {
            // Any exception in this handler is caught and dropped without being reported.
            try
            {
                if (mDisableFocus)
                {
                    //The update of spans on Air Compressor is causing the alt focus to trigger - need to disable the next time in
                    mDisableFocus = false;
                    return;
                }

                string strFocusAction;
                // An alternative display action's ID takes priority over the field's own focus
                // action. An empty or whitespace action leaves the page unchanged.
                if (args.AltDisplyActn != null)
                {
                    strFocusAction = args.AltDisplyActn.ID;
                }
                else
                {
                    strFocusAction = args.InptField.FocusAction;
                }


                if (!string.IsNullOrWhiteSpace(strFocusAction))
                {

                        SwapRHWView(mRHSGrid);

                        // Kludge for button to refresh SPAN_M for single Vs continuous
                        if (args.InptField.ID == "SPAN_M" || args.InptField.ID == "SPANTYPE")
                            {
                                // For SPAN_M and SPANTYPE fields, the caption picks the
                                // alternative focus action, compared upper-cased. For example,
                                // "Single span" selects the single-span action, and a caption
                                // matching neither keeps the action found above.
                                if (args.Caption.ToUpper().Contains("SINGLE"))
                                {
                                    strFocusAction = ViewModel.ScreenObj.GetAltFocusAction(args.InptField, calsavikSpanType.SingleSpan);
                                }
                                else if (args.Caption.ToUpper().Contains("CONTINUOUS"))
                                {
                                    strFocusAction = ViewModel.ScreenObj.GetAltFocusAction(args.InptField, calsavikSpanType.ContinuousSpan);
                                }
                        }

                        // Large displays show the action in the right-hand panel along with the
                        // input field. Other displays push an ImagesPage for the action.
                        if ((int)Globals.DeviceDisplayType == (int)eDeviceType.LargeDisplay)
                        {
                            DisplayAction(args.InptField, strFocusAction, null);
                        }
                        else
                        {
                            await Navigation.PushAsync(new ImagesPage(strFocusAction));
                        }
                }
            }
            catch (Exception)
            {
            }
        }

        async void CalcImgButtonClicked(object? Sender, ImageClickedEventArgs args)
        {
            try
            {
                // Same selection logic as ImgButtonClicked, including the swallowed exceptions.
                // However, large displays go through CalcDisplayAction, which gets no input field
                // and neither clears the grid nor changes the calculator overlay.
                if (mDisableFocus)
                {
                    //The update of spans on Air Compressor is causing the alt focus to trigger - need to disable the next time in
                    mDisableFocus = false;
                    return;
                }

                string strFocusAction;
                if (args.AltDisplyActn != null)
                {
                    strFocusAction = args.AltDisplyActn.ID;
                }
                else
                {
                    strFocusAction = args.InptField.FocusAction;
                }


                if (!string.IsNullOrWhiteSpace(strFocusAction))
                {
                    SwapRHWView(mRHSGrid);
                        // Kludge for button to refresh SPAN_M for single Vs continuous
                        if (args.InptField.ID == "SPAN_M" || args.InptField.ID == "SPANTYPE")
                            {
                                if (args.Caption.ToUpper().Contains("SINGLE"))
                                {
                                    strFocusAction = ViewModel.ScreenObj.GetAltFocusAction(args.InptField, calsavikSpanType.SingleSpan);
                                }
                                else if (args.Caption.ToUpper().Contains("CONTINUOUS"))
                                {
                                    strFocusAction = ViewModel.ScreenObj.GetAltFocusAction(args.InptField, calsavikSpanType.ContinuousSpan);
                                }
                        }


                        if ((int)Globals.DeviceDisplayType == (int)eDeviceType.LargeDisplay)
                        {
                            CalcDisplayAction(strFocusAction, null);
                        }
                        else
                        {
                            await Navigation.PushAsync(new ImagesPage(strFocusAction));
                        }
                }
            }
            catch (Exception)
            {
            }
        }
        private void ImageClicked(object? sender, SubImageClickedEventArgs e)
        {
            // A sub-image click re-enters DisplayAction, passing the parent action IDs as the back
            // chain. Each new ImagesView subscribes this handler again, so image-to-image
            // navigation repeats this cycle.
            DisplayAction(e.InputField, e.ActionId, e.ParentActionId);
        }
        private void DisplayAction(calsavikSCR_InputField? inp, string? actionid, List<string> backactionid)
        {
            // Clearing drops the previous ImagesView before a new one is added to row 0.
            mRHSGrid.Children.Clear();

            SwapRHWView(mRHSGrid);

            ImagesView = new ImageContentView(inp);

            ImagesView.ImageClicked += ImageClicked;
            ImagesView.HorizontalOptions = LayoutOptions.FillAndExpand;
            Microsoft.Maui.Graphics.Size szeTxt;
            // Large displays size the content to the full RHSstck width and half its height (for
            // example, 800x600 gives 800x300). Other displays pass 0x0.
            if ((int)Globals.DeviceDisplayType == (int)eDeviceType.LargeDisplay)
            {
                ImagesView.VerticalOptions = LayoutOptions.FillAndExpand;
                szeTxt = new Microsoft.Maui.Graphics.Size(RHSstck.Width, (RHSstck.Height) / 2);
                mRHSGrid.Add(ImagesView, 0, 0);

            }
            else
            {
                ImagesView.VerticalOptions = LayoutOptions.FillAndExpand;
                szeTxt = new Microsoft.Maui.Graphics.Size(0, 0);
                mRHSGrid.Add(ImagesView, 0, 0);
            }



            // The overlay is shown only when there is an input field and the action carries a
            // field calculator. That calculator is also attached to the field. Otherwise the
            // overlay is hidden.
            var calc = Globals.AllHousesScreens.GetActionObject(actionid);

            if (inp is not null && calc.InputFieldCalculator is not null)
            {
                inp.ActionCalculator = calc.InputFieldCalculator;
                AnimateCalculator(calc);
            }
            else
            {
                AnimateCalculator(null);
            }



            // Only a non-empty action ID is processed and displayed. Otherwise the new view stays
            // in the grid without content from an action.
            if (!string.IsNullOrEmpty(actionid))
            {
                ImagesView.ProcessAction(actionid, szeTxt, backactionid, false);

                ImagesView.DisplayAction(szeTxt, false);

            }
        }
        private void CalcDisplayAction(string? actionid, List<string> backactionid)
        {
            // mRHSGrid is not cleared here, so the new view is added to cell 0,0 alongside
            // anything already there.
            ImagesView = new ImageContentView(null);

            ImagesView.ImageClicked += ImageClicked;
            ImagesView.HorizontalOptions = LayoutOptions.FillAndExpand;
            Microsoft.Maui.Graphics.Size szeTxt;
            if ((int)Globals.DeviceDisplayType == (int)eDeviceType.LargeDisplay)
            {
                ImagesView.VerticalOptions = LayoutOptions.FillAndExpand;
                szeTxt = new Microsoft.Maui.Graphics.Size(RHSstck.Width, (RHSstck.Height) / 2);
                mRHSGrid.Add(ImagesView, 0, 0);

            }
            else
            {

                ImagesView.VerticalOptions = LayoutOptions.FillAndExpand;
                szeTxt = new Microsoft.Maui.Graphics.Size(0, 0);
                mRHSGrid.Add(ImagesView, 0, 0);
            }


            if (!string.IsNullOrEmpty(actionid))
            {
                ImagesView.ProcessAction(actionid, szeTxt, backactionid, false);

                ImagesView.DisplayAction(szeTxt, false);

            }
        }
        private void SettingsClicked(object? Sender, TempSettingsEventArgs e)
        {
            try
            {
                // Rebuilds the screen with the values captured before the settings change, then
                // raises the screen-state change again.
                ReLoadScreen(e.PriorValues);
                DataEntryView.CallScreenStateChanged();
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "SettingsClicked");
            }
        }

        private async void CheckHoleDistance(object? sender, calsavikCS_hyJOISTHoles hyJoistHoles)
        {
            // Wraps a hole-distance view, sized with the page width truncated to an int, in a
            // generic page. It is pushed on the main page's navigation stack rather than this
            // page's.
            var page = new BaseContentPage(CustomControls.designITNavigationPage.eBackButtonStyle.Back);
            page.TitleType = BaseContentPage.eTitleType.ShowTitleImg;
            page.Title = "Hole distance";
            var cv2 = new Calculators.SimpleHoleView(hyJoistHoles, (int)mWidth);
            page.Content = cv2;


            await Application.Current.MainPage.Navigation.PushAsync(page);
        }

        private async void DoViewMember(object? sender, calsavikCS_MemberBase design)
        {
            // The popup gets the page's current width and height. ShowPopupAsync completes when
            // the popup is dismissed.
            var popup = new Popups.MemberPopView(design, Width, Height);
            await Application.Current.MainPage.ShowPopupAsync(popup);
        }

        public void LoadScreenFields(calsavikCS_MemberBase member)
        {
            // Both overloads hand the fields straight to the data-entry view, which must already
            // exist.
            DataEntryView.LoadScreenFields(member);
        }

        public void LoadScreenFields(List<string> Fields)
        {
            DataEntryView.LoadScreenFields(Fields, null);
        }


        async void AnimateCalculator(calsavikSCR_DisplayAction Action)
        {
            if (Action != null)
            {
                // Action must carry an InputFieldCalculator, since its caption and fields are read
                // directly.
                lblCalcTitle.Text = Action.InputFieldCalculator.Caption;
                mCalcStack.Children.Clear();

                StackLayout stckLayout = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                mCalcStack.Children.Add(stckLayout);

                CustomControls.calsavikFieldLayoutContainer mflo = new CustomControls.calsavikFieldLayoutContainer(null);

                // The calculator's inputs are built by the data-entry view into a fresh container,
                // whose ChildLayouts are then shown in the overlay.
                DataEntryView.CreateScreenInputs("", false, mflo, Action.InputFieldCalculator.InputFields, 0, 0, true, false, null, 1);
                stckLayout.Children.Add(mflo.ChildLayouts);

                mabsCalculator.IsVisible = true;

                // Estimated height: 30 plus, per recursive field, 20 for a blank type or GB, 40
                // for NTXT or LBL, and 55 for OPT. Other types add nothing. For example, one OPT
                // and two NTXT fields give 30 + 55 + 80 = 165.
                double height = 30;
                foreach (var itm in Action.InputFieldCalculator.InputFieldsRecursive)
                {
                    if (itm.InputType == "")
                    {
                        height += 20;
                    }
                    else if (itm.InputType == "NTXT" | itm.InputType == "LBL")
                    {
                        height += 40;
                    }
                    else if (itm.InputType == "OPT")
                    {
                        height += 55;
                    }
                    else if (itm.InputType == "GB")
                    {
                        height += 20;
                    }
                }

                // A 300-wide box anchored to the bottom-right corner. For example, a 1024x768 page
                // with height 165 gives (724, 603, 300, 165). The next OnSizeAllocated resets it
                // to 250x250.
                AbsoluteLayout.SetLayoutBounds(mabsCalculator, new Rect(mWidth - 300, mHeight - height, 300, height));


                // Animates the overlay's translation to 0,0 over 10000 ms with cubic-in easing.
                // Callers do not wait for it, because the method is async void.
                await mabsCalculator.TranslateTo(0, 0, 10000, Easing.CubicIn);
            }
            else
            {
                // A null action hides the overlay without clearing its contents.
                mabsCalculator.IsVisible = false;
            }
        }
    }
}
