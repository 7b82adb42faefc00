/*
 * Collects one roof concentrated load (position, roof mass and roof area) for a beam, checks it,
 * and passes it to RoofLoadConcentratedViewModel, which holds the list of loads and the beam
 * length. Text and selection change handlers call Validate. Validate writes errors to lblError,
 * raises RedrawPointLoads with the position measured from the left, and shows the Add button only
 * when both entries are filled and no error is set. Adding, deleting or re-editing a row goes
 * through the view model and then raises UpdateMainPage so the host can refresh. On tablets
 * flagged as monitor displays, entries open a numeric keyboard popup.
 */
using solsaFen.calsavikLoads;
using designIT7.CustomControls;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;
using designIT7.ViewModels;

namespace designIT7.Views;

public partial class RoofLoadConcentratedView : ContentView
{
    public event EventHandler UpdateMainPage;
    public event EventHandler ExpandContract;
    public event EventHandler<ContextImageEventArgs> DisplayContextImage;
    public event EventHandler<PerpWallEventArgs> RedrawPointLoads;
    public RoofLoadConcentratedViewModel ViewModel;
    public event EventHandler ShowRoofDialog;
    /// <summary>
    /// Tracks which icon imgExpand shows. It starts false, so the first toggle switches to the
    /// contract icon.
    /// </summary>
    private bool Expanded = false;
    private ListViewAlternatingRowProcessor listviewprocessor = new ListViewAlternatingRowProcessor();
    public RoofLoadConcentratedView(int NumFloorConcentratedLoads)
    {
        InitializeComponent();
        // The expand icon is shown only on monitor-type displays. Elsewhere it keeps the
        // visibility set in markup.
        if (Globals.DeviceDisplayType == DeviceDisplayTypes.Monitor)
        {
            imgExpand.IsVisible = true;
        }
        ViewModel = new RoofLoadConcentratedViewModel(NumFloorConcentratedLoads);

        BindingContext = ViewModel;
        lblRoofAreaUOM.Text = string.Format("({0})", "m²");
        lblRoofMassUOM.Text = string.Format("({0})", "kg/m²");
    }

    /// <summary>
    /// Returns true when either the position or the roof area text is non-empty. The roof mass
    /// picker is not checked.
    /// </summary>
    public bool EntryStarted()
    {
        if (!string.IsNullOrEmpty(txtPosition.Text) | !string.IsNullOrEmpty(txtRoofArea.Text))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private void LV_ItemAppearing(object sender, EventArgs e)
    {
        listviewprocessor.SetBackColor(sender);
    }

    private void btnAdd_Clicked(object sender, EventArgs e)
    {
        ViewModel.AddRoofConcetratedLoad();
        UpdateMainPage?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// Focusing the roof area entry raises DisplayContextImage with an example image key. On a
    /// tablet with a monitor display, the soft keyboard is hidden and a NumericKeyboardPopup
    /// anchored to the entry is shown. Its second argument is true only for the position entry.
    /// </summary>
    private async void Control_Focused(object? sender, FocusEventArgs e)
    {
        ContextImageEventArgs args = null;

        if (sender == txtRoofArea)
        {
            args = new ContextImageEventArgs("ROOF_AREA_EXAMPLE");
        }

        if (args != null)
        {
            DisplayContextImage.Invoke(this, args);
        }
        if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet && Globals.DeviceDisplayType == DeviceDisplayTypes.Monitor)
        {
            try
            {
                var ctlType = -1;
                var IsTablet = false;

                if (sender is calsavikEntry)
                {
                    calsavikEntry ctl = (calsavikEntry)sender;
                    ctl.HideSoftInputAsync(CancellationToken.None);
                    // StyleId selects the field. An entry with any other StyleId leaves IsTablet
                    // false, so no popup opens.
                    switch (ctl.StyleId)
                    {
                        case "txtPosition":
                            IsTablet = true;
                            ctlType = 0;
                            break;
                        case "txtRoofArea":
                            IsTablet = true;
                            ctlType = 1;
                            break;
                    }
                }

                if (IsTablet)
                {
                    NumericKeyboardPopup popup = new NumericKeyboardPopup((View)sender, ctlType == 0);
                    popup.Anchor = (View)sender;
                    var result = await Application.Current.MainPage.ShowPopupAsync(popup);
                }
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "Error");
            }
        }
    }

    /// <summary>
    /// Opens the same numeric popup when the roof area entry is tapped, using the same device check
    /// as the focus handler.
    /// </summary>
    private async void txtRoofArea_EntryTapped(object sender, EventArgs e)
    {
        if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet && Globals.DeviceDisplayType == DeviceDisplayTypes.Monitor)
        {
            NumericKeyboardPopup popup = new NumericKeyboardPopup((View)sender, false);
            popup.Anchor = (View)sender;
            var result = await Application.Current.MainPage.ShowPopupAsync(popup);
        }
    }

    /// <summary>
    /// Copies a listed load back into the inputs, then removes it from the view model so it can be
    /// edited and added again.
    /// </summary>
    private void btnRedesign_Clicked(object sender, EventArgs e)
    {
        if ((sender as Button).BindingContext is calsavikPointLoad_RoofConcentrated item)
        {
            cmbPosFrom.SelectedItem = item.LocateFrom;
            // Stored midpoints are measured from the left, so right-based loads are converted
            // back. For example, with a beam length of 4000 and a midpoint of 3000, the entry
            // shows 1000.
            if (item.LocateFrom == "From right")
            {
                txtPosition.Text = (ViewModel.BeamLength - item.Position.MidPoint).ToString();
            }
            else
            {
                txtPosition.Text = item.Position.MidPoint.ToString();
            }
            cmbRoofMass.SelectedItem = item.RoofMass.ToString();
            txtRoofArea.Text = item.Area.ToString();

            ViewModel.RemovePointLoadCommand.Execute(item);
            // Validate runs after the removal, so the overlap check no longer matches the load
            // being edited.
            Validate();
            UpdateMainPage?.Invoke(this, new EventArgs());
        }
    }

    private void txt_TextChanged(object sender, TextChangedEventArgs e)
    {
        Validate();
    }

    /// <summary>
    /// Hides Add first and returns at the first failure, so any early return leaves the button
    /// hidden. The position must be an integer. When LocateFrom contains "right", it is converted
    /// to a left-based value: with a beam of 4000, an entry of 1000 becomes 3000. The result must
    /// lie between 0 and BeamLength inclusive.
    /// </summary>
    private void Validate()
    {
        int position = -1;
        float area = -1;

        try
        {
            btnAdd.IsVisible = false;
            lblError.IsVisible = true;

            position = -1;
            area = -1;
            lblError.Text = "";
            if (!string.IsNullOrWhiteSpace(txtPosition.Text))
            {
                if (!int.TryParse(txtPosition.Text, out position))
                {
                    lblError.Text = "Invalid position";
                    return;
                }
                else
                {
                    if (ViewModel.LocateFrom.ToLower().Contains("right"))
                    {
                        position = (int)ViewModel.BeamLength - position;
                    }
                    if (position < 0 | position > ViewModel.BeamLength)
                    {
                        lblError.Text = "Invalid position";
                        return;
                    }
                }

                // The preview is redrawn as soon as a valid position is parsed, before the overlap
                // and area checks run.
                PerpWallEventArgs wargs = new PerpWallEventArgs(position);
                RedrawPointLoads?.Invoke(this, wargs);
            }

            // A load is rejected when its left-based position equals that of an existing item.
            // With an empty position entry, -1 is compared instead.
            foreach (var item in ViewModel.RoofConcentratedItems)
            {
                if (item.PositionFromLeft == position)
                {
                    lblError.Text = "Concntrated loads cannot overlap";
                    return;
                }
            }

            if (!string.IsNullOrWhiteSpace(txtRoofArea.Text))
            {
                if (!float.TryParse(txtRoofArea.Text, out area))
                {
                    lblError.Text = "Invalid position";
                }
                else
                {
                    // The area must lie between 0.1 and 100, both ends inclusive.
                    if (area < 0.1 | area > 100)
                    {
                        lblError.Text = "Invalid roof area (>0.1, <=100)";
                        return;
                    }
                }
            }


            // Add appears only when both entries are non-blank and lblError is still empty.
            if (string.IsNullOrWhiteSpace(txtPosition.Text) | string.IsNullOrWhiteSpace(txtRoofArea.Text) | !string.IsNullOrWhiteSpace(lblError.Text))
            {
                lblError.Text = "Please enter all values to add a roof concentrated load";
                btnAdd.IsVisible = false;
            }
            else
            {
                btnAdd.IsVisible = true;
            }
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "Error");
        }
    }

    /// <summary>
    /// Removes the row's load, then re-runs Validate, because the overlap result can change once
    /// the load is gone.
    /// </summary>
    private void btnDeleteRow_Clicked(object sender, EventArgs e)
    {
        if ((sender as Button).BindingContext is calsavikPointLoad_RoofConcentrated item)
        {
            ViewModel.RemovePointLoadCommand.Execute(item);
            Validate();
            UpdateMainPage?.Invoke(this, new EventArgs());
        }
    }

    /// <summary>
    /// Raises ShowRoofDialog and flips Expanded, which swaps imgExpand between the contract and
    /// expand icons.
    /// </summary>
    private void txtRoofArea_Clicked(object sender, EventArgs e)
    {
        ShowRoofDialog?.Invoke(this, new EventArgs());

        Expanded = !Expanded;
        if (Expanded)
        {
            imgExpand.Source = "contract.png";
        }
        else
        {
            imgExpand.Source = "expand.png";
        }
    }

    /// <summary>
    /// Only raises ExpandContract. The host handles the resize itself.
    /// </summary>
    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        ExpandContract?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// Changing the side the position is measured from changes how it is converted, so validation
    /// runs again.
    /// </summary>
    private void cmbPosFrom_SelectionChanged(object sender, EventArgs e)
    {
        Validate();
    }
}
