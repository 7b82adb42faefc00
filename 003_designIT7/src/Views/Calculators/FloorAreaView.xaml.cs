/*
 * Collects concentrated floor loads for a beam: a position measured from the left or right end, a
 * floor area and a floor mass, which the view model keeps as point loads in FloorAreaItems. Every
 * input change runs Validate. Validate converts the position to a from-left value, checks each
 * value against fixed ranges and against existing loads, and shows the add button only when all
 * three values are present and valid. Adding, deleting or re-editing a load goes through the view
 * model and then raises UpdateMainPage so the host can redraw. RedrawPointLoads,
 * DisplayContextImage and ExpandContract pass position previews, help images and expand toggles to
 * the host.
 */
using CommunityToolkit.Maui.Extensions;
using System;
using System.Linq;
using System.Threading;
using Microsoft.Maui.Platform;
using designIT7.Helpers;
using designIT7.ViewModels;
using designIT7.CustomControls;
using galriTia;
using solsaFen;
using solsaFen.calsavikLoads;
using System.Xml.Serialization;
using solsaFen.calsavikPanels.calsavikBeams;
using solsaFen.calsavikEnums;
using solsaFen.calsavikResults;

namespace designIT7.Views.Calculators;

public partial class FloorAreaView : ContentView
{
    /// <summary>
    /// Tracks whether the host has been asked to expand the panel; only the expand/contract icon
    /// depends on it, and it flips on every tap.
    /// </summary>
    bool Expanded = false;
    public EventHandler ExpandContract;
    public EventHandler UpdateMainPage;
    public EventHandler<ContextImageEventArgs> DisplayContextImage;
    public EventHandler<PerpWallEventArgs> RedrawPointLoads;
    public FloorAreaViewModel ViewModel;
    ListViewAlternatingRowProcessor listviewprocessor = new ListViewAlternatingRowProcessor();

    /// <summary>
    /// IsCommercial and defaultLL go straight to the view model, which becomes the binding context;
    /// the expand icon is shown only on Windows.
    /// </summary>
    public FloorAreaView(bool IsCommercial, string defaultLL = "")
    {
        InitializeComponent();

        if (Globals.DeviceDisplayType == eDeviceType.Windows)
        {
            imgExpand.IsVisible = true;
        }

        ViewModel = new FloorAreaViewModel(IsCommercial, defaultLL);
        BindingContext = ViewModel;

        //Units
        lblFloorMass.Text = string.Format("({0})", "kg/m²");
        lblFloorArea.TextType = TextType.Html;
        lblFloorArea.Text = string.Format("({0})", "m²");
        // The floor mass combo is bound to the shared input field definition keyed "FLOORDL" from
        // the global screen data; the direct cast throws if that field is of another type.
        calsavikSCR_InputFieldCombo inputField = (galriTia.calsavikSCR_InputFieldCombo)Globals.AllHousesScreens.ScreenData.FindInputField("FLOORDL");
        cmbFloorMass.calsavikInputFld = inputField;
    }

    /// <summary>
    /// Returns true when either the position or floor area box has text, so a partly entered load
    /// can be detected; floor mass is not considered.
    /// </summary>
    public bool EntryStarted()
    {
        if (!string.IsNullOrEmpty(txtPosition.Text) | !string.IsNullOrEmpty(txtFloorArea.Text)) return true;
        return false;
    }

    #region Events

    /// <summary>
    /// Switching between measuring from left and right changes the converted position, so the
    /// inputs are revalidated.
    /// </summary>
    private void CmbPosFrom_SelectedIndexChanged(object sender, EventArgs e)
    {
        Validate();
    }

    private void BtnDeleteRow_Clicked(object sender, EventArgs e)
    {
        // Each row's button carries its load as binding context; after removal, revalidation
        // clears an overlap error tied to that load, and UpdateMainPage lets the host redraw.
        var load = (sender as Button).BindingContext as calsavikPointLoad_FloorConcentrated;

        ViewModel.RemovePointLoadCommand.Execute(load);
        Validate();

        //redraw loads
        PerpWallEventArgs e1 = new PerpWallEventArgs(-1);
        UpdateMainPage?.Invoke(this, new EventArgs());
    }

    private void BtnAdd_Clicked(object sender, EventArgs e)
    {
        //update to override in floor roof calculate()
        if (Globals.CurrentJobElement.CurrentSystem == calsavikEnumSystem.Commercial) ViewModel.SelectedLiveLoad = btnCommLL.Text;

        ViewModel.AddConcentratedFloorArea();
        UpdateMainPage?.Invoke(this, new EventArgs());
    }

    private void LV_ItemAppearing(object sender, EventArgs e)
    {
    }

    private void txt_TextChanged(object sender, TextChangedEventArgs e)
    {
        Validate();
    }
    /// <summary>
    /// Starts with the add button hidden and the error label visible; each failed check sets a
    /// message and returns early, leaving the button hidden. Checks run in order: position,
    /// overlap, area, mass, then completeness.
    /// </summary>
    private void Validate()
    {
        try
        {
            btnAdd.IsVisible = false;
            lblError.IsVisible = true;

            // -1 stands for no position entered; it stays -1 when the position box is empty, so
            // the overlap check then compares existing loads against -1.
            int position = -1;
            float pu = -1;
            lblError.Text = "";

            //validate position
            if (!string.IsNullOrWhiteSpace(txtPosition.Text))
            {
                if (!int.TryParse(txtPosition.Text, out position))
                {
                    lblError.Text = "Invalid position";
                    return;
                }


                // Positions entered from the right become a from-left distance: with BeamLength
                // 6000 and 1000 entered, position becomes 5000. BeamLength is truncated to an int
                // first.
                if (ViewModel.LocateFrom.ToLower().Contains("right"))
                {
                    position = (int)ViewModel.BeamLength - position;
                }

                // Accepts 0 through the beam length inclusive; a from-right entry larger than the
                // beam gives a negative value and fails here.
                if (position < 0 | position > ViewModel.BeamLength)
                {
                    lblError.Text = "Invalid position";
                    return;
                }

                // A position that passes is sent to the host so it can preview where the new load
                // would land before it is added.
                PerpWallEventArgs e1 = new PerpWallEventArgs(position);
                RedrawPointLoads?.Invoke(this, e1);
            }

            //check there are no loads already at the same point                
            foreach (calsavikPointLoad_FloorConcentrated load in ViewModel.FloorAreaItems)
            {
                // Loads are compared by their from-left position, so the same point entered from
                // either end counts as an overlap.
                if (load.PositionFromLeft == position)
                {
                    lblError.Text = "Concentrated loads cannot overlap";
                    return;
                }
            }

            if (!string.IsNullOrWhiteSpace(txtFloorArea.Text))
            {
                if (!float.TryParse(txtFloorArea.Text, out pu))
                {
                    lblError.Text = "Invalid floor area";
                    return;
                }

                // Areas from 0.1 to 100 inclusive pass.
                if (pu < 0.1 | pu > 100)
                {
                    lblError.Text = "Invalid floor area (>0.1, <=100)";
                    return;
                }
            }

            // SelectedItem may be null before a mass is picked. Any exception is caught below and
            // passed to the global handler.
            if (!string.IsNullOrEmpty(cmbFloorMass.SelectedItem?.ToString()))
            {
                int fdl;
                // The parse result is ignored; text that is not an integer leaves fdl at 0, which
                // then fails the 40-200 range check.
                int.TryParse(cmbFloorMass.SelectedItem.ToString(), out fdl);

                if (fdl < 40 | fdl > 200)
                {
                    lblError.Text = "Invalid floor area: 40-200";
                    return;
                }
            }

            //enable button
            if (string.IsNullOrWhiteSpace(txtPosition.Text) | string.IsNullOrWhiteSpace(txtFloorArea.Text) | string.IsNullOrWhiteSpace(cmbFloorMass.SelectedItem?.ToString()))
            {
                // A blank value keeps the button hidden with a prompt, even when every value that
                // was entered passed its check.
                btnAdd.IsVisible = false;
                lblError.Text = "Please enter all values to add a load";
            }
            else if (string.IsNullOrWhiteSpace(lblError.Text))
            {
                btnAdd.IsVisible = true;
            }
            else
            {
                btnAdd.IsVisible = false;
                lblError.Text = "Please enter all values to add a load";
            }
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "Error");
        }
    }

    private async void Control_Focused(object sender, FocusEventArgs e)
    {
        ContextImageEventArgs contextEvent = null;

        // Each focused input maps to a help image key shown by the host; any other sender shows
        // none.
        if (sender == cmbFloorMass)
        {
            contextEvent = new ContextImageEventArgs("FLOORDEADLOAD");
        }
        else if (sender == cmbLiveLoad)
        {
            contextEvent = new ContextImageEventArgs("FLOORLIVELOAD");
        }
        else if (sender == cmbPosFrom)
        {
            contextEvent = new ContextImageEventArgs("ROOF_LOAD_OFFSET");
        }
        else if (sender == txtPosition)
        {
            contextEvent = new ContextImageEventArgs("LOAD_LOCATE_AT");
        }
        else if (sender == txtFloorArea)
        {
            contextEvent = new ContextImageEventArgs("FLOOR_AREA_EXAMPLE");
        }

        if (contextEvent != null) DisplayContextImage.Invoke(this, contextEvent);

        //Display a numeric keyboard
        if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet & Globals.DeviceDisplayType == eDeviceType.Windows)
        {
            // On Windows tablets the soft keyboard is hidden and a numeric keypad popup anchored
            // to the entry is shown instead; only the position and floor area entries, matched by
            // StyleId, get one.
            try
            {
                int keyType = 0;
                bool setKeyboard = false;

                if (sender is calsavikEntry)
                {
                    var ctrl = (calsavikEntry)sender;
                    ctrl.HideSoftInputAsync(new CancellationToken());

                    switch (ctrl.StyleId)
                    {
                        case "txtPosition":
                            setKeyboard = true;
                            keyType = 0;
                            break;
                        case "txtFloorArea":
                            setKeyboard = true;
                            keyType = 1;
                            break;
                        default:
                            break;
                    }
                }

                if (setKeyboard)
                {
                    // The position entry (keyType 0) passes true to the keypad and the floor area
                    // entry passes false.
                    NumericKeyboardPopup keyboard = new NumericKeyboardPopup((View)sender, keyType == 0);
                    keyboard.Anchor = (View)sender;
                    await Application.Current.MainPage.ShowPopupAsync(keyboard);
                }
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "Error");
            }

        }
    }

    private async void cmbFloorMass_PickerEntryTapped(object sender, EventArgs e)
    {
        //Display a numeric keyboard
        if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet & Globals.DeviceDisplayType == eDeviceType.Windows)
        {
            // The floor mass combo gets the same keypad on Windows tablets, with true passed as
            // for the position entry.
            NumericKeyboardPopup keyboard = new NumericKeyboardPopup((View)sender, true);
            keyboard.Anchor = (View)sender;
            await Application.Current.MainPage.ShowPopupAsync(keyboard);
        }
    }


    private async void CmbFloorMass_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Only a real selection triggers validation; a cleared selection leaves the previous
            // error state in place.
            if (cmbFloorMass.SelectedItem != null) Validate();

        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "Error");
        }
    }
    #endregion

    /// <summary>
    /// Loads a saved row back into the inputs for editing, then removes it so the edited values can
    /// be added again as a new load.
    /// </summary>
    private void BtnRedesign_Clicked(object sender, EventArgs e)
    {
        //read load
        var load = (sender as Button).BindingContext as calsavikPointLoad_FloorConcentrated;

        //update floor load
        cmbPosFrom.SelectedItem = load.LocateFrom;
        // From-right loads show the distance back from the right end: BeamLength 6000 and midpoint
        // 4500 show 1500.
        if (load.LocateFrom == "From right")
        {
            txtPosition.Text = (ViewModel.BeamLength - load.Position.MidPoint).ToString();
        }
        else
        {
            txtPosition.Text = load.Position.MidPoint.ToString();
        }
        cmbFloorMass.SelectedItem = load.FloorMass.ToString();
        txtFloorArea.Text = load.Area.ToString();

        //remove input load        
        ViewModel.RemovePointLoadCommand.Execute(load);
        // Runs after removal so the overlap check no longer finds the load being edited at its own
        // position.
        Validate();

        //redraw loads
        UpdateMainPage?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// Raises the toggle to the host first, then flips Expanded and swaps the icon to match.
    /// </summary>
    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        ExpandContract?.Invoke(this, new EventArgs());

        Expanded = !Expanded;
        if (Expanded) imgExpand.Source = "contract.png";
        else imgExpand.Source = "expand.png";
    }

    private async void btnCommLL_Clicked(object sender, EventArgs e)
    {
        // Opens the live load picker seeded with the current button text, 800 wide and as tall as
        // the main page.
        Popups.FLLpopup popup = new Popups.FLLpopup(btnCommLL.Text, 800, Application.Current.MainPage.Height);
        var result = await Application.Current.MainPage.ShowPopupAsync(popup);

        if (!string.IsNullOrEmpty((string)result))
        { btnCommLL.Text = (string)result; }
        // Only a non-empty result replaces the button text, but SelectedLiveLoad takes the result
        // as returned, including null or empty, until BtnAdd copies the button text back on
        // commercial jobs.
        ViewModel.SelectedLiveLoad = (string)result;
    }

}
