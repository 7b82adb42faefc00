/*
 * Edits a list of perpendicular load-bearing wall point loads, with a PerpWallViewModel as binding
 * context, and reports changes to its host through public event fields. Each change to an entry or
 * picker runs ValidateEntry. ValidateEntry asks the view model to check the position and the
 * entry, raises RedrawPerpWalls with either a temporary wall or -1, and shows or hides the Add
 * button. Add, delete and redesign keep a local wall count capped at five and raise
 * UpdateMainPage. When a control gets focus, a context image key is raised, and on some devices a
 * numeric keyboard popup takes the place of the soft keyboard.
 */
using designIT7.CustomControls;
using CommunityToolkit.Maui.Views;
using solsaFen.calsavikLoads;
using static System.Collections.Specialized.BitVector32;
using static Microsoft.Maui.Controls.Element;
using Microsoft.Maui.Layouts;
using System;
using System.Threading;
namespace designIT7.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PerpLBWalls : ContentView
{
	public EventHandler ExpandContract;
	public ViewModels.PerpWallViewModel ViewModel;
	public EventHandler<PerpWallEventArgs> RedrawPerpWalls;
	public EventHandler UpdateMainPage;
	public EventHandler<FloorMassEventArgs> GetFloorMass;
	public EventHandler<ContextImageEventArgs> DisplayContextImage;

	private decimal totlen;
	private bool mForBearer;
	/// <summary>
	/// Starts at zero and counts only the walls added or removed through this view; it is not read
	/// from the view model.
	/// </summary>
	private int NumWalls;
	/// <summary>
	/// Toggled by the expand tap and used only to choose the expand or contract icon.
	/// </summary>
	private bool Expanded;
	public PerpLBWalls(bool forbearer)
	{
		InitializeComponent();
		// The expand icon is switched on here only for the phone display type; otherwise its
		// visibility comes from the markup.
		if(Globals.DeviceDisplayType == eDeviceType.Phone)
        {
			imgExpand.IsVisible = true;
		}
		mForBearer = forbearer;
		ViewModel = new ViewModels.PerpWallViewModel(forbearer);
		BindingContext = ViewModel;
		if (!ViewModel.AddIsVisible)
        {
			btnAdd.IsVisible = false;
        }
        else
        {
			btnAdd.IsVisible = true;
        }
    }
	public bool EntryStarted()
    {
		// The non-short-circuit | evaluates all three checks, and the result is true when any of
		// txtFLW, txtRLW or txtPosition holds text.
		if (! string.IsNullOrEmpty(txtFLW.Text) | !string.IsNullOrEmpty(txtRLW.Text) | !string.IsNullOrEmpty(txtPosition.Text))
		{
			return true;
		}
		else
        {
			return false;
        }
    }
	private void txt_TextChanged(object sender, TextChangedEventArgs e)
	{
		ValidateEntry();
	}

	private void BtnAdd_Clicked(object sender, EventArgs e)
	{
		// With NumWalls at 4, a click raises it to 5, adds the wall and hides Add, and later
		// clicks do nothing until a wall is removed.
		if (NumWalls < 5)
		{
			NumWalls++;
			ViewModel.AddPerpWall();
			if (NumWalls == 5)
			{
				btnAdd.IsVisible = false;
			}
			UpdateMainPage?.Invoke(this, new EventArgs());
		}
	}

	private void BtnDeleteRow_Clicked(object sender, EventArgs e)
	{
		calsavikPointLoad_Wall pload = (sender as Button).BindingContext as calsavikPointLoad_Wall;
		// The button shown here is reset by ValidateEntry below, which sets Add from the view
		// model's entry check.
		NumWalls--;
		if (NumWalls <= 5)
		{
			btnAdd.IsVisible = true;
		}
		ViewModel.RemoveWallCommand.Execute(pload);
		ValidateEntry();
		UpdateMainPage?.Invoke(this, new EventArgs());
	}

	private void BtnRedesign_Clicked(object sender, EventArgs e)
	{
		// Copies the chosen wall's values back into the input controls, then removes the wall so
		// it can be re-added after editing.
		calsavikPointLoad_Wall pload = (sender as Button).BindingContext as calsavikPointLoad_Wall;
		cmbWallSupporting.SelectedItem = pload.PerpWallSupporting;
		cmbPosFrom.SelectedItem = pload.LocateFrom;
		// The stored midpoint is measured from the left end; with TotalBeamLength 6 and a midpoint
		// of 1.5, "From right" shows 4.5.
		if (pload.LocateFrom == "From right")
		{
			txtPosition.Text = (ViewModel.TotalBeamLength - pload.Position.MidPoint).ToString();
		}
		else
		{
			txtPosition.Text = pload.Position.MidPoint.ToString();
		}
		// Only the fields for the wall's supporting type are restored, and the other inputs keep
		// whatever they held before.
		if (pload.PerpWallSupporting == "Floor loads only")
		{
			cmbFloorMass.SelectedItem = pload.FloorMass.ToString();
			cmbLiveLoad.SelectedItem = pload.PerpLiveLoad;
			txtFLW.Text = pload.FLW.ToString();
		}
		else
		{
			cmbRoofMass.SelectedItem = pload.RoofMass.ToString();
			txtRLW.Text = pload.RLW.ToString();
		}
		txtWallLoad.Text = pload.TheWall.ToString();
		// Lowers the count as a delete does but leaves the Add button to ValidateEntry.
		NumWalls--;
		ViewModel.RemoveWallCommand.Execute(pload);
		ValidateEntry();
		UpdateMainPage?.Invoke(this, new EventArgs());
	}

	void ValidateEntry()
	{
		string msg = "";
		// Validate the walls:
		ViewModel.ValidateEntry();
		// Sends a temporary wall for preview when the position is valid and -1 otherwise, so the
		// host can draw or clear it.
		if (ViewModel.ValidatePosition(ref msg))
		{
			PerpWallEventArgs eventArg = new PerpWallEventArgs(ViewModel.CreateTempWall());
			RedrawPerpWalls?.Invoke(this, eventArg);
		}
        else
        {
			PerpWallEventArgs eventArg = new PerpWallEventArgs(-1);
			RedrawPerpWalls?.Invoke(this, eventArg);
		}

			// Add follows this result every time, which overrides any visibility set earlier by
			// the add and delete handlers.
			if (ViewModel.ValidateEntry())
		{
			ViewModel.AddIsVisible = true;
			btnAdd.IsVisible = true;
		}
		else
		{
			ViewModel.AddIsVisible = false;
			btnAdd.IsVisible = false;
		}
    }
    #region Android Stuff
    private async void Control_Focused(object sender, FocusEventArgs e)
	{
        // Controls that are not listed below leave args null, and no context image is raised for
        // them.
        ContextImageEventArgs args = null;
        if (sender == cmbFloorMass)
        {
            args = new ContextImageEventArgs("FLOORDEADLOAD");
        }
        else if (sender == cmbLiveLoad)
        {
            args = new ContextImageEventArgs("FLOORLIVELOAD");
        }
        else if (sender == cmbWallSupporting)
        {
            if (mForBearer)
                args = new ContextImageEventArgs("SUPPORTING_ROOF_LOADS");
            else
                args = new ContextImageEventArgs("SUPPORTING_ROOF_FLOOR_LOADS");
        }
        else if (sender == cmbPosFrom)
        {
            args = new ContextImageEventArgs("ROOF_LOAD_OFFSET");
        }
        else if (sender == txtPosition)
        {
            args = new ContextImageEventArgs("LOAD_LOCATE_AT");
        }
        else if (sender == txtFLW)
        {
            args = new ContextImageEventArgs("FLW");
        }
        else if (sender == txtRLW)
        {
            args = new ContextImageEventArgs("RLW_MENU");
        }
        else if (sender == cmbRoofMass)
        {
            args = new ContextImageEventArgs("ROOF_MASS");
        }
        else if (sender == txtLoadWidth)
        {
            args = new ContextImageEventArgs("LOAD_WIDTH");
        }
        if (args != null)
        {
            // Invoked without a null check, so a handler must be attached before any listed
            // control can take focus.
            DisplayContextImage(this, args);
        }
        // The numeric keyboard popup is used only when the detail is Tablet and the type is Phone
        // at the same time.
        if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet && Globals.DeviceDisplayType == eDeviceType.Phone)
		{
			try
			{
				int Mode = 0;
				bool ShowKeyboard = false;
				if (sender is calsavikEntry)
				{
					// Close the On-screeen keyboard
					calsavikEntry CurEntry = (calsavikEntry)sender;
					CurEntry.HideSoftInputAsync(new CancellationToken());
					// txtPosition gets mode 0 and the three width entries get mode 1, while any
					// other entry gets no popup.
					switch (((Element)CurEntry).StyleId)
					{
						case "txtPosition":
							ShowKeyboard = true;
							Mode = 0;   // Decimal
							break;
						case "txtFLW":
						case "txtRLW":
				        case "txtLoadWidth":
                            ShowKeyboard = true;
							Mode = 1;   // Decimal with length
							break;
						default:
							break;
					}
				}

				if (ShowKeyboard)
				{
					// The second argument is true only for mode 0.
					NumericKeyboardPopup popup = new NumericKeyboardPopup((View)sender, Mode == 0);
					popup.Anchor = (View)sender;
					await Application.Current.MainPage.ShowPopupAsync(popup);
				}
			}
			catch (Exception ep)
			{
				Globals.HandleException(ep, "Error");
			}
		}
	}

	/// <summary>
	/// Unlike Control_Focused, this opens the numeric keyboard on every device and always passes
	/// true.
	/// </summary>
	private async void cmbFloorMass_PickerEntryTapped(object sender, EventArgs e)
	{
		// Instead of showing the normal keyboard, show the numeric keyboard:
		NumericKeyboardPopup popup = new NumericKeyboardPopup((View)sender, true);
		popup.Anchor = (View)sender;
		await Application.Current.MainPage.ShowPopupAsync(popup);
	}

	private async void txtWallLoad_Clicked(object sender, EventArgs e)
	{
		// Starts the popup from the stored wall parameters and passes this view's current size.
		WallLoadView vw = new WallLoadView(ViewModel.WallParameters, this.Width, this.Height,false);
		vw.ViewModel.AcceptWallParameters += AcceptWallParameters;
		await Application.Current.MainPage.ShowPopupAsync(vw);
	}

	/// <summary>
	/// Keeping e lets the next WallLoadView open with these values, and the displayed text comes
	/// from e.ToString().
	/// </summary>
	private void AcceptWallParameters(object sender, solsaFen.Parameters.calsavikCS_WallParameters e)
	{
		// Use the popups EventArgs data to create fluid text for the wall parameters:
		// Save the eventargs data for future displays.
		ViewModel.WallParameters = e;
		ViewModel.WallLoadText = e.ToString();
	}

	private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
	{
		ExpandContract?.Invoke(this, new EventArgs());
		// ExpandContract is raised before the flag flips, and contract.png is shown while the view
		// is expanded.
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
	#endregion

	#region Control Events
	private void Wall_SelectedIndexChanged(object sender, EventArgs e)
	{
		// If 'supporting roof/floor loads' is selected, set Roof Live Load column width to 140 else 70:
		if (((calsavikPicker)sender).SelectedItem.ToString() == "Roof loads only")
		{
			grdList.ColumnDefinitions[10].Width = 70;
		}
		else
		{
			grdList.ColumnDefinitions[10].Width = 140;
		}
		ValidateEntry();
	}

	private void Cmb_SelectedIndexChanged(object sender, EventArgs e)
	{
		ValidateEntry();
	}

	private void CmbFloorMass_SelectedIndexChanged(object sender, EventArgs e)
	{
		// Choosing the AnotherValue item asks the host for a value through GetFloorMass, which is
		// raised without a null check, and reads FloorMass back from the same args object.
		if (((calsavikPicker)sender).SelectedItem.ToString() == ViewModels.PerpWallViewModel.AnotherValue)
		{
			FloorMassEventArgs eventArg = new FloorMassEventArgs();
            GetFloorMass(this, eventArg);
			ViewModel.SelectedFloorMass = eventArg.FloorMass;
		}
		ValidateEntry();
    }
	#endregion
}
