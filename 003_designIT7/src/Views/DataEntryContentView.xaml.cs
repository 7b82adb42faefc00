/*
 * Builds a data-entry form at run time from the input-field definitions of a ScreenViewModel and
 * keeps the form and that model in step. CreateScreen walks the field list, and each UI control is
 * recorded in UIItems so later lookups by field ID or control name can find its container, label
 * and error label. Change handlers write values back to the model and call ScreenStateChanged,
 * which reruns the model's rules and then PostProcessScreenEvents to apply visibility, enabled
 * state and refreshed values and to decide whether Calculate is enabled. Command buttons open
 * pages or popups for spans, loads and flooring, and the calculation and navigation results are
 * raised as events for the hosting page. Two flags set during construction and refresh,
 * mInpFldsCreated and mFormatting, stop the change handlers from feeding values back into the
 * model.
 */
using CommunityToolkit.Maui.Core.Platform;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Graphics;
using designIT7.CustomControls;
using designIT7.Models;
using designIT7.Views.Popups;
using designIT7.ViewModels;
using designIT7.Views.Calculators;
using designIT7.Views.Settings;
using galriTia;
using solsaFen;
using solsaFen.Engineering_Simple;
using solsaFen.Members;
using solsaFen.Matrix;
using solsaFen.Parameters;
using solsaFen.calsavikLoads;
using Microsoft.Maui.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using static designIT7.CustomControls.designITNavigationPage;

namespace designIT7.Views
{
    public partial class DataEntryContentView : ContentView
    {
        // Private fields
        private const string BULLET = "\t•";
        /// <summary>
        /// The last field passed to ProcessFocusAction that did not belong to a calculator.
        /// </summary>
        private calsavikSCR_InputField mLastInputFieldFocused;
        /// <summary>
        /// Set by ProcessAction on every call, including calls with an empty or whitespace ID.
        /// </summary>
        private string mLastActionId;
        public event EventHandler<EventArgs<calsavikCS_SimpleDesign>> SimpleCalcClicked;
        public event EventHandler<EventArgs<calsavikCS_MemberCalculator>> ComplexCalcClicked;
        public event EventHandler<ImageClickedEventArgs> ImgBtnClicked;
        public event EventHandler<ImageClickedEventArgs> CalcImgBtnClicked;
        public event EventHandler<ScreenChangedEventArgs> ScreenChanged;
        public event EventHandler<decimal> GetReturnValue;
        public event EventHandler<calsavikCS_hyJOISTHoles> CheckHoleDistance;
        public event EventHandler MemberAdded;
        public event EventHandler<EventArgs<bool>> RedrawBeam;
        public event EventHandler<TempSettingsEventArgs> SettingsClicked;
        public event EventHandler SpansAndSupportsClicked;
        public event EventHandler DeadLoadsClicked;
        public event EventHandler LiveLoadsClicked;
        public event EventHandler PerformFloorJoistCalculate;
        public event EventHandler HideMenu;
        public event EventHandler PerformBearerCalculate;
        public event EventHandler ConcentratedCalculateClicked;
        public event EventHandler PerformLintelLowerCalculate;
        public event EventHandler GoBack;
        public event EventHandler ValueHasChanged;
        public event EventHandler<LinkEventArgs> LinkClicked;
        /// <summary>
        /// When true, Pck_SelectionChanged still records the new option but does not rerun
        /// ScreenStateChanged.
        /// </summary>
        private bool mIgnoreScreenStateChanged;
        /// <summary>
        /// Supplies ScreenObj, which holds the input-field definitions and their rules. It also
        /// supplies the span, support and load collections used by the command buttons.
        /// </summary>
        private ScreenViewModel ViewModel;
        /// <summary>
        /// Set in CreateScreen to 30 on tablets and to 40 on other devices.
        /// </summary>
        private int mInpHgt = 50;
        /// <summary>
        /// Added to the width of label and command entries. It is 1 on tablets, and CreateScreen
        /// sets it to 0 on other devices.
        /// </summary>
        private int mPadding = 1;
        /// <summary>
        /// True while code writes model values into controls. Txt_TextChanged and the flooring
        /// handlers check it so that a write made by code is not taken as user input.
        /// </summary>
        private bool mFormatting = false;
        /// <summary>
        /// Span-and-support image taken from the spans page. It is passed on to CalculatorModel and
        /// to the results page in PerformComplexCalculate.
        /// </summary>
        private byte[] mSpanImg = null;
        /// <summary>
        /// The last visible field created that was not a group. CreateScreenInputs and CreateLine
        /// use it to skip a separator line straight after a radio group.
        /// </summary>
        calsavikSCR_InputField mLastInputField = null;
        /// <summary>
        /// Becomes true only after CreateScreen has built all controls. Until then the focus,
        /// toggle and selection handlers do nothing, so values set while building the form are not
        /// written back.
        /// </summary>
        bool mInpFldsCreated = false;
        /// <summary>
        /// Keeps the last result of the MINIMUM_FLOORING_COMM popup. The same object is also stored
        /// on the ViewModel.
        /// </summary>
        CommercialFlooringEventArgs mCommercialFlooring = null;
        /// <summary>
        /// Registry linking each created control to its container layout, its field definition and
        /// its optional label and error label. Every Find method searches it in order and returns
        /// the first match.
        /// </summary>
        private List<InpFldXrefItem> UIItems = new List<InpFldXrefItem>();
        /// <summary>
        /// Caption of the last field whose focus action was raised. ToggleImageContextButton
        /// compares against it to avoid raising the same action twice in a row.
        /// </summary>
        string mLastInpFocus = "";

        /// <summary>
        /// Builds only the XAML part. ViewModel stays unset, so methods that read
        /// ViewModel.ScreenObj need the constructor that takes a view model.
        /// </summary>
        public DataEntryContentView()
        {
            this.InitializeComponent();
        }

        public DataEntryContentView(ScreenViewModel viewmodel)
        {
            try
            {
                // ViewModel must be assigned before CreateScreen, because CreateScreen reads
                // ViewModel.ScreenObj to build the fields.
                ViewModel = viewmodel;
                this.InitializeComponent();
                this.BindingContext = viewmodel;

                // Calculate starts disabled. Only PostProcessScreenEvents turns it on, once
                // required inputs are filled and no error label is visible.
                btnCalc.IsEnabled = false;
                this.CreateScreen();

				// Links holds a tag and a caption separated by '|'. For example, "TAG|Open
				// calculator" shows "Open calculator" and stores "TAG" as the label's Tag, which
				// lblLink_Tapped passes on. A value without '|' throws here, and the exception
				// goes to the handler below.
				if (!string.IsNullOrEmpty(viewmodel.ScreenObj.Links))
                {
                    this.lblLink.Text = viewmodel.ScreenObj.Links.Split('|')[1];
                    this.lblLink.IsVisible = true;
                    this.lblLink.Tag = viewmodel.ScreenObj.Links.Split('|')[0];
                }
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "DataEntryContentView ctor");
            }
        }

        /// <summary>
        /// Builds the whole form once. The top-level fields go into a fresh container with no
        /// owning field, and that container's layout is appended to stckDataEntry.
        /// </summary>
        public void CreateScreen()
        {
            try
            {
                // A tablet gets shorter inputs and keeps its padding of 1. Any other device gets
                // taller inputs and no padding.
                if (Globals.DeviceDisplayType == eDeviceType.Tablet)
                {
                    this.mInpHgt = 30;
                }
                else
                {
                    this.mInpHgt = 40;
                    this.mPadding = 0;
                }

                calsavikFieldLayoutContainer NewLayouts = new calsavikFieldLayoutContainer(null);
                // Top-level fields use column positions 2 and 2, no caption or border, and are not
                // marked as calculator inputs.
                this.CreateScreenInputs("", false, NewLayouts, ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).InputFields, 2, 2, false, false);

                // An AltCalcCaption of "none", in any letter case, hides the Calculate button. Any
                // other non-empty caption replaces the button's text, and an empty caption leaves
                // the button as it is.
                if (!String.IsNullOrEmpty(ViewModel.ScreenObj.AltCalcCaption))
                    if (ViewModel.ScreenObj.AltCalcCaption.ToLower() == "none" | String.IsNullOrEmpty(ViewModel.ScreenObj.AltCalcCaption))
                        this.btnCalc.IsVisible = false;
                    else
                        this.btnCalc.Text = ViewModel.ScreenObj.AltCalcCaption;

                this.stckDataEntry.Children.Add(NewLayouts.ChildLayouts);
                // Set last so that events fired while controls were being built are ignored by the
                // handlers that check this flag.
                this.mInpFldsCreated = true;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "CreateScreen");
            }
        }

        /// <summary>
        /// Creates one control per field in the given order and adds each to parentview. Group
        /// boxes are handed to CreateGroupInput, which may call back here for nested fields.
        /// ForCalculator marks the fields as calculator inputs, which decides which image event
        /// ToggleImageContextButton raises.
        /// </summary>
        public void CreateScreenInputs(string Caption, bool DrawBorder, calsavikFieldLayoutContainer parentview, List<calsavikSCR_InputField> InputFields,
                            int X1pos, int X2pos, bool ForCalculator, bool KeepCurrentValue, Image btnMinimise = null, int HdrLevel = 1)
        {
            try
            {
                bool parentHasCaption = false;
                // A bordered section starts with a captioned separator line, unless the field
                // created just before was a radio group.
                if (DrawBorder & !(mLastInputField is calsavikSCR_InputFieldRadioButton))
                {
                    this.CreateLine(parentview, Caption);
                }

                if (!string.IsNullOrEmpty(Caption))
                {
                    parentHasCaption = true;
                }

                double parentWidth = this.Width;

                // The order of the type tests decides which creator a field gets. For example, a
                // LabelAndCommand field is tested before the plain Label case, so it always gets a
                // command button.
                foreach (calsavikSCR_InputField inp in InputFields)
                {
                    if (inp is calsavikSCR_InputFieldNumericTextBox)
                    {
                        CreateNumericTextInput((calsavikSCR_InputFieldNumericTextBox)inp, parentview, X1pos, X2pos, ForCalculator, KeepCurrentValue, parentHasCaption);
                    }
                    else if (inp.ID == "LINE")
                    {
                        if (!(mLastInputField is calsavikSCR_InputFieldRadioButton))
                            this.CreateLine(parentview);
                    }
                    else if (inp is calsavikSCR_InputFieldGroupBox)
                    {
                        CreateGroupInput((calsavikSCR_InputFieldGroupBox)inp, parentview, X1pos, X2pos, ForCalculator, KeepCurrentValue);
                    }
                    else if (inp is calsavikSCR_InputFieldRadioButton)
                    {
                        CreateRadioButtonInput((calsavikSCR_InputFieldRadioButton)inp, parentview, X1pos, X2pos, ForCalculator, KeepCurrentValue);
                    }
                    else if (inp is calsavikSCR_InputFieldCheckBox)
                    {
                        CreateCheckboxInput((calsavikSCR_InputFieldCheckBox)inp, parentview, X1pos, X2pos, ForCalculator, KeepCurrentValue, parentHasCaption);
                    }
                    else if (inp is calsavikSCR_InputFieldCombo)
                    {
                        CreateComboInput((calsavikSCR_InputFieldCombo)inp, parentview, X1pos, X2pos, ForCalculator, KeepCurrentValue, parentHasCaption);
                    }
                    else if (inp is calsavikSCR_InputFieldLabelAndCommand)
                    {
                        CreateLabelAndCommand((calsavikSCR_InputFieldLabelAndCommand)inp, parentview, X1pos, X2pos, ForCalculator, KeepCurrentValue);
                    }
                    else if (inp is calsavikSCR_InputFieldLabel)
                    {
                        CreateLabel((calsavikSCR_InputFieldLabel)inp, parentview, X1pos, X2pos);
                    }
                    // Only visible fields that are not groups update mLastInputField. Hidden
                    // fields and group boxes therefore do not affect the separator rule above.
                    if (inp.Visible & !(inp is calsavikSCR_InputFieldGroupBox))
                        this.mLastInputField = inp;
                }
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "CreateScreenInputs");
                }
        }
		/// <summary>
		/// Adds a separator: a BoxView stretched to the full width, with two caption labels in the
		/// Primary background colour placed on the same AbsoluteLayout.
		/// </summary>
		private void CreateLine(calsavikFieldLayoutContainer parentview, string caption = "")
        {

            try
            {
                AbsoluteLayout al = new AbsoluteLayout();

                BoxView bx = new BoxView();
                bx.HeightRequest = 1;
                bx.HorizontalOptions = LayoutOptions.Fill;
                bx.Color = (Color)Application.Current.Resources["CALSAVIK60"];
                al.Add(bx);
                AbsoluteLayout.SetLayoutFlags(bx, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.WidthProportional);
                // With WidthProportional, a width of 1 makes the line span the whole layout. The
                // other values of the bounds stay absolute.
                AbsoluteLayout.SetLayoutBounds(bx, new Rect(0, 0, 1, 18));

                Label lbl = new Label() { Text = caption + "  " };
                lbl.Style = (Style)Application.Current.Resources["Label"];
                lbl.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                lbl.TextColor = Colors.Black;

                al.Add(lbl);

                lbl = new Label() { Text = caption };
                lbl.Style = (Style)Application.Current.Resources["Label"];
                lbl.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                lbl.TextColor = Colors.Black;
                al.Add(lbl);

                parentview.ChildLayouts.Add(al);
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "CreateLine");
            }
        }
        /// <summary>
        /// Creates a read-only label row. Its text starts empty and is filled later from the
        /// field's Value by RefreshLabel during post-processing.
        /// </summary>
        private calsavikFieldLayout CreateLabel(calsavikSCR_InputFieldLabel inp, calsavikFieldLayoutContainer parentview, int x1pos, int x2pos)
        {
            try
            {

                calsavikFieldLayoutItem NewLayout = AddFieldLayoutItem(parentview, inp);

                calsavikLabel NewLabel = new calsavikLabel(inp);
                NewLabel.Text = "";
                // A field with ID ERRORLABEL is shown in red. RefreshLabel keeps the same colour
                // rule, and PostProcessScreenEvents disables Calculate while this field is
                // visible.
                if (inp.ID == "ERRORLABEL")
                    NewLabel.TextColor = Colors.Red;
                else
                    NewLabel.TextColor = Colors.Black;
				NewLabel.VerticalOptions = LayoutOptions.Start;
                inp.ObjectTag = NewLabel;
                Globals.SetStyle(NewLabel);
                // The control name and container name stored on the field let FindContainerView
                // locate this row when visibility or enabled state is applied later.
                inp.ControlResourceId.Add(NewLabel.Name);
                inp.ContainerResourceId = NewLayout.Name;
                double inpwid = GetInputWidth(inp);
                inpwid = 1;
                NewLayout.AddEntryItem(NewLabel, inpwid + mPadding);
                InpFldXrefItem xref = new InpFldXrefItem(NewLabel.Name, NewLayout, NewLabel, inp, null);
                // The cross-reference is passed by ref, so the call can fill it in before it is
                // stored in UIItems.
                this.AddLabelToContainer(inp.Caption, inpwid, NewLayout, inp, ref xref, 3);
                UIItems.Add(xref);
                return NewLayout;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "CreateLabel");
                return null;
            }
        }
        /// <summary>
        /// Creates a row with a caption and a tappable label button. All such buttons share
        /// LabelBtn_Clicked, which tells them apart by the field ID.
        /// </summary>
        private calsavikFieldLayoutItem CreateLabelAndCommand(calsavikSCR_InputFieldLabelAndCommand inp,
                                                calsavikFieldLayoutContainer parentview, int x1pos, int x2pos,
                                                bool ForCalculator, bool KeepCurrentValue)
        {

            try
            {
                calsavikFieldLayoutItem NewLayout = AddFieldLayoutItem(parentview, inp);

                calsavikLabelButton Btn = new calsavikLabelButton(inp);
                Btn.HorizontalOptions = LayoutOptions.FillAndExpand;
                Btn.VerticalOptions = LayoutOptions.FillAndExpand;
                Btn.Clicked += LabelBtn_Clicked;
                Btn.Margin = new Thickness(0, 0, 5, 5);
                inp.ControlResourceId.Add(Btn.Name);
                inp.ContainerResourceId = NewLayout.Name;
                inp.ObjectTag = Btn;
                // Stored on the field so ToggleImageContextButton and ProcessFocusAction can tell
                // calculator inputs from screen inputs.
                inp.IsCalculatorInputField = ForCalculator;

				double inpwid = GetInputWidth(inp);
                InpFldXrefItem xRef = new InpFldXrefItem(Btn.Name, NewLayout, Btn, inp, null);
                this.AddLabelToContainer(inp.Caption, inpwid, NewLayout, inp, ref xRef, 3);
                UIItems.Add(xRef);
                // The button goes in after the caption label, at the computed width plus padding.
                NewLayout.AddEntryItem(Btn, inpwid + mPadding, false, true);
                return NewLayout;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "CreateLabelAndCommand");
                return null;
            }
        }
        /// <summary>
        /// Handles every command button by field ID. It either opens a page or popup to collect
        /// data, or raises an event for the host page. After the switch, ValueHasChanged is always
        /// raised, even when a popup was cancelled.
        /// </summary>
        private async void LabelBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                string cmdId = ((calsavikSCR_Input)((calsavikLabelButton)sender).calsavikInputFld).ID;

                switch (cmdId)
                {
                    case "SPANS_AND_SUPPORTS_CMD":
                        // On small displays the spans editor is pushed as its own page, and its
                        // UpdateMainPage event feeds back into UpdateSpansSuppColl. Larger
                        // displays let the host handle it through SpansAndSupportsClicked.
                        if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
                        {
                            SpanAndSupportsPage spanPage = new SpanAndSupportsPage(this.ViewModel, eBackButtonStyle.Discard);
                            spanPage.UpdateMainPage += UpdateSpansSuppColl;
                            await Application.Current.MainPage.Navigation.PushAsync(spanPage);
                            break;
                        }
                        this.SpansAndSupportsClicked.Invoke(this, new EventArgs());
                        break;

					case "CALC_DEADLOAD_CMD":
                        if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
                        {
                            // Dead loads can only be edited once the span and support collection
                            // is valid for drawing. Otherwise a prompt is shown and nothing opens.
                            if (this.ViewModel.SpanSuppColl.IsValidFordrawing)
                            {
                                DeadLoadsPage deadLoadPage = new DeadLoadsPage(this.ViewModel, eBackButtonStyle.Discard);
                                deadLoadPage.UpdateMainPage += UpdateDLLoadsColl;
                                await Application.Current.MainPage.Navigation.PushAsync(deadLoadPage);
                                break;
                            }
                            await Globals.MessageBox("Please enter Span and Support details first", "");
                            break;
                        }
                        this.DeadLoadsClicked.Invoke(this, new EventArgs());
                        break;

					case "CALC_LIVELOAD_CMD":
                        if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
                        {
                            if (this.ViewModel.SpanSuppColl.IsValidFordrawing)
                            {
                                LiveLoadPage liveLoadPage = new LiveLoadPage(this.ViewModel, eBackButtonStyle.Discard);
                                liveLoadPage.UpdateMainPage += UpdateLLLoadsColl;
                                await Application.Current.MainPage.Navigation.PushAsync(liveLoadPage);
                                break;
                            }
                            await Globals.MessageBox("Please enter Span and Support details first", "");
                            break;
                        }
                        this.LiveLoadsClicked.Invoke(this, new EventArgs());
						break;

					case "COMM_DEAD_LOAD":
                        calsavikLabelButton DLsndr = (calsavikLabelButton)sender;
                        // The popup starts from the current value. A null result means no value
                        // was chosen, and then the field and button are left untouched.
                        FLWpopup deadLoadPopup = new FLWpopup(((calsavikSCR_Input)DLsndr.calsavikInputFld).Value);
                        object deadLoadResult = await Application.Current.MainPage.ShowPopupAsync(deadLoadPopup);
                        if (deadLoadResult == null)
                            break;
                        // A flooring choice is tied to the loads it was picked for, so it is
                        // cleared before the dead load changes.
                        ClearMinimumFlooring();
                        string deadLoadValue = (string)deadLoadResult;
                        ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("COMM_DEAD_LOAD")).Value = deadLoadValue;
                        DLsndr.Text = deadLoadValue;
                        if (!mFormatting && mInpFldsCreated)
                            this.ScreenStateChanged(null);
						break;

					case "COMM_LIVE_LOAD":
                        calsavikLabelButton LLsndr = (calsavikLabelButton)sender;
                        FLLpopup liveLoadPopup = new FLLpopup(((calsavikSCR_Input)LLsndr.calsavikInputFld).Value, 800, this.Height);
                        object liveLoadResult = await Application.Current.MainPage.ShowPopupAsync(liveLoadPopup);
                        // A live-load pick is ignored if the result is null or empty.
                        if (liveLoadResult == null || liveLoadResult as string == "")
                            break;
                        ClearMinimumFlooring();
                        string liveLoadValue = (string)liveLoadResult;
                        ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputFieldByToken("COMM_LIVE_LOAD")).Value = liveLoadValue;
                        LLsndr.Text = liveLoadValue;
                        // Every accepted pick is parsed into a new live-load object and appended
                        // to the current analysis's LiveLoadCollection.
                        calsavikCS_LiveLoad newLiveLoad = new calsavikCS_LiveLoad(liveLoadValue);
                        Globals.CurrentJobElement.CurrentAnalysis.LiveLoadCollection.Add(newLiveLoad);
                        if (!mFormatting && mInpFldsCreated)
                            this.ScreenStateChanged(null);
                        break;

						case "MINIMUM_FLOORING":
						calsavikLabelButton mfchhbtn = (calsavikLabelButton)sender;
						calsavikSCR_InputFieldLabelAndCommand mfchhval = mfchhbtn.calsavikInputFld;
						string spacing = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("JOIST_SPACING")).Value;
						string Deadload = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("COMM_DEAD_LOAD")).Value;
						string Liveload = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("COMM_LIVE_LOAD")).Value;
						// The flooring popup needs the dead load, live load and joist spacing of
						// this screen. Only a missing spacing stops the handler before the popup
						// opens.
						if (string.IsNullOrEmpty(Deadload))
						{
							await Globals.MessageBox("Please select an appropriate dead load", "Before selecting flooring...");
						}
						else if (string.IsNullOrEmpty(Liveload))
						{
							await Globals.MessageBox("Please select an appropriate live load", "Before selecting flooring...");
						}
						if (string.IsNullOrEmpty(spacing))
						{
							await Globals.MessageBox("Please select a joist spacing", "Before selecting flooring...");
							break;
						}
						var floppopup = new Popups.flooringPopup(mfchhval, Deadload, Liveload, spacing);
						var result = (CommercialFlooringEventArgs)await Application.Current.MainPage.ShowPopupAsync(floppopup);
						if (result != null)
						{
							CommercialFlooringEventArgs mresult = (CommercialFlooringEventArgs)result;
							var FlooringEIX = mresult.FlooringEIX;
							((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("FLOOREIX")).Value = FlooringEIX.ToString();
							mfchhbtn.Text = mresult.ToString();
							if (!mFormatting && mInpFldsCreated)
								this.ScreenStateChanged(null);
						}
						break;
					// Commercial flooring works from the worst case over all entered loads. It
					// takes the largest UDL and the largest concentrated live load separately,
					// plus the largest dead load. For example, live loads parsed as (1.5, 1.8) and
					// (2, 1.4) give a combined string built from 2 and 1.8, even though these come
					// from different entries.
					case "MINIMUM_FLOORING_COMM":
						double liveudl = 0;
						double maxliveudl = 0;
						double liveconc = 0;
						double maxliveconc = 0;
						double maxdeadload = 0;
						foreach (calsavikLiveLoadUDL lluload in ViewModel.AllLoads.LiveLoadUDLColl)
						{
							calsavikCS_LiveLoad.GetLiveLoadValuesFromString(lluload.ToStringPretty, out liveudl, out liveconc);
							if (liveudl > maxliveudl)
								maxliveudl = liveudl;
							if (liveconc > maxliveconc)
								maxliveconc = liveconc;
						}
						foreach (calsavikDeadLoadUDL dlload in ViewModel.AllLoads.DeadLoadUDLColl)
						{
							if (dlload.DeadLoad > maxdeadload)
								maxdeadload = dlload.DeadLoad;
						}
						string minliveload = calsavikCS_LiveLoad.GetLiveLoadToString(maxliveudl, maxliveconc);
						calsavikLabelButton commFLchhbtn = (calsavikLabelButton)sender;
						calsavikSCR_InputFieldLabelAndCommand commFLchhval = commFLchhbtn.calsavikInputFld;
						spacing = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("JOIST_SPACING")).Value;
						var commfloppopup = new Popups.flooringPopup(commFLchhval, maxdeadload.ToString(), minliveload, spacing);
						var resultComm = await Application.Current.MainPage.ShowPopupAsync(commfloppopup);
						if (resultComm != null)
						{
							CommercialFlooringEventArgs mresult = (CommercialFlooringEventArgs)resultComm;
							decimal FlooringEIX = mresult.FlooringEIX;
							// The result is kept both on the view model and in this view, besides
							// being written to FLOOREIX.
							this.ViewModel.mCommercialFlooring = mresult;
							mCommercialFlooring = mresult;
							((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("FLOOREIX")).Value = FlooringEIX.ToString();
							commFLchhbtn.Text = mresult.ToString();
							if (!mFormatting && mInpFldsCreated)
								this.ScreenStateChanged(null);
						}
						break;
				}

                RaiseValueChanged();
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "LabelBtn_Clicked");
            }
        }
        /// <summary>
        /// Clears the chosen flooring and its FLOOREIX value, but only on the FlooringCommercial
        /// screen. The button text is cleared directly as well as through the model, so the change
        /// shows at once.
        /// </summary>
        private void ClearMinimumFlooring()
        {
            if (((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).ScreenID == calsavikEnumScreenNames.FlooringCommercial)
            {
                ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("FLOOREIX")).Value = "";
                calsavikSCR_InputFieldLabelAndCommand Inp = (calsavikSCR_InputFieldLabelAndCommand)ViewModel.ScreenObj.FindInputField("MINIMUM_FLOORING");
                ((calsavikSCR_Input)Inp).Value = "";
                Inp.ButtonText = "";
                Inp.RefreshUIValue = true;
                ((calsavikLabelButton)FindInputFieldByInputFieldName("MINIMUM_FLOORING").ViewFld).Text = "";
            }
        }

        /// <summary>
        /// Called when the dead-loads page reports back. Setting RefreshUIValue lets
        /// PostProcessScreenEvents rewrite the command label with the new caption, and the host is
        /// then asked to redraw the beam.
        /// </summary>
        public void UpdateDLLoadsColl(object sender, EventArgs args)
        {
            try
            {
                calsavikSCR_InputFieldLabelAndCommand inpcmd = (calsavikSCR_InputFieldLabelAndCommand)(this.FindInputFieldByInputFieldName("CALC_DEADLOAD_CMD").InpFld);
                inpcmd.Caption = "Floor Dead Loads applied";
                inpcmd.RefreshUIValue = true;
                this.PostProcessScreenEvents();
                this.RedrawBeam?.Invoke(this, new EventArgs<bool>(true));
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "UpdateDLLoadsColl");
            }
        }
        /// <summary>
        /// Does the same as UpdateDLLoadsColl for the live-loads command, with the live-load
        /// caption.
        /// </summary>
        public void UpdateLLLoadsColl(object sender, EventArgs args)
        {
            try
            {
                calsavikSCR_InputFieldLabelAndCommand inpcmd = (calsavikSCR_InputFieldLabelAndCommand)(this.FindInputFieldByInputFieldName("CALC_LIVELOAD_CMD").InpFld);
                inpcmd.Caption = "Floor Live Loads applied";
                inpcmd.RefreshUIValue = true;
                this.PostProcessScreenEvents();
                this.RedrawBeam?.Invoke(this, new EventArgs<bool>(true));
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "UpdateLLLoadsColl");
            }
        }

        /// <summary>
        /// Takes the edited span and support collection from the spans page. The rest of the update
        /// runs only when the form has a field with ID SPANSANDSUPPORTS.
        /// </summary>
        public void UpdateSpansSuppColl(object sender, SpanSupportEventArgs args)
        {
            try
            {
                this.ViewModel.SpanSuppColl = args.SpanSuppColl;
                InpFldXrefItem spansItem = FindInputFieldByInputFieldName("SPANSANDSUPPORTS");
                if (spansItem != null)
                {
                    mSpanImg = args.SpanSupportImage;
                    // On the JOIST_COMPLEX_MULTIPLE screen, default loads and command captions are
                    // derived from the new spans before the state is rerun.
                    if (((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).ScreenID == calsavikEnumScreenNames.JOIST_COMPLEX_MULTIPLE)
                        this.UpdateSpansSuppColl_Simple();
                    ScreenStateChanged(spansItem.InpFld);
                    this.PostProcessScreenEvents();
                    this.RedrawBeam?.Invoke(this, new EventArgs<bool>(true));
                }
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "UpdateSpansSuppColl");
            }
        }

        /// <summary>
        /// Brings the span, dead-load and live-load commands in line with the current spans. If the
        /// spans are valid, it writes a summary caption and makes sure default loads cover the full
        /// beam. If not, it clears all three commands and disables the load groups.
        /// </summary>
        private void UpdateSpansSuppColl_Simple()
        {
            try
            {
                InpFldXrefItem spansItem = FindInputFieldByInputFieldName("SPANS_AND_SUPPORTS_CMD");
                InpFldXrefItem deadLoadItem = FindInputFieldByInputFieldName("CALC_DEADLOAD_CMD");
                InpFldXrefItem liveLoadItem = FindInputFieldByInputFieldName("CALC_LIVELOAD_CMD");
                calsavikSCR_InputFieldLabelAndCommand spansCmd = (calsavikSCR_InputFieldLabelAndCommand)spansItem.InpFld;
                calsavikSCR_InputFieldLabelAndCommand deadLoadCmd = (calsavikSCR_InputFieldLabelAndCommand)deadLoadItem.InpFld;
                calsavikSCR_InputFieldLabelAndCommand liveLoadCmd = (calsavikSCR_InputFieldLabelAndCommand)liveLoadItem.InpFld;
                bool loadsEnabled = false;
                if (ViewModel.SpanSuppColl.IsValidFordrawing)
                {
                    string plural = "";
                    if (ViewModel.SpanSuppColl.SpanCount > 1)
                        plural = "s";
                    ((calsavikSCR_Input)spansCmd).Caption = "Beam length: " + ViewModel.SpanSuppColl.TotalLengthSpansAndSupports.ToString() + " mm, " + ViewModel.SpanSuppColl.SpanCount.ToString() + " span" + plural;
                    ((calsavikSCR_Input)spansItem.InpFld).Value = "edit";
                    spansItem.InpFld.RefreshUIValue = true;

                    // Existing dead loads are replaced by one default UDL from 0 over the full
                    // length, with the value 40, when there are none or their total length no
                    // longer equals the beam length.
                    if (ViewModel.AllLoads == null || ViewModel.AllLoads.DeadLoadUDLColl.Count == 0 || ViewModel.AllLoads.DeadLoadLength() != ViewModel.SpanSuppColl.TotalLengthSpansAndSupports)
                    {
                        if (ViewModel.AllLoads == null)
                            ViewModel.AllLoads = new calsavikAllLoads();
                        ViewModel.AllLoads.DeadLoadUDLColl = new List<calsavikDeadLoadUDL>();
                        ViewModel.AllLoads.DeadLoadUDLColl.Add(new calsavikDeadLoadUDL(new calsavikCS_Position(0, ViewModel.SpanSuppColl.TotalLengthSpansAndSupports), 40));
                        ((calsavikSCR_Input)deadLoadCmd).Caption = "Default Floor Dead Loads";
                        ((calsavikSCR_Input)deadLoadItem.InpFld).Value = "edit";
                        deadLoadItem.InpFld.RefreshUIValue = true;
                    }

                    // Live loads are rebuilt when none exist or their length no longer equals the
                    // beam length. Each position is built as a start and a length. For example,
                    // cantilever A = 600, the length without overhangs = 4000 and cantilever B =
                    // 300 give the segments (0, 600), (600, 4000) and (4600, 300).
                    if (ViewModel.AllLoads == null || ViewModel.AllLoads.LiveLoadUDLColl.Count == 0 || ViewModel.AllLoads.LiveLoadLength() != ViewModel.SpanSuppColl.TotalLengthSpansAndSupports)
                    {
                        if (ViewModel.AllLoads == null)
                            ViewModel.AllLoads = new calsavikAllLoads();
                        ViewModel.AllLoads.LiveLoadUDLColl = new List<calsavikLiveLoadUDL>();
                        calsavikCS_LiveLoad liveLoad;
                        if (ViewModel.SpanSuppColl.CantileverALength > 0)
                        {
                            // The cantilever segments take the second entry of LiveLoadCollection
                            // and the main span takes the first. The collection therefore needs
                            // two entries whenever a cantilever exists.
                            liveLoad = Globals.CurrentJobElement.CurrentAnalysis.LiveLoadCollection[1];
                            ViewModel.AllLoads.LiveLoadUDLColl.Add(new calsavikLiveLoadUDL(new calsavikCS_Position(0, ViewModel.SpanSuppColl.CantileverALength), liveLoad));
                        }
                        liveLoad = Globals.CurrentJobElement.CurrentAnalysis.LiveLoadCollection[0];
                        ViewModel.AllLoads.LiveLoadUDLColl.Add(new calsavikLiveLoadUDL(new calsavikCS_Position(ViewModel.SpanSuppColl.CantileverALength, ViewModel.SpanSuppColl.TotalLengthSpansAndSupportsNoOH), liveLoad));
                        if (ViewModel.SpanSuppColl.CantileverBLength > 0)
                        {
                            liveLoad = Globals.CurrentJobElement.CurrentAnalysis.LiveLoadCollection[1];
                            ViewModel.AllLoads.LiveLoadUDLColl.Add(new calsavikLiveLoadUDL(new calsavikCS_Position(ViewModel.SpanSuppColl.CantileverALength + ViewModel.SpanSuppColl.TotalLengthSpansAndSupportsNoOH, ViewModel.SpanSuppColl.CantileverBLength), liveLoad));
                        }
                        ((calsavikSCR_Input)liveLoadCmd).Caption = "Default Floor Live Loads";
                        ((calsavikSCR_Input)liveLoadItem.InpFld).Value = "edit";
                    }
                    loadsEnabled = true;
                }
                else
                {
                    ((calsavikSCR_Input)spansCmd).Caption = "Spans and supports need to be entered";
                    ((calsavikSCR_Input)deadLoadCmd).Caption = "Floor Dead Loads need to be entered";
                    ((calsavikSCR_Input)liveLoadCmd).Caption = "Floor Live Loads need to be entered";
                    ((calsavikSCR_Input)deadLoadItem.InpFld).Value = "";
                    ((calsavikSCR_Input)liveLoadItem.InpFld).Value = "";
                    ((calsavikSCR_Input)spansItem.InpFld).Value = "";
                    loadsEnabled = false;
                }

                // The load groups follow the span validity. RefreshAllUIValues is set so they are
                // redrawn on the next post-processing pass.
                InpFldXrefItem deadLoadGroup = FindInputFieldByInputFieldName("CALC_DEADLOAD");
                deadLoadGroup.InpFld.Enabled = loadsEnabled;
                deadLoadGroup.InpFld.RefreshAllUIValues = true;
                InpFldXrefItem liveLoadGroup = FindInputFieldByInputFieldName("CALC_LIVELOAD");
                liveLoadGroup.InpFld.Enabled = loadsEnabled;
                liveLoadGroup.InpFld.RefreshAllUIValues = true;
                deadLoadCmd.Enabled = loadsEnabled;
                liveLoadCmd.Enabled = loadsEnabled;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "UpdateSpansSuppColl_Simple");
            }
        }

		/// <summary>
		/// Gives focus to the first input that can take it. On macOS and Mac Catalyst it raises the
		/// focus action of the first entry, picker or radio group in the recursive field order. On
		/// other platforms it focuses the first such control in UIItems. In both cases it stops
		/// after the first match.
		/// </summary>
		public void PrepInputFields()
        {
            if(Globals.DevicePlatform == DevicePlatform.MacCatalyst | Globals.DevicePlatform == DevicePlatform.macOS)
            {
                foreach (calsavikSCR_InputField field in ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).InputFieldsRecursive)
                {
                    if (field.ObjectTag is calsavikEntry)
                    {
                        this.ToggleImageContextButton(((calsavikEntry)field.ObjectTag).Name, true);
                        return;
                    }
                    else if (field.ObjectTag is calsavikPicker)
                    {
                        ToggleImageContextButton(((calsavikPicker)field.ObjectTag).Name, true);
                        return;
                    }
                    else if (field.ObjectTag is BindableRadioGroup)
                    {
                        ToggleImageContextButton(((BindableRadioGroup)field.ObjectTag).Name, true);
                        return;
                    }
                }
            }
            else
            {
                foreach (InpFldXrefItem itm in this.UIItems)
                {
                    if (itm.ViewFld is calsavikEntry)
                    {
                        // Entry and picker focus is dispatched to the UI thread's queue, so it
                        // runs after the current work ends rather than straight away.
                        Application.Current.Dispatcher.Dispatch(() => (itm.ViewFld as calsavikEntry).Focus());
                        return;
                    }
                    else if (itm.ViewFld is BindableRadioGroup)
                    {
                        (itm.ViewFld as BindableRadioGroup).FocusOnFirst();
                        return;
                    }
                    else if (itm.ViewFld is calsavikCheckBox)
                    {
                        (itm.ViewFld as calsavikCheckBox).Focus();
                        return;
                    }
                    else if (itm.ViewFld is calsavikPicker)
                    {
						Application.Current.Dispatcher.Dispatch(() => (itm.ViewFld as calsavikPicker).Focus());
                        return;
                    }                                        
                }
            }
        }

        /// <summary>
        /// On tablets, tapping an editable combo opens the numeric keyboard popup instead of the
        /// normal entry.
        /// </summary>
        private void Pckr_PickerEntryTapped(object sender, EventArgs e)
        {
            if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet)
            {
                if (Globals.DeviceDisplayType == eDeviceType.Tablet)
                {
                    calsavikPicker txt = (calsavikPicker)sender;
                    if (((calsavikSCR_InputFieldCombo)txt.calsavikInputFld).Editable)
                        this.ShowKeyboard(txt);
                }
            }
        }

        /// <summary>
        /// Loads the picker's items from the combo's captions and selects the current value. An
        /// editable combo selects the raw value directly. Otherwise the index is found by matching
        /// the value against either key or value of CaptionsAndValues. For example, with Small→S
        /// and Large→L, a value of "L" gives index 1, and no match gives -1, which clears the
        /// selection. This relies on CaptionsAndValues being in the same order as the captions.
        /// </summary>
        public void AddComboItems(calsavikSCR_InputFieldCombo inp, string ValueEntered = null)
        {
            try
            {
                calsavikPicker cbo = (calsavikPicker)inp.ObjectTag;
                List<string> items = new List<string>();
                foreach (string item in inp.GetSelectionCaptions())
                {
                    items.Add(item);
                }

                List<string> vals = new List<string>();
                int i = 0;
                int idx = -1;
                foreach (KeyValuePair<string, string> item in inp.CaptionsAndValues)
                {
                    if ( ((calsavikSCR_Input)inp).Value == item.Key | ((calsavikSCR_Input)inp).Value == item.Value)
                    {
                        idx = i;
                        break;
                    }
                    i++;
                }

                cbo.ItemsSource = items;
                if (inp.Editable)
                    cbo.SelectedItem = ((calsavikSCR_Input)inp).Value;
                else
                    cbo.SelectedIndex = idx;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "AddComboItems");
            }
        }

        /// <summary>
        /// Creates a radio group spanning the full row, with its options taken from the field's
        /// captions. The initial choice is the caption equal to the field's default value.
        /// </summary>
        private calsavikFieldLayoutItem CreateRadioButtonInput(calsavikSCR_InputFieldRadioButton inp, calsavikFieldLayoutContainer parentview, int x1pos, int x2pos,
                                                            bool ForCalculator, bool KeepCurrentValue)
        {
            try
            {
                calsavikFieldLayoutItem NewLayout = AddFieldLayoutItem(parentview, inp);
                string[] captleft = inp.GetSelectionCaptions();
                string[] valsleft = inp.GetSelectionValues();

                List<string> ItmSrcLeft = new List<string>(captleft);

                BindableRadioGroup Brg = new BindableRadioGroup(inp);
                Brg.Rad_Focused += RadioButtonFocused;
				Brg.ItemsSource = ItmSrcLeft;
                Brg.CheckedChanged += Brg_CheckedChanged;
				
				Brg.Margin = (Thickness)1;
                inp.ObjectTag = Brg;
                UIItems.Add(new InpFldXrefItem(Brg.Name, NewLayout, Brg, inp, null));
                inp.ControlResourceId.Add(Brg.calsavikId);
                inp.ContainerResourceId = NewLayout.Name;
                inp.IsCalculatorInputField = ForCalculator;
                NewLayout.AddEntryItemFullWidth(Brg);
                Brg.LabelClicked += OnLabelClicked;
                // The loop does not stop at a match, so with duplicate captions the last matching
                // index is selected. With no match the index stays -1.
                int cpcnt = -1;
                int cnt = 0;
                foreach (string captitm in inp.GetSelectionCaptions())
                {
                    if (captitm == inp.GetDefaultValue())
                    {
                        cpcnt = cnt;
                    }
                    cnt++;
                }
                Brg.SelectedIndex = cpcnt;            
                    return NewLayout;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "CreateRadioButtonInput");
                return null;
            }
        }

        /// <summary>
        /// Stores the checkbox state as "True" or "False", which RefreshCheckBox later reads back
        /// case-insensitively. It then reruns the screen rules and the focus action and reports the
        /// change.
        /// </summary>
        private void Chk_Toggled(object sender, EventArgs e)
        {
            try
            {
                if (mInpFldsCreated)
                {
                    calsavikCheckBox chk = (calsavikCheckBox)sender;
                    calsavikSCR_InputFieldCheckBox inp = (calsavikSCR_InputFieldCheckBox)chk.calsavikInputFld;
                    ((calsavikSCR_Input)inp).Value = chk.IsChecked.ToString();
                    ScreenStateChanged(inp);
                    ProcessFocusAction(inp, ((calsavikSCR_Input)inp).FocusAction);
                    RaiseValueChanged();
                    if (Globals.DevicePlatform == DevicePlatform.MacCatalyst | Globals.DevicePlatform == DevicePlatform.macOS)
                        ToggleImageContextButton(chk.Name, true);
                }
            }
            catch (Exception exc)
            {
				Globals.HandleException(exc, "Chk_Toggled");
            }
        }

        /// <summary>
        /// On losing focus, the entry is reset to the model's stored value. mFormatting stays set
        /// during the reset so Txt_TextChanged does not treat it as a new input.
        /// </summary>
        private void Txt_Unfocused(object sender, FocusEventArgs e)
        {
            calsavikEntry txt = (calsavikEntry)sender;
            ToggleImageContextButton(txt.Name, false);
            mFormatting = true;
            txt.Text = ((calsavikSCR_Input)txt.calsavikInputFld).Value;
            txt.TextColor = Colors.Black;
            mFormatting = false;
        }

        /// <summary>
        /// Hides the system keyboard and shows the app's numeric keyboard popup anchored to the
        /// control. The popup is told whether the field has zero decimal places, taken from the
        /// numeric box or combo definition.
        /// </summary>
        private async void ShowKeyboard(View theView)
        {
            int decPlaces = 0;
            if (theView is calsavikEntry)
            {
                calsavikEntry entry = (calsavikEntry)theView;
                await entry.HideSoftInputAsync(System.Threading.CancellationToken.None);
                await entry.HideKeyboardAsync(System.Threading.CancellationToken.None);
                decPlaces = ((calsavikSCR_InputFieldNumericTextBox)entry.calsavikInputFld).DecimalPlaces;
            }
            else if (theView is calsavikPicker)
            {
                decPlaces = ((calsavikSCR_InputFieldCombo)((calsavikPicker)theView).calsavikInputFld).DecimalPlaces;
            }

            var popup = new NumericKeyboardPopup(theView, decPlaces == 0);
            popup.Anchor = theView;
            await Application.Current.MainPage.ShowPopupAsync(popup);
        }

        /// <summary>
        /// While a picker is showing, focus changes are ignored. Otherwise the field's help action
        /// is raised, the menu is hidden, and tablets get the numeric keyboard.
        /// </summary>
        private void Txt_Focused(object sender, FocusEventArgs e)
        {
            if (this.mInpFldsCreated & !Globals.PICKER_IS_SHOWING)
            {
                calsavikEntry txt = (calsavikEntry)sender;
                this.ToggleImageContextButton(txt.Name, true);
                this.HideMenuStack();
                if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet)
                {
                    if (Globals.DeviceDisplayType == eDeviceType.Tablet)
                    {
                        this.ShowKeyboard(txt);
                    }
                }
            }
        }
        private void RadioButtonFocused(object sender, FocusEventArgs e)
        {
            if (this.mInpFldsCreated & !Globals.PICKER_IS_SHOWING)
            {
                calsavikRadioButton rad = (calsavikRadioButton)sender;
                rad.TextColor = Colors.Black;
                // The group is reached through two parent levels, which assumes each radio button
                // sits two levels inside its BindableRadioGroup.
                BindableRadioGroup groupX = (BindableRadioGroup)rad.Parent.Parent;
                this.ToggleImageContextButton(groupX.Name, true);
                this.HideMenuStack();
            }
        }
        /// <summary>
        /// A selected option's caption is looked up by the button's Id, so Id must equal the
        /// button's position among the captions. The option is applied to the model, the screen
        /// rules are rerun, and its help action is raised.
        /// </summary>
        private void Brg_CheckedChanged(object sender, int e)
        {
            if (this.mInpFldsCreated)
            {
                calsavikRadioButton rad = (calsavikRadioButton)sender;
                if (Globals.DevicePlatform == DevicePlatform.macOS || Globals.DevicePlatform == DevicePlatform.MacCatalyst)
                    rad.Focus();
                rad.TextColor = Colors.Black;
                BindableRadioGroup group = (BindableRadioGroup)rad.Parent.Parent;
                calsavikSCR_InputFieldRadioButton inp = (calsavikSCR_InputFieldRadioButton)group.calsavikInputFld;
                string[] captionItems = inp.GetSelectionCaptions();
                inp.OptionChanged(captionItems[rad.Id]);
                ScreenStateChanged(inp);
                ToggleImageContextButton(group.Name, true);
                HideMenuStack();
                RaiseValueChanged();
            }
        }
        
        private void Chk_Unfocused(object sender, FocusEventArgs e)
        {
            calsavikCheckBox chk = (calsavikCheckBox)sender;

            ToggleImageContextButton(chk.Name, false);
        }

        private void Chk_Focused(object sender, FocusEventArgs e)
        {
            calsavikCheckBox chk = (calsavikCheckBox)sender;

            ToggleImageContextButton(chk.Name, true);
            HideMenuStack();
        }

        /// <summary>
        /// Each keystroke is written to the model. The entry is then checked against its range, and
        /// the rules and the focus action are rerun. The checks on mFormatting and mInpFldsCreated
        /// skip text set by code.
        /// </summary>
        private void Txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!mFormatting && mInpFldsCreated)
                {
                    calsavikEntry txt = (calsavikEntry)sender;
                    calsavikSCR_InputFieldNumericTextBox inp = (calsavikSCR_InputFieldNumericTextBox)txt.calsavikInputFld;
                    ((calsavikSCR_Input)inp).Value = txt.Text;
                    txt.TextColor = Colors.Black;
                    ValidateTextEntry(txt.Name, inp);
                    ScreenStateChanged(inp);
                    ProcessFocusAction(inp, ((calsavikSCR_Input)inp).FocusAction);
                    RaiseValueChanged();
                }
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "Txt_TextChanged");
            }
        }

        /// <summary>
        /// A selected option is applied to the model and validated. A cleared selection (null)
        /// still reruns the screen rules without changing the option. ValueHasChanged is raised
        /// even before the form is created.
        /// </summary>
        private async void Pck_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                if (mInpFldsCreated)
                {
                    HideMenuStack();
                    var chhpcker = (calsavikPicker)sender;
                    calsavikSCR_InputFieldCombo inpCombo = (calsavikSCR_InputFieldCombo)chhpcker.calsavikInputFld;
                    if (chhpcker.SelectedItem != null)
                    {
                        ((calsavikSCR_InputFieldMultiOption)inpCombo).OptionChanged(chhpcker.SelectedItem.ToString());
                        ValidatePickerEntry(chhpcker.Name, inpCombo);
                        if (!mIgnoreScreenStateChanged)
                            ScreenStateChanged(inpCombo);
                    }
                    else
                    {
                        if (!mIgnoreScreenStateChanged)
                                ScreenStateChanged(inpCombo);
                         }
                }
                RaiseValueChanged();
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "Pckr_SelectedIndexChanged");
            }
        }

        private void Pckr_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                if (this.mInpFldsCreated)
                {
                    calsavikPicker pck = (calsavikPicker)sender;
                    this.ToggleImageContextButton(pck.Name, false);
                }
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "Pckr_Unfocused");
            }
        }

        private void Pckr_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                if (this.mInpFldsCreated)
                {
                    calsavikPicker pck = (calsavikPicker)sender;
                    calsavikSCR_InputFieldCombo inp = (calsavikSCR_InputFieldCombo)pck.calsavikInputFld;
                    this.ToggleImageContextButton(pck.Name, true);
                }
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "Pckr_Focused");
            }
        }

        /// <summary>
        /// Picking up the drop-down also gives the picker focus. The focus action is raised on
        /// every platform except WinUI.
        /// </summary>
        private void DropDownDisplayed(object sender, EventArgs eventArgs)
        {
            ((calsavikPicker)sender).Focus();
            if (Globals.DevicePlatform != DevicePlatform.WinUI && this.mInpFldsCreated)
            {
                calsavikPicker pck = (calsavikPicker)(sender);
                this.ToggleImageContextButton(pck.Name, true);
                calsavikSCR_InputFieldCombo inp = (calsavikSCR_InputFieldCombo)pck.calsavikInputFld;
            }
        }

        /// <summary>
        /// A list selection is applied to the model as an option change by its text form, and the
        /// screen rules are then rerun.
        /// </summary>
        private void Lv_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (this.mInpFldsCreated)
            {
                calsavikListView lv = (calsavikListView)sender;
                calsavikSCR_InputField inp = lv.calsavikInputFld;
                ((calsavikSCR_InputFieldMultiOption)inp).OptionChanged((lv.SelectedItem).ToString());
                ScreenStateChanged(inp);
            }
        }
        private void OnCalcClicked(object Sender, EventArgs args)
        {
            this.CalcIsClicked();
		}

        /// <summary>
        /// Chooses the calculation by screen type. Some screens compute here, some only raise an
        /// event for the host, and the bureau-beams screen returns the larger of its two results
        /// through GetReturnValue.
        /// </summary>
        private void CalcIsClicked()
        {
            try
            {
                switch (((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).ScreenID)
                {
                    case calsavikEnumScreenNames.JOIST_COMPLEX_MULTIPLE:
						PerformComplexCalculate();
                        break;
                    case calsavikEnumScreenNames.SIMPLE_HOLE_DIST_CALC:
                        PerformSimpleHoleCalculate();
                        break;
                    case calsavikEnumScreenNames.Floor_PLASTERBOARD_SIMPLE:
                        PerformFloorJoistCalculatorCalculate();
                        break;
                    case calsavikEnumScreenNames.Floor_PLASTERBOARD_CMB:
                        PerformBearerCalculatorCalculate();
                        break;
                    case calsavikEnumScreenNames.Floor_TIMBER:
                        PerformLintelLowerCalculatorCalculate();
                        break;
                    case calsavikEnumScreenNames.ConcreteBeamsBureau_BEAMS:
                        decimal result = SetDialogReturnValue();
                        this.GetReturnValue?.Invoke(this, result);
                        break;
                    case calsavikEnumScreenNames.JOIST_ULTIMATE_CONCENTRATED:
                        this.ConcentratedCalculateClicked?.Invoke(this, new EventArgs());

                        break;
                    default:
                        // The simple design runs only when a host listens to SimpleCalcClicked. A
                        // null result, such as when there are no engineering inputs, raises
                        // nothing.
                        if (this.SimpleCalcClicked != null)
                        {
                            calsavikCS_SimpleDesign simpleCalcResult = this.PerformSimpleCalculate();
                            if (simpleCalcResult != null)
                                this.SimpleCalcClicked.Invoke(this, new EventArgs<calsavikCS_SimpleDesign>(simpleCalcResult));
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "OnCalcClicked");
            }
        }

        /// <summary>
        /// Returns the larger of the RA_CALC_RESULTA and RA_CALC_RESULTB values, looking only at
        /// active fields. A value that is not a plain number but contains ':' is parsed from the
        /// text after its last ':' with "m²" removed. For example, "Area: 12.5m²" gives 12.5. A
        /// missing B field leaves its result at 0.
        /// </summary>
        private decimal SetDialogReturnValue()
        {
            decimal maxResult;
            maxResult = 0;
            if (((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).ScreenID == calsavikEnumScreenNames.ConcreteBeamsBureau_BEAMS)
            {
                InpFldXrefItem ItemA = FindInputFieldByInputFieldName("RA_CALC_RESULTA", true);
                InpFldXrefItem ItemB = FindInputFieldByInputFieldName("RA_CALC_RESULTB", true);
                decimal ResultA = 0;
                decimal ResultB = 0;
                if (!decimal.TryParse(((calsavikSCR_Input)ItemA.InpFld).Value, out ResultA) && ((calsavikSCR_Input)ItemA.InpFld).Value.Contains(":"))
                {
                    string[] tmpItems = ((calsavikSCR_Input)ItemA.InpFld).Value.Split(':');
                    decimal.TryParse(tmpItems[tmpItems.Length - 1].Replace("m²", ""), out ResultA);
                }
                if (ItemB != null && !decimal.TryParse(((calsavikSCR_Input)ItemB.InpFld).Value, out ResultB) && ((calsavikSCR_Input)ItemB.InpFld).Value.Contains(":"))
                {
                    string[] tmpItems = ((calsavikSCR_Input)ItemB.InpFld).Value.Split(':');
                    decimal.TryParse(tmpItems[tmpItems.Length - 1].Replace("m²", ""), out ResultB);
                }

                if (ResultA > ResultB)
                {
                    maxResult = ResultA;
                }
                else
                {
                    maxResult = ResultB;
                }
            }
            return maxResult;
        }
        private void OnLabelClicked(object sender, ImageClickedEventArgs e)
        {
            this.ImgBtnClicked?.Invoke(this, e);
        }

        /// <summary>
        /// Copies every field's ID and value, searched recursively, into the temporary settings
        /// page. Only the first value is kept for an ID that repeats.
        /// </summary>
        private async void OnSettingsClicked(object Sender, EventArgs args)
        {
            Dictionary<string, string> CalcValues = new Dictionary<string, string>();
            foreach (calsavikSCR_InputField inp in ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).InputFieldsRecursive)
            {
                if (!CalcValues.ContainsKey(((calsavikSCR_Input)inp).ID))
                    CalcValues.Add(((calsavikSCR_Input)inp).ID, ((calsavikSCR_Input)inp).Value);
            }
            ChangeTempSettingsPage ctpg = new ChangeTempSettingsPage(CalcValues);
            ctpg.TempSettingsPageClosed += TempSettingsClosed;
            await Application.Current.MainPage.Navigation.PushAsync(ctpg);
		}

		private void OnBackClicked(object Sender, EventArgs args)
        {
            this.GoBack?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Accepting passes the settings to the host. Cancelling discards the temporary phone job.
        /// </summary>
        private void TempSettingsClosed(object sender, TempSettingsEventArgs e)
        {
            if (e.AcceptClicked)
            {
                SettingsClicked?.Invoke(this, e);
            }
            else
            {
                Globals.CurrentJobElement.PhoneTempJob = null;
            }
        }

        /// <summary>
        /// Reruns the model's rules for every top-level field without post-processing each one. It
        /// then post-processes once and forces a layout, for example after values were changed from
        /// outside.
        /// </summary>
        public void CallScreenStateChanged()
        {
            try
            {
                foreach (calsavikSCR_InputField inp in ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).InputFields)
                {
                    ViewModel.ScreenObj.ScreenStateChanged(inp, false);
                }
                this.PostProcessScreenEvents();
                base.ForceLayout();
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "CallScreenStateChanged");
            }
        }

        /// <summary>
        /// Reruns the model's rules for one field and collects the inputs the screen now exposes.
        /// It shows any pending message on each input once, then reapplies the form state, raises
        /// ScreenChanged and forces a layout. Because the method is async void and waits for each
        /// message box, the steps after a message run only once that box is closed. The caller does
        /// not wait for them.
        /// </summary>
        private async void ScreenStateChanged(calsavikSCR_InputField inp, bool postprocess = true)
        {
             try
            {
				ViewModel.ScreenObj.ScreenStateChanged(inp, false);
                var RequestedInputFields = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).GetInputs();

                foreach (calsavikSCR_InputField thisinp in RequestedInputFields)
                {
                    if (!string.IsNullOrEmpty(thisinp.FieldMessage))
                    {
                        await Globals.MessageBox(thisinp.FieldMessage, "");
                        // Clearing the message after it is shown makes sure the same message is
                        // not shown again on the next state change.
                        thisinp.FieldMessage = "";
                    }
                }

                if (postprocess)
                    this.PostProcessScreenEvents();
                
                this.ClearCalcResults();

            this.ScreenDataChanged(inp);            
            base.ForceLayout();            
            }
            catch (calsavikSCR_Exception exc)
            {
                // Rule violations raised by the screen model are shown as a "Note" message rather
                // than being treated as errors.
                Globals.MessageBox(exc.Message, "Note");
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "ScreenStateChanged");
            }
        }

        /// <summary>
        /// Shows the entry's error label when the value is not numeric or lies outside the field's
        /// range, where both limits are allowed. Example: with MinValue 0 and MaxValue 100, "120"
        /// shows "Input must be &gt;= 0 and &lt;= 100". An empty value only hides the label, and a
        /// field without an error label is not checked.
        /// </summary>
        private void ValidateTextEntry(string FieldName, calsavikSCR_InputFieldNumericTextBox inp)
        {
            try
            {
                Label lbl = this.FindErrorLabel(FieldName);
                if (lbl != null)
                {
                    lbl.IsVisible = false;
                    if (!string.IsNullOrEmpty(((calsavikSCR_Input)inp).Value))
                    {
                        if (!this.IsNumeric(((calsavikSCR_Input)inp).Value))
                        {
                            lbl.Text = "Input must be numeric";
                            lbl.IsVisible = true;
                        }
                        else
                        {
                            double val;
                            double.TryParse(((calsavikSCR_Input)inp).Value, out val);
                            if (val < inp.MinValue | val > inp.MaxValue)
                            {
                                lbl.Text = "Input must be >= " + inp.MinValue.ToString() + " and <= " + inp.MaxValue.ToString();
                                lbl.IsVisible = true;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "ValidateEntry");
            }
        }

        /// <summary>
        /// Applies the same numeric and range check to a picker's value, using the combo's MinValue
        /// and MaxValue.
        /// </summary>
        private void ValidatePickerEntry(string FieldName, calsavikSCR_InputFieldCombo inp)
        {
            try
            {
                Label lbl = this.FindErrorLabel(FieldName);
                if (lbl != null)
                {
                    lbl.IsVisible = false;
                    if (!string.IsNullOrEmpty(((calsavikSCR_Input)inp).Value))
                    {
                        if (!this.IsNumeric(((calsavikSCR_Input)inp).Value))
                        {
                            lbl.Text = "Input must be numeric";
                            lbl.IsVisible = true;
                        }
                        else
                        {
                            double val;
                            double.TryParse(((calsavikSCR_Input)inp).Value, out val);
                            if (val < inp.MinValue | val > inp.MaxValue)
                            {
                                lbl.Text = "Input must be >= " + inp.MinValue.ToString() + " and <= " + inp.MaxValue.ToString();
                                lbl.IsVisible = true;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "ValidateEntry");
            }
        }

        /// <summary>
        /// Parsing follows double.TryParse with the current culture, so the decimal separator
        /// depends on the device settings.
        /// </summary>
        private bool IsNumeric(string val)
        {
            double res;
            return double.TryParse(val, out res);
        }

        private void ClearCalcResults()
        {
        }

        /// <summary>
        /// Applies the model state to every control and decides whether Calculate is enabled.
        /// Calculate stays enabled only if no required visible field is empty, no error label is
        /// visible and the ERRORLABEL field is hidden.
        /// </summary>
        private void PostProcessScreenEvents()
        {
            try
            {
                bool EnableCalculate = true;

                foreach (calsavikSCR_InputField inp in ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).InputFields)
                {
                    // Fields tied to a calculator are validated again here, so their error labels
                    // reflect values set by code as well as typed ones.
                    if (inp.ActionCalculator != null && inp.ObjectTag != null)
                    {
                        if (inp.ObjectTag is calsavikEntry)
                        {
                            this.ValidateTextEntry(((calsavikEntry)inp.ObjectTag).Name, (calsavikSCR_InputFieldNumericTextBox)inp);
                        }
                        else if (inp.ObjectTag is calsavikPicker)
                        {
                            this.ValidatePickerEntry(((calsavikPicker)inp.ObjectTag).Name, (calsavikSCR_InputFieldCombo)inp);
                        }
                    }
                    PostProcessScreenEventsRecursive(inp, ref EnableCalculate);
                }
                // Any error label still visible after validation disables Calculate.
                foreach (InpFldXrefItem itm in this.UIItems)
                {
                    if (itm.ErrorLabel != null)
                    {
                        if (itm.ErrorLabel.IsVisible)
                        {
                            EnableCalculate = false;
                            break;
                        }
                    }
                }

                calsavikSCR_InputField errLabel = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("ERRORLABEL");
            
                if (errLabel != null)
                {
                    if (errLabel.Visible)
                    {
                        EnableCalculate = false;
                    }
                }

            
                this.btnCalc.IsEnabled = EnableCalculate;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "PostProcessScreenEvents");
            }
        }

        /// <summary>
        /// Sets RefreshAllUIValues on every active field, searched recursively. The controls are
        /// updated on the next PostProcessScreenEvents, which is why callers run that right after.
        /// </summary>
        public void RefreshAllInputs()
        {
            foreach (calsavikSCR_InputField inp in ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).InputFieldsRecursive)
            {
                if (inp.Active)
                {
                    inp.RefreshAllUIValues = true;
                }
            }
        }

        /// <summary>
        /// Brings one field's row in line with the model, children first. It shows or hides the
        /// container, applies the enabled state, rewrites the control when RefreshUIValue is set,
        /// and clears EnableCalculate for a required field that is empty or shows an error.
        /// Children of an inactive group are skipped.
        /// </summary>
        private void PostProcessScreenEventsRecursive(calsavikSCR_InputField inp, ref bool EnableCalculate)
        {
            try
            {
				calsavikFieldLayout theview = null;
                if (inp.HasChildInputs & inp.Active)
                {
                    foreach (calsavikSCR_InputField inpc in inp.ChildInputFields)
                    {
                        PostProcessScreenEventsRecursive(inpc, ref EnableCalculate);
                    }
                }

                if (!(string.IsNullOrWhiteSpace(inp.ContainerResourceId)))
                {
                    theview = this.FindContainerView(inp.ContainerResourceId);
                }

                if (theview != null)
                {
                    bool NeedsForceLayout = false;
                    if (inp.Visible & !theview.IsVisible)
                        NeedsForceLayout = true;
                    // A visible row goes back to its natural height. A hidden row gets a height of
                    // 0 as well as being made invisible, so it takes no space.
                    if (inp.Visible)
                    {
                        theview.HeightRequest = -1;
                        theview.VerticalOptions = LayoutOptions.FillAndExpand;
                        theview.IsVisible = true;
                    }
                    else
                    {
                        theview.HeightRequest = 0;
                        theview.IsVisible = false;
                    }
                    if (theview is calsavikFieldLayoutItem)
                    {
                        this.SetEnabled((calsavikFieldLayoutItem)theview, inp);
                    }
                    else if (theview is calsavikFieldLayoutContainer)
                    {
                        ((calsavikFieldLayoutContainer)theview).ChildLayouts.IsEnabled = inp.Enabled;
                    }

                    // A layout is forced only when a hidden row becomes visible again.
                    if (NeedsForceLayout)
                        theview.ForceLayout();
                }

                if (inp.RefreshUIValue)
                {
					// The flag is cleared before the refresh, and mFormatting is held on during it
					// so change handlers such as Txt_TextChanged do not write the value back.
					inp.RefreshUIValue = false;
                    mFormatting = true;
                    if (inp is calsavikSCR_InputFieldCombo)
                        AddComboItems((calsavikSCR_InputFieldCombo)inp, ((calsavikSCR_Input)inp).Value);
                    else if (inp is calsavikSCR_InputFieldNumericTextBox)
                        this.RefreshNumericTextbox((calsavikSCR_InputFieldNumericTextBox)inp);
                    else if (inp is calsavikSCR_InputFieldCheckBox)
                        this.RefreshCheckBox((calsavikSCR_InputFieldCheckBox)inp);
                    else if (inp is calsavikSCR_InputFieldRadioButton)
                        this.RefreshRadioButton((calsavikSCR_InputFieldRadioButton)inp);
                    else if (inp is calsavikSCR_InputFieldLabelAndCommand)
                        this.RefreshCommandLabel((calsavikSCR_InputFieldLabelAndCommand)inp);
                    mFormatting = false;
                }

                if (inp != null)
                {
                    if (!inp.AllowNull)
                    {
                        // A required field counts as missing only while it is both enabled and
                        // visible. Hidden or disabled required fields never block Calculate.
                        if (inp.Enabled && inp.Visible && string.IsNullOrEmpty(((calsavikSCR_Input)inp).Value))
                        {
                            EnableCalculate = false;
                        }
                        InpFldXrefItem thisInpFld = this.FindInputFieldByInputFieldName(((calsavikSCR_Input)inp).ID);
                        if (thisInpFld != null)
                        {
							Label lbl = this.FindErrorLabel(thisInpFld.Name);
                            if (lbl != null && lbl.IsVisible)
                                EnableCalculate = false;
                        }
                    }
                }

                // Label fields are rewritten on every pass, whether or not RefreshUIValue is set.
                if (inp is calsavikSCR_InputFieldLabel)
                    this.RefreshLabel((calsavikSCR_InputFieldLabel)inp);
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "PostProcessScreenEventsRecursive");
            }
        }

        /// <summary>
        /// Shows the field's Caption in its label and its Value as the button text. This is how
        /// captions such as "Beam length: …" and the value "edit" reach the screen.
        /// </summary>
        private void RefreshCommandLabel(calsavikSCR_InputFieldLabelAndCommand inpcmd)
        {
            try
            {
                InpFldXrefItem LabelItem = this.FindInputFieldByInputFieldName(((calsavikSCR_Input)inpcmd).ID);
                if (LabelItem != null)
                {
                    if (LabelItem.FieldLabel != null)
                    {
                        LabelItem.FieldLabel.Text = ((calsavikSCR_Input)inpcmd).Caption;
                        LabelItem.FieldLabel.TextColor = Colors.Black;
                    }
                    if (LabelItem.ViewFld is calsavikLabelButton)
                    {
                        ((calsavikLabelButton)LabelItem.ViewFld).Text = ((calsavikSCR_Input)inpcmd).Value;
                    }

                }
                    
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "RefreshCommandLabel");
            }
        }

        /// <summary>
        /// Copies the label field's Value into its label, looking only at active fields, and keeps
        /// the red colour for ERRORLABEL.
        /// </summary>
        private void RefreshLabel(calsavikSCR_InputFieldLabel inpcmd)
        {
            try
            {
                InpFldXrefItem LabelItem = this.FindInputFieldByInputFieldName(((calsavikSCR_Input)inpcmd).ID, true);
                if (LabelItem != null && LabelItem.FieldLabel != null)
                {
                    LabelItem.FieldLabel.Text = ((calsavikSCR_Input)inpcmd).Value;
                    if (((calsavikSCR_Input)inpcmd).ID == "ERRORLABEL")
                        LabelItem.FieldLabel.TextColor = Colors.Red;
                    else
                        LabelItem.FieldLabel.TextColor = Colors.Black;
                }
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "RefreshLabel");
            }
        }

        private void RefreshNumericTextbox(calsavikSCR_InputFieldNumericTextBox inptxt)
        {
            try
            {
                ((calsavikEntry)inptxt.ObjectTag).Text = ((calsavikSCR_Input)inptxt).Value;
                ((calsavikEntry)inptxt.ObjectTag).TextColor = Colors.Black;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "RefreshNumericTextbox");
            }
        }
        /// <summary>
        /// Checks the radio button whose option matches the stored value by either key or value.
        /// The position in CaptionsAndValues is used as the index into the group's buttons. With no
        /// match, nothing changes.
        /// </summary>
        private void RefreshRadioButton(calsavikSCR_InputFieldRadioButton inpchk)
        {
            try
            {
                BindableRadioGroup grp = (BindableRadioGroup)inpchk.ObjectTag;
                int wasfound = 0;
                foreach (KeyValuePair<string, string> itm in inpchk.CaptionsAndValues)
                {
                    if (itm.Value == ((calsavikSCR_Input)inpchk).Value | itm.Key == ((calsavikSCR_Input)inpchk).Value)
                    {
                        grp.rads[wasfound].IsChecked = true;
                        grp.rads[wasfound].TextColor = Colors.Black;
                        break;
                    }
                    wasfound++;
                }
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "RefreshRadioButton");
            }
        }
        /// <summary>
        /// Treats the value "true" in any letter case as checked and anything else as unchecked,
        /// which matches what Chk_Toggled writes.
        /// </summary>
        private void RefreshCheckBox(calsavikSCR_InputFieldCheckBox inpchk)
        {
            try
            {
                calsavikCheckBox thischk = ((calsavikCheckBox)inpchk.ObjectTag);
                thischk.IsChecked = ((calsavikSCR_Input)inpchk).Value.ToLower() == "true";
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "RefreshCheckBox");
            }
        }

        /// <summary>
        /// Enables or disables the row's grid. For buttons, command labels, numeric boxes, radio
        /// groups and combos, each child control is also set directly.
        /// </summary>
        private void SetEnabled(calsavikFieldLayoutItem theview, calsavikSCR_InputField inp)
        {
            theview.LayoutGrid.IsEnabled = inp.Enabled;
            if (inp is calsavikSCR_InputFieldButton | inp is calsavikSCR_InputFieldLabelAndCommand | inp is calsavikSCR_InputFieldNumericTextBox | inp is calsavikSCR_InputFieldRadioButton | inp is calsavikSCR_InputFieldCombo)
            {
                foreach (Microsoft.Maui.Controls.View v in theview.LayoutGrid.Children)
                {
                    if (v is calsavikLabelButton)
                    {
                        ((calsavikLabelButton)v).IsEnabled = inp.Enabled;
                    }
                    else if (v is calsavikEntry)
                    {
                        ((calsavikEntry)v).IsEnabled = inp.Enabled;
                    }
                    else if (v is calsavikPicker)
                    {
                        ((calsavikPicker)v).IsEnabled = inp.Enabled;
                    }
                    else if (v is BindableRadioGroup)
                    {
                        ((BindableRadioGroup)v).IsEnabled = inp.Enabled;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the field's focus action and, for a field that is not a calculator input,
        /// records it as the last one focused.
        /// </summary>
        private void ProcessFocusAction(calsavikSCR_InputField inp, string FocusActionId)
        {
            try
            {
                ProcessAction(FocusActionId, false, inp.IsCalculatorInputField);
                if (!inp.IsCalculatorInputField)
                    mLastInputFieldFocused = inp;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "ProcessFocusAction");
            }
        }

        /// <summary>
        /// Records the action ID and returns the display action for a non-blank ID, or null for a
        /// blank one.
        /// </summary>
        private calsavikSCR_DisplayAction ProcessAction(string ActionId, bool KeepBackButton = false, bool CalledByCalcInput = false)
        {

            try
            {
                mLastActionId = ActionId;
                if (!string.IsNullOrWhiteSpace(ActionId))
                {
                    calsavikSCR_DisplayAction displayAction = Globals.AllHousesScreens.GetActionObject(ActionId);

                    int cntfiles = displayAction.FilePaths.Length;
                    return displayAction;
                }
                return null;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "ProcessAction");
                return null;
            }
        }

        private void ScreenDataChanged(calsavikSCR_InputField inp)
        {
            this.ScreenChanged?.Invoke(this, new ScreenChangedEventArgs(inp));
        }

        /// <summary>
        /// Searches UIItems for the first entry whose field ID matches. With OnlyIfActive, inactive
        /// matches are skipped and the search goes on, so a later active item with the same ID is
        /// returned instead. The result is null when nothing matches.
        /// </summary>
        private InpFldXrefItem FindInputFieldByInputFieldName(string InpName, bool OnlyIfActive = false)
        {
            foreach (InpFldXrefItem item in this.UIItems)
            {
                if (((calsavikSCR_Input)item.InpFld).ID == InpName)
                {
                    if (OnlyIfActive)
                    {
                        if (!item.InpFld.Active)
                            continue;
                        else
                            return item;
                    }
                    else
                        return item;
                }
            }
            return null;

        }

        /// <summary>
        /// Searches by container layout name, which is the name stored in a field's
        /// ContainerResourceId.
        /// </summary>
        private calsavikFieldLayout FindContainerView(string ViewName)
        {
            foreach (InpFldXrefItem item in this.UIItems)
            {
                if (item.Container.Name == ViewName)
                    return item.Container;
            }
            return null;
        }

        /// <summary>
        /// The three lookups below search by the control's name, not by the field ID.
        /// </summary>
        private calsavikFieldLayout FindContainerForControl(string ViewName)
        {
            foreach (InpFldXrefItem item in this.UIItems)
            {
                if (item.Name == ViewName)
                    return item.Container;
            }
            return null;
        }

        private InpFldXrefItem FindXrefByName(string nme)
        {
            foreach (InpFldXrefItem item in this.UIItems)
            {
                if (nme == item.Name)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Returns the error label for a control name, or null when the control is not registered
        /// or has no error label.
        /// </summary>
        private Label FindErrorLabel(string ViewName)
        {
            foreach (InpFldXrefItem item in this.UIItems)
            {
                if (item.Name == ViewName)
                    return item.ErrorLabel;
            }
            return null;
        }

        /// <summary>
        /// On tablets only, raises the focus help of a field: CalcImgBtnClicked for calculator
        /// inputs and ImgBtnClicked for the others. A false toggle does nothing. Any exception here
        /// is ignored.
        /// </summary>
        private void ToggleImageContextButton(string nme, bool toggle)
        {
            try
            {
                if (Globals.DeviceDisplayType == eDeviceType.Tablet)
                {
                    if (toggle)
                    {
                        InpFldXrefItem itm = this.FindXrefByName(nme);
                        if (itm != null)
                        {
                            calsavikSCR_InputField inp = itm.InpFld;
                            if (inp.FocusAction != null)
                            {
                                string cpt = ((calsavikSCR_Input)inp).Caption;
                                // For a radio group the current value is added to the caption key.
                                // For example, "Spacing" with value "450" becomes "Spacing450", so
                                // changing the option raises the help again, while refocusing the
                                // same field does not.
                                if (inp is calsavikSCR_InputFieldRadioButton)
                                    cpt += ((calsavikSCR_Input)inp).Value;
                                if (string.IsNullOrEmpty(this.mLastInpFocus) | this.mLastInpFocus != cpt)
                                {
                                    calsavikSCR_DisplayAction inf = Globals.AllHousesScreens.GetActionObject(inp.FocusAction);

                                    if (inp.IsCalculatorInputField)
                                        this.CalcImgBtnClicked.Invoke(this, new ImageClickedEventArgs(inp, inf, ((calsavikSCR_Input)inp).Caption));
                                    else
                                        this.ImgBtnClicked.Invoke(this, new ImageClickedEventArgs(inp, inf, ((calsavikSCR_Input)inp).Caption));
                                    this.mLastInpFocus = cpt;
                                }
                            }
                        }
                    }
                }
            }
            catch
            { 
            }
        }

        /// <summary>
        /// For callers that do not keep a cross-reference item, forwards to the ref overload with a
        /// null item.
        /// </summary>
        private calsavikLabel AddLabelToContainer(string Caption, double wid, calsavikFieldLayoutItem rl, calsavikSCR_InputField inp,
                                           int LabelLevel = 3, bool AddErrorLabel = true)
        {            
                InpFldXrefItem noxref = null;
                return AddLabelToContainer(Caption, wid, rl, inp, ref noxref, LabelLevel, true);            
        }

        /// <summary>
        /// Hides the error labels of numeric, combo, label and command fields, searched
        /// recursively, found through each field's control name.
        /// </summary>
        public void MakeErrorsInvisible()
        {
            foreach (calsavikSCR_InputField inp in ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).InputFieldsRecursive)
            {
                if (inp.ObjectTag != null)
                {
                    string nme = "";
                    if (inp is calsavikSCR_InputFieldNumericTextBox)
                        nme = ((calsavikEntry)inp.ObjectTag).Name;
                    else if (inp is calsavikSCR_InputFieldCombo)
                        nme = ((calsavikPicker)inp.ObjectTag).Name;
                    else if (inp is calsavikSCR_InputFieldLabel)
                        nme = ((calsavikLabel)inp.ObjectTag).Name;
                    else if (inp is calsavikSCR_InputFieldLabelAndCommand)
                        nme = ((calsavikLabelButton)inp.ObjectTag).Name;
                    if (!string.IsNullOrEmpty(nme))
                    {
                        Label lbl = this.FindErrorLabel(nme);
                        if (lbl != null)
                            lbl.IsVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Nests a new container for the field and appends its layout to the parent's children.
        /// </summary>
        private calsavikFieldLayoutContainer AddFieldContainerLayout(calsavikFieldLayoutContainer parentview, calsavikSCR_InputField inp)
        {
            try
            {
                calsavikFieldLayoutContainer NewLayouts = new calsavikFieldLayoutContainer(inp);
                parentview.ChildLayouts.Add(NewLayouts.ChildLayouts);
                return NewLayouts;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "AddFieldContainerLayout");
                return null;
            }
        }

        /// <summary>
        /// Creates a styled row for the field and appends its grid to the parent container. Rows
        /// appear in the order they are added.
        /// </summary>
        private calsavikFieldLayoutItem AddFieldLayoutItem(calsavikFieldLayoutContainer parentview, calsavikSCR_InputField inp)
        {
            try
            {
                calsavikFieldLayoutItem NewLayout = new calsavikFieldLayoutItem(inp);
                Globals.SetStyle(NewLayout.LayoutGrid);
                parentview.ChildLayouts.Children.Add(NewLayout.LayoutGrid);
                return NewLayout;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "AddFieldLayoutItem");
                return null;
            }
        }

        /// <summary>
        /// Checkboxes get a fixed width of 35. Other fields use 1.6 × their width, or 75 (1.5 × 50)
        /// when the width is -1. For example, a width of 40 gives 64.
        /// </summary>
        private double GetInputWidth(calsavikSCR_InputField inp)
        {
            if (inp is calsavikSCR_InputFieldCheckBox)
            {
                return 35;
            }
            else
            {
                double StndWid = 50;
                double thiswid;
                if (inp.width == -1)
                    thiswid = StndWid * 1.5;
                else thiswid = inp.width * 1.6;

                return thiswid;
            }
        }

        public calsavikCS_SimpleDesign PerformSimpleCalculate()
        {
            try
            {
                // The simple design is created from the current analysis with the job's wind and
                // snow classes. Messages from the analysis are shown to the user through
                // Simple_AnalysisMessageEvent.
                calsavikCS_SimpleDesign girder = Globals.CurrentJobElement.CurrentAnalysis.CreateSimpleDesign(Globals.CurrentJobElement.CurrentWindClass, Globals.CurrentJobElement.CurrentSnowClass);
                girder.AnalysisMessageEvent += Simple_AnalysisMessageEvent;
                calsavikColl_CalcResults_AllSimple AllResults = null;

				string designins = this.CreateEngineeringInterfaceInputs();
                // Blank engineering inputs mean there is nothing to analyse, so the method falls
                // through and returns null.
                if (!string.IsNullOrWhiteSpace(designins))
                {
                    girder.AnalyseMember(designins, out AllResults, false);
                    return girder;
                }

            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "Please check ...");
            }
            return null;
        }

        private async void Simple_AnalysisMessageEvent(object sender, solsaFen.Engineering_Simple.MesageEventArgs e)
        {
            await Globals.MessageBox(e.Message, "Please check ...");
        }

        /// <summary>
        /// Computes the allowed hole distance for the chosen hole type, span and section. The
        /// result is handed to the host through CheckHoleDistance. A value that fails to parse
        /// becomes 0, and a hole type other than CIRC, SQR or RECT computes nothing but still
        /// raises the event.
        /// </summary>
        private void PerformSimpleHoleCalculate()
        {
            try
            {
                calsavikCS_Settings Settings = new calsavikCS_Settings(Globals.CurrentJobElement.CurrentCountry, Globals.CurrentJobElement.CurrentRegion);
                Settings.K6HighTempFactor = 1.0;
                Settings.GLTAAMode = false;

                calsavikCS_hyJOISTHoles hole = Globals.CurrentJobElement.CurrentAnalysis.CreatehyJOISTHoleDesign();
                InpFldXrefItem xHoleTp = FindInputFieldByInputFieldName("HOLETYPE", false);
                InpFldXrefItem xSpan = FindInputFieldByInputFieldName("SPAN_M", false);
                InpFldXrefItem xSect = FindInputFieldByInputFieldName("SECTION_CMB", false);
                InpFldXrefItem xHoleHgt = FindInputFieldByInputFieldName("HOLE_HEIGHT", false);
                InpFldXrefItem xHoleWdth = FindInputFieldByInputFieldName("HOLE_WIDTH", false);
                double span = 0;
                double.TryParse(((calsavikSCR_Input)xSpan.InpFld).Value, out span);
                int holeHeight = 0;
                int.TryParse(((calsavikSCR_Input)xHoleHgt.InpFld).Value, out holeHeight);
                int holeWidth = 0;
                int.TryParse(((calsavikSCR_Input)xHoleWdth.InpFld).Value, out holeWidth);
                // The section combo stores "product|section". For example, "P|S" gives product "P"
                // and section "S". A value without '|' throws and is handled below.
                string sc = ((calsavikSCR_Input)xSect.InpFld).Value;
                string section = sc.Split('|')[1];
                string product = sc.Split('|')[0];
                calsavikCS_Product product1 = Globals.CurrentJobElement.CurrentAnalysis.ProductCollection.ItemByIDorDescription(section, true, false);
                switch (((calsavikSCR_Input)xHoleTp.InpFld).Value)
                {
                    case "CIRC":
                        hole.Distance_RoundHole(span, product1, product, calsavikCS_hyJOISTHoles.calsavikEnum_HoleShape.RoundHole, holeHeight);
                        break;
                    case "SQR":
                        hole.Distance_SquareHole(span, product1, product, calsavikCS_hyJOISTHoles.calsavikEnum_HoleShape.SquareHole, holeHeight);
                        break;
                    case "RECT":
                        hole.Distance_RectangularHole(span, product1, product, calsavikCS_hyJOISTHoles.calsavikEnum_HoleShape.RectangularHole, holeHeight, holeWidth);
                        break;
                }
                CheckHoleDistance?.Invoke(this, hole);
            }
            catch (calsavikCS_Exception exc)
            {
                Globals.MessageBox(exc.Message, "");
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "PerformSimpleHoleCalculate");
            }
        }

        /// <summary>
        /// Runs the matrix analysis for the multiple-span joist screen. It stops quietly when no
        /// member comes back, shows the bearing message when the bearing check fails, and otherwise
        /// opens the results page, passing on its MemberAdded event.
        /// </summary>
        public async void PerformComplexCalculate()
        {
            try
            {
                CalculatorModel calcmdl = new CalculatorModel(this.ViewModel, mSpanImg, null, null);
                calsavikCS_MemberCalculator member = await calcmdl.RunJoistMatrix();
                if (member == null)
                {
                    return;
                }
                string bearingMessage = "";
                if (!calcmdl.CheckBearing(member.ScenarioDesign, ref bearingMessage))
                {
                    await Globals.MessageBox(bearingMessage, "");
                    return;
                }
                CalcResultsPage resultsPage = new CalcResultsPage(this.ViewModel, member, mSpanImg);
                resultsPage.MemberAdded += OnMemberAdded;
                await Application.Current.MainPage.Navigation.PushAsync(resultsPage);
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "PerformComplexCalculate");
            }
        }

        private void PerformFloorJoistCalculatorCalculate()
        {
            this.PerformFloorJoistCalculate?.Invoke(this, new EventArgs());
        }

        private void PerformBearerCalculatorCalculate()
        {
            this.PerformBearerCalculate?.Invoke(this, new EventArgs());
        }

        private void PerformLintelLowerCalculatorCalculate()
        {
            this.PerformLintelLowerCalculate?.Invoke(this, new EventArgs());
        }

        private void OnMemberAdded(object sender, EventArgs e)
        {
            this.MemberAdded.Invoke(this, new EventArgs());
        }

        private void HideMenuStack()
        {
            this.HideMenu?.Invoke(this, new EventArgs());
        }

        private void PopulateOutput(calsavikColl_CalcResults_AllSimple Allresults)
        {
        }

        /// <summary>
        /// Returns an empty string when there is no screen object, which PerformSimpleCalculate
        /// treats as having no inputs.
        /// </summary>
        private string CreateEngineeringInterfaceInputs()
        {
            if (ViewModel.ScreenObj != null)
            {
                List<string> Errors = new List<string>();
                return ViewModel.ScreenObj.CreateEngineeringInputs(null);
            }
            return "";
        }

        private void RaiseValueChanged()
        {
            this.ValueHasChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Turns each saved design input into a "FieldName|FieldValue" string, for example
        /// "SPAN_M|4.2", and loads them.
        /// </summary>
        public void LoadScreenFields(calsavikCS_MemberBase member)
        {
            List<string> fields = new List<string>();
            foreach (calsavikCS_DesignInput itm in member.DesignInputs)
            {
                fields.Add(itm.FieldName + "|" + itm.FieldValue);
            }
            this.LoadScreenFields(fields, member);
        }

        /// <summary>
        /// Loads saved inputs into the screen model. A validation exception is shown and loading
        /// goes on, while any other exception stops it. The PRODUCT combo is set to the caption
        /// that equals the member's product description. The controls are then refreshed, and the
        /// calculation runs at once if Calculate ended up enabled.
        /// </summary>
        public async void LoadScreenFields(List<string> Fields, calsavikCS_MemberBase member)
        {
            try
            {
                ViewModel.ScreenObj.LoadSavedDesignInputs(Fields);
            }
            catch(calsavikSCR_Exception exc)
            {
            await Globals.MessageBox(exc.Message, "Validation");
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "LoadScreenFields");
                return;
            }
            calsavikSCR_InputField product = ViewModel.ScreenObj.FindInputFieldByToken("PRODUCT");
            if (product != null & member != null)
            {
                foreach (KeyValuePair<string, string> itm in ((calsavikSCR_InputFieldCombo)product).CaptionsAndValues)
                {
                    if (itm.Key == member.ProductAndSection().Product.ProductDescription)
                    {
                        ((calsavikSCR_Input)product).Value = itm.Key;
                        break;
                    }
                }
            }
            RefreshAllInputs();
            this.PostProcessScreenEvents();
            if (this.btnCalc.IsEnabled)
                CalcIsClicked();
        }
        /// <summary>
        /// Copies the member's spacing, ceiling flag, product, section count and section into the
        /// matching fields that exist. Outrigger fields are filled only when the design has an
        /// outrigger and the screen has INCLUDE_OUTRIGGER. Unlike LoadScreenFields, it does not
        /// start a calculation.
        /// </summary>
        public void LoadCalculatorScreenFields(calsavikCS_MemberCalculator member, CalculatorViewModel viewmodel)
        {
            
            calsavikSCR_InputField inp = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("JOIST_SPACING");
            if (inp != null)
                ((calsavikSCR_Input)inp).Value = member.ScenarioDesign.Spacing.ToString();
            inp = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("CEILING_ATTACHED_CHK");
            if (inp != null)
                ((calsavikSCR_Input)inp).Value = member.ScenarioDesign.CeilingAttached.ToString();
			inp = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("PRODUCT_CMB");
			if (inp != null)
					  ((calsavikSCR_Input)inp).Value = member.ProductAndSection().Product.ProductDescription;
			inp = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("NUM_SECTIONS");
			if (inp != null)
				((calsavikSCR_Input)inp).Value = member.ProductAndSection().NumSections.ToString();
			inp = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("SECTION_CMB");
			if (inp != null)
				((calsavikSCR_Input)inp).Value = member.ProductAndSection().Section.DisplayName;

			if (((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList.HasAnOutrigger)
            {
                inp = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("INCLUDE_OUTRIGGER");
                if (inp != null)
                {
                    ((calsavikSCR_Input)inp).Value = "True";
                    inp = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("OUTRIGGER_TYPE");
                    if (inp != null)
                        ((calsavikSCR_Input)inp).Value = ((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList.OutriggerType;
                    inp = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("OUTRIGGER_PRODUCT_CMB");
                    if (inp != null)
                        ((calsavikSCR_Input)inp).Value = ((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList.OutriggerProduct;
                    inp = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("OUTRIGGER_SECTION_CMB");
                    if (inp != null)
                        ((calsavikSCR_Input)inp).Value = ((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList.OutriggerSection;
                    inp = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("OUTRIGGER_NUM_SECTIONS");
                    if (inp != null)
                        ((calsavikSCR_Input)inp).Value = ((calsavikCS_MatrixDesign)member.ScenarioDesign).SpanSupportList.OutriggerNumSections;
                }
            }
            RefreshAllInputs();
            this.PostProcessScreenEvents();
        }

            private async void lblLink_Tapped(object sender, TappedEventArgs e)
        {
            if (this.LinkClicked != null)
            {
                calsavikLabel lnk = (calsavikLabel)sender;
                // The link inputs are collected before the page is popped. They are then sent with
                // the tag stored by the constructor.
                List<string> Fields = this.ViewModel.ScreenObj.GetLinkDesignInputs();
                await Application.Current.MainPage.Navigation.PopAsync();
                this.LinkClicked.Invoke(this, new LinkEventArgs(lnk.Tag, Fields));
            }
        }
	}
}
