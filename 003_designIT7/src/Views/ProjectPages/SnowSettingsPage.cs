/*
 * Lets the user pick a snow zone and site altitude for a job, shows the zone map, the ground snow
 * load and its notes, and raises AcceptPressed with the resulting load before leaving the page.
 * Zone changes run ProcessSnow, which recalculates and then swaps the map image and enables or
 * disables altitude entry. Altitude edits run CalculateSnow alone. mSnowClass is shared between
 * these handlers and the Accept handler, and it is only replaced when the zone and altitude pass
 * validation.
 */
using designIT7.CustomControls;
using designIT7.ViewModels;
using Syncfusion.Maui.Buttons;
using static designIT7.CustomControls.calsavikLineEntry;

namespace designIT7.Views.ProjectPages;

public class SnowSettingsPage : BaseContentPage
{
	/// <summary>
	/// Raised by the Accept handler with the last snow load that CalculateSnow built.
	/// </summary>
	public event EventHandler<EventArgs<solsaFen.calsavikCS_SnowLoad>>? AcceptPressed;

	private Button btnAccept;
	private StackLayout slMap;

    private Grid mGrid;
    private Grid gridNotes;

    /// <summary>
    /// Set by CalculateSnow each time the inputs validate; ProcessSnow and the Accept handler read
    /// it.
    /// </summary>
    private solsaFen.calsavikCS_SnowLoad mSnowClass;


	private calsavikPicker cmbZones;
	private calsavikEntry txtAltitude;

	private SnowSettingsViewModel ViewModel;
	private Label lblError;
	private calsavikLabel lblNote1;
	private calsavikLabel lblNote2;
	private calsavikLabel lblNote3;
	private StackLayout slNotes;
	private StackLayout slCalcResult;
	private Label lblCalcResult;
	private StackLayout slNoteIndicies;
	private Label lblNoteIndicies;
	private solsaFen.Members.calsavikCS_Job mJob;
    private SVGView imgMap;

	/// <summary>
	/// The snow zone and altitude of a job: the zone map, the ground snow load they give and
	/// its notes; Accept hands the snow load back.
	/// </summary>
	public SnowSettingsPage(solsaFen.Members.calsavikCS_Job job) : base(designITNavigationPage.eBackButtonStyle.Back)
	{
		mJob = job;
		Title = "Snow load";
		ViewModel = new SnowSettingsViewModel(job);
		BindingContext = ViewModel;
		cmbZones = new calsavikPicker() { ItemsSource = ViewModel.SnowZones };
		cmbZones.SelectionChanged += CmbZones_SelectedIndexChanged;
		txtAltitude = new calsavikEntry() { Keyboard = Keyboard.Numeric };
		txtAltitude.TextChanged += TxtAltitude_TextChanged;
		lblError = new Label() { TextColor = Colors.Red };
		lblCalcResult = new Label();
		slCalcResult = new StackLayout() { Children = { new Label() { Text = "Ground snow load" }, lblCalcResult } };
		lblNote1 = new calsavikLabel() { Text = "1. The ground snow load is for the zone and the site altitude entered." };
		lblNote2 = new calsavikLabel() { Text = "2. Check the site altitude against the local authority's records." };
		lblNote3 = new calsavikLabel() { Text = "3. A ground snow load of @ kPa or more applies to the roof members." };
		// Notes sit in rows 1 to 3, and row 0 stays empty; row 3 starts at height zero, so note 3
		// stays hidden until CalculateSnow gives that row a star height.
		gridNotes = new Grid() { RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(0) } };
		gridNotes.Add(lblNote1, 0, 1);
		gridNotes.Add(lblNote2, 0, 2);
		gridNotes.Add(lblNote3, 0, 3);
		lblNoteIndicies = new Label();
		slNoteIndicies = new StackLayout() { Children = { lblNoteIndicies } };
		slNotes = new StackLayout() { Children = { gridNotes, slNoteIndicies } };
		imgMap = new SVGView() { WidthRequest = 300, HeightRequest = 300 };
		slMap = new StackLayout();
		btnAccept = new Button() { Text = "Accept", IsEnabled = false };
		// Accept starts disabled and is enabled only by CalculateSnow after it has built a snow
		// load.
		btnAccept.Clicked += bob;
		mGrid = new Grid() { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) } };
		mGrid.Add(new VerticalStackLayout()
		{
			Spacing = 5,
			Padding = 10,
			Children = { new Label() { Text = "Snow zone" }, cmbZones, new Label() { Text = "Altitude (m)" }, txtAltitude, lblError, slCalcResult, slNotes, btnAccept }
		}, 0, 0);
		mGrid.Add(slMap, 1, 0);
		Content = new ScrollView() { Content = mGrid };
	}



    private void CmbZones_SelectedIndexChanged(object? sender, EventArgs e)
	{
        ProcessSnow();
	}

	private void ProcessSnow()
	{
		try
		{
            // The load is recalculated before the map is chosen, so the "-" and empty branches can
            // write to the mSnowClass that was just built.
            CalculateSnow();
			slMap.Children.Clear();
            bool vIsAltitudeEnabled = true;
            // Zone codes beginning with N use the N-series maps, and codes beginning with A use
            // the Australian maps; an unlisted code leaves the previous image in place.
            switch ((string)cmbZones.SelectedItem)
			{
				case "N0":
                    imgMap.SetItem("nz_n0.png", false);
                    vIsAltitudeEnabled = false;
                    break;
				case "N1":
                    imgMap.SetItem("nz_n1.png", false);
					break;
				case "N2":
                    imgMap.SetItem("nz_n2.png", false);
                    break;
				case "N3":
                    imgMap.SetItem("nz_n3.png", false);
                    break;
				case "N4":
                    imgMap.SetItem("nz_n4.png", false);
                    break;
				case "N5":
                    imgMap.SetItem("nz_n5.png", false);
                    break;
                case "-":
				case "":
                    vIsAltitudeEnabled = false;
                    if (mJob.ProjectCountry == solsaFen.calsavikEnumCountry.Australia)
					{ 
                        imgMap.SetItem("au_snow_noselection.png", false);
                    }
                    else
					{
                        imgMap.SetItem("nz_n0.png", false);
                    }

					// Setting the text raises TextChanged, so CalculateSnow runs again at altitude
					// 0.
					txtAltitude.Text = "0";
					mSnowClass.Altitude = 0;
					break;
				case "AC":
                    imgMap.SetItem("au_snow_ac.png", false);
                    break;
				case "AN":
                    imgMap.SetItem("au_snow_an.png", false);
                    break;
				case "AS":
                    imgMap.SetItem("au_snow_as.png", false);
                    break;				
				case "AT":
                    imgMap.SetItem("au_snow_at.png", false);
                    break;
			}
            // Any exception in the steps above is caught and ends the method here, so the map and
            // the altitude enable state stay as they were.
            slMap.Children.Add(imgMap);
            txtAltitude.IsEnabled = vIsAltitudeEnabled;
        }
		catch (Exception)
		{
		}
    }



    private void TxtAltitude_TextChanged(object sender, TextChangedEventArgs e)
	{
		CalculateSnow();
	}

	private void CalculateSnow()
	{
		// Everything is hidden and disabled first, so only a valid result turns the button, the
		// result and the notes back on.
		btnAccept.IsEnabled = false;
		slCalcResult.IsVisible = false;
        gridNotes.IsVisible = false;
		gridNotes.HeightRequest = 0;
		
		gridNotes.RowDefinitions[3].Height = 0;
		
		if (cmbZones.SelectedItem != null)
		{
			// If parsing fails, vAlt stays 0, so an empty box is calculated as altitude 0 with no
			// error.
			int vAlt = 0;
			if (int.TryParse(txtAltitude.Text, out vAlt))
			{
				// For example, 2000 or -5 shows this message and leaves Accept disabled, while
				// 1800 passes.
				if (vAlt < 0 | vAlt > 1800)
				{
					lblError.Text = "Alpine regions above 1800 m are not catered for";
					lblError.IsVisible = true;
				}
				else
					lblError.IsVisible = false;
			}
			else
				if (txtAltitude.Text != "")
				{
					lblError.Text = "Please enter a valid value for Altitude";
					lblError.IsVisible = true;
				}
				else
					lblError.IsVisible = false;

			if (lblError.IsVisible == false)
			{
				 mSnowClass =  new solsaFen.calsavikCS_SnowLoad(mJob.ProjectCountry, (string)cmbZones.SelectedItem, vAlt);

				btnAccept.IsEnabled = true;

				string vNoteIndicies = "1,2";

				// The "-" zone keeps the notes hidden and does not turn the result row back on,
				// although Accept is still enabled.
				if ((string)cmbZones.SelectedItem == "-")
				{
					
					gridNotes.IsVisible = false;
					gridNotes.HeightRequest = 0;
				}
				else
				{
					slCalcResult.IsVisible = true;
                    gridNotes.IsVisible = true;
                    gridNotes.HeightRequest = -1;
					
					// For example, an Australian job with a load of 0.25 shows note 3 and reports
					// indices "1,2,3".
					if (mJob.ProjectCountry == solsaFen.calsavikEnumCountry.Australia && mSnowClass.Ground_SnowLoad_Strength >= 0.2)
					{
                        // Only the first call finds "@" to replace; after that, the label keeps
                        // the substituted text.
                        lblNote3.Text = (lblNote3.Text).Replace("@", (0.2).ToString());

						gridNotes.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Star);
                        vNoteIndicies += ",3";
                    }
				}

				lblNoteIndicies.Text = vNoteIndicies;
				// "0.##" keeps at most two decimals, so a load of 0.456 shows as "= 0.46 kPa".
				lblCalcResult.Text = "= " + mSnowClass.Ground_SnowLoad_Strength.ToString("0.##") + " kPa";
				
			}

		}
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();

		if (mJob.ProjectSnowClass != null)
		{
			// Setting the zone raises SelectionChanged, and ProcessSnow runs before the stored
			// altitude has been written back.
			cmbZones.SelectedItem = mJob.ProjectSnowClass.SnowZone;
		}

		txtAltitude.Text = (mJob.ProjectSnowClass?.Altitude ?? 0).ToString();
		// This final call makes the map and the altitude enable state match the restored values,
		// even when setting them raised no change events.
		ProcessSnow();
	}




    private async void bob(object? s, System.EventArgs args)
	{
		// Listeners receive mSnowClass before the page is popped, because the button can only be
		// pressed after a successful calculation.
		EventExtensions.Invoke(AcceptPressed, this, mSnowClass);
        await Navigation.PopAsync();
    }
}
