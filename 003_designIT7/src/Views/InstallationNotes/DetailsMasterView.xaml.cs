/*
 * Builds the browser for installation notes. Segmented button groups pick the system (house or
 * commercial floor), the detail application, and whether notes are listed by install number or by
 * usage group, and each choice is pushed into DetailsPageViewModel, which supplies Items and
 * InstallGroups. Choosing a system rebuilds the application options and reselects the first, and
 * choosing an application clears the list and resets the view-by choice, so changes cascade down
 * the groups. Checkboxes mark notes; the PDF and image buttons raise CrtPDF and SvImg with the
 * marked notes, and tapping a note raises DetailSelected.
 */
using solsaFen;
using solsaFen.Params;
using solsaFen.Results;
using solsaFen.Test;
using calsavikScreen_MAUI;
using designIT7.CustomControls;
using designIT7.Helpers;
using designIT7.Models;
using designIT7.Services;
using designIT7.ViewModels;
using SkiaSharp;
using Syncfusion.Maui.ListView;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace designIT7.Views.InstallationNotes;

public partial class DetailsMasterView : ContentView
{
	/// <summary>
	/// Toggled for each appearing row by LV_ItemAppearing to shade every other row.
	/// </summary>
	bool isRowEven;
	/// <summary>
	/// Stays false until the constructor finishes, so ViewByButtonGroup_SelectionChanged ignores
	/// selection changes raised while the groups are being set up.
	/// </summary>
	bool mAfterLoad;

	public EventHandler<EventArgs<calsavikCS_InstallationNote>> DetailSelected;
	public EventHandler ShowIJoistInfo;
	public EventHandler ShowSolidInfo;

	private ViewModels.DetailsPageViewModel ViewModel;

	private calsavikEnumSystem mWhichSystem;

	ViewModels.DetailsPageViewModel.calsavikStartUpDisplay mStartupDisplay;

	private Syncfusion.Maui.Buttons.SfSegmentedControl DetailsBtnGrp;
	private Syncfusion.Maui.Buttons.SfSegmentedControl ViewByButtonGroup;
	private Syncfusion.Maui.Buttons.SfSegmentedControl SystemBtnGrp;

	public EventHandler<List<calsavikCS_InstallationNote>> CrtPDF;
	public EventHandler<string[]> SvImg;

	public DetailsMasterView(ViewModels.DetailsPageViewModel.calsavikStartUpDisplay startupdisplay)
	{
		try
		{
			mStartupDisplay = startupdisplay;
			InitializeComponent();

			// i is the grid row of DetailsBtnGrp, and ViewByButtonGroup goes in row i+1. With All,
			// an extra row 0 holds SystemBtnGrp, giving rows 0, 1 and 2; otherwise the two groups
			// sit in rows 0 and 1.
			int i = 1;
			if (startupdisplay == ViewModels.DetailsPageViewModel.calsavikStartUpDisplay.All)
			{
				mWhichSystem = calsavikEnumSystem.chhnsJoists;
				mGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
			} else
			{
				i = 0;
			}
			mGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
			mGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
			ViewModel = new ViewModels.DetailsPageViewModel(startupdisplay);
			BindingContext = ViewModel;
	

			DetailsBtnGrp = Globals.CreateButtonGroup(120);
			DetailsBtnGrp.SelectionChanged += DetailsBtnGrp_SelectionChanged;
			mGrid.Add(DetailsBtnGrp, 0, i);

			ViewByButtonGroup = Globals.CreateButtonGroup(-1);
			ViewByButtonGroup.SelectionChanged += ViewByButtonGroup_SelectionChanged;
			ViewByButtonGroup.ItemsSource = new List<string> { Constants.VIEW_BY_ID, Constants.VIEW_BY_GROUP };
			ViewByButtonGroup.SelectedIndex = 0;
			mGrid.Add(ViewByButtonGroup, 0, i+1);

			SystemBtnGrp = Globals.CreateButtonGroup(-1);
			SystemBtnGrp.SelectionChanged += SystemBtnGrp_SelectionChanged;
			SystemBtnGrp.ItemsSource = new List<string> { Constants.House_details, Constants.Commercial_Floors };
			// SystemBtnGrp is placed on screen only for All; in other modes it stays off the grid
			// but still holds the system index, with Houses giving 0 and any other mode 1.
			if (startupdisplay == ViewModels.DetailsPageViewModel.calsavikStartUpDisplay.All)
			{
				mGrid.Add(SystemBtnGrp, 0, 0);
				DetailsBtnGrp.SelectedIndex = -1;
				SystemBtnGrpIndexChanged(0);
			} else
			{
				if (startupdisplay == ViewModels.DetailsPageViewModel.calsavikStartUpDisplay.Houses)
				{
					SystemBtnGrpIndexChanged(0);
				} else
				{
					SystemBtnGrpIndexChanged(1);
				}
				DetailsBtnGrp.SelectedIndex = 0;
			}


			if (Globals.DeviceDisplayType == eDeviceType.Windows)
			{
				mstckbtn.IsVisible = true;
				lblCheckBoxHint.IsVisible = true;
			}

			// The usage picker starts collapsed to zero height because view-by starts on install
			// number; PDF export stays disabled until a note is checked.
			SelectByPicker.IsVisible = false;
			SelectByPicker.HeightRequest = 0;
			btnPDF.IsEnabled = false;

			mAfterLoad = true;
		} catch (Exception ex)
		{
			Globals.HandleException(ex, "DetailsMasterView.ctor");
		}
	}

	

	private void SystemBtnGrp_SelectionChanged(object sender, Syncfusion.Maui.Buttons.SelectionChangedEventArgs e)
	{
		SystemBtnGrpIndexChanged(e.NewIndex);
	}

	/// <summary>
	/// Index 0 selects joists with three applications (floor, solid LVL, rafters); any other index,
	/// null included, selects floor with only floor and solid LVL. Supplier preference US_ELRIDOR
	/// or USER_SETTINGS picks the MEYJOIST labels, otherwise the HYJOIST ones.
	/// </summary>
	private void SystemBtnGrpIndexChanged(int? i)
	{
		try
		{
			SystemBtnGrp.SelectedIndex = i;
			if (SystemBtnGrp.SelectedIndex == 0)
			{
				mWhichSystem = calsavikEnumSystem.chhnsJoists;
				if ((DITSettings.SupplierPreferenceEnum == solsaFen.calsavikEnumUserContext.US_ELRIDOR || DITSettings.SupplierPreferenceEnum == solsaFen.calsavikEnumUserContext.USER_SETTINGS))
				{
					DetailsBtnGrp.ItemsSource = new List<string> { Constants.MEYJOIST_FLOOR, Constants.SOLID_LVL, Constants.MEYJOIST_RAFTERS };
				} else
				{

					DetailsBtnGrp.ItemsSource = new List<string> { Constants.HYJOIST_FLOOR, Constants.SOLID_LVL, Constants.HYJOIST_RAFTERS };
				}
			} else
			{
				mWhichSystem = calsavikEnumSystem.chhnsFloor;
				if ((DITSettings.SupplierPreferenceEnum == solsaFen.calsavikEnumUserContext.US_ELRIDOR || DITSettings.SupplierPreferenceEnum == solsaFen.calsavikEnumUserContext.USER_SETTINGS))
				{
					DetailsBtnGrp.ItemsSource = new List<string> { Constants.MEYJOIST_FLOOR, Constants.SOLID_LVL };
				} else
				{

					DetailsBtnGrp.ItemsSource = new List<string> { Constants.HYJOIST_FLOOR, Constants.SOLID_LVL };
				}
			}
			ViewModel.WhichSystem = mWhichSystem;
			// Clearing to null before setting 0 forces a real change, so the first application is
			// reselected against the new ItemsSource even if index 0 was already chosen.
			DetailsBtnGrp.SelectedIndex = null;
			DetailsBtnGrp.SelectedIndex = 0;
		} catch (Exception ex)
		{
			Globals.HandleException(ex, "SystemBtnGrp_SelectionChanged");
		}
	}

	private void ViewByButtonGroup_SelectionChanged(object sender, Syncfusion.Maui.Buttons.SelectionChangedEventArgs e)
	{
		try
		{
			if (mAfterLoad)
			{
				// Install number hides the usage picker. Usage shows it at height 40 and reloads
				// items only if a usage is already picked, otherwise it empties the list, before
				// moving the picker to its first entry. Other indexes change nothing.
				if (ViewByButtonGroup.SelectedIndex == 0)
				{
					ViewModel.SelectBy = ViewModels.DetailsPageViewModel.calsavikSelectBy.InstallNumber;
					SelectByPicker.IsVisible = false;
					SelectByPicker.HeightRequest = 0;
				} else
				{
					if (ViewByButtonGroup.SelectedIndex == 1)
					{
						ViewModel.SelectBy = ViewModels.DetailsPageViewModel.calsavikSelectBy.Usage;
						SelectByPicker.IsVisible = true;
						SelectByPicker.HeightRequest = 40;
						if (SelectByPicker.SelectedIndex >= 0)
						{
							ViewModel.LoadItems();
						} else
						{
							ViewModel.Items.Clear();
						}
						SelectByPicker.SelectedIndex = 0;
					}
				}
			}
		} catch (Exception ex)
		{
			Globals.HandleException(ex, "ViewByButtonGroup_SelectionChanged");
		}
	}

	void DetailsBtnGrp_SelectionChanged(object sender, Syncfusion.Maui.Buttons.SelectionChangedEventArgs e)
	{
		DetailsBtnGrp_SelectionChanged(DetailsBtnGrp.SelectedIndex);
	}

	/// <summary>
	/// TheApplication is set by position to the HYJOIST floor or rafters constant or the literal
	/// "hySPAN", whichever label set the group shows. Index 1 raises ShowSolidInfo, 0 and 2 raise
	/// ShowIJoistInfo, and any other index only clears the list.
	/// </summary>
	void DetailsBtnGrp_SelectionChanged(int? i)
	{
		try
		{
			DetailsBtnGrp.SelectedIndex = i;
			ViewModel.Items.Clear();
			if (DetailsBtnGrp.SelectedIndex == 0)
			{
				ViewModel.TheApplication = Constants.HYJOIST_FLOOR;
                ShowIJoistInfo?.Invoke(this, new EventArgs());
            } else if (DetailsBtnGrp.SelectedIndex == 1)
			{
				ViewModel.TheApplication = "hySPAN";
                ShowSolidInfo?.Invoke(this, new EventArgs());
            }
			else if (DetailsBtnGrp.SelectedIndex == 2)
			{
				ViewModel.TheApplication = Constants.HYJOIST_RAFTERS;
                ShowIJoistInfo?.Invoke(this, new EventArgs());
            }
			// The usage picker is refilled for the new application and left unselected, and
			// view-by returns to install number.
			SelectByPicker.ItemsSource = ViewModel.InstallGroups;
			SelectByPicker.SelectedIndex = -1;
			ViewByButtonGroup.SelectedIndex = 0;
		} catch (Exception ex)
		{
			Globals.HandleException(ex, "DetailsBtnGrp_SelectionChanged");
		}
	}

	void LV_ItemAppearing(System.Object sender, System.EventArgs e)
	{
		// Alternate rows get the CALSAVIK10 background. The flag toggles per appearing row, so the
		// shading follows the order rows appear in, not item position.
		if (this.isRowEven)
		{
			Microsoft.Maui.Controls.ViewCell vc = (Microsoft.Maui.Controls.ViewCell)sender;
			if (vc.View != null)
			{
				vc.View.BackgroundColor = (Microsoft.Maui.Graphics.Color)Application.Current.Resources["CALSAVIK10"];
			}
		}
		this.isRowEven = !this.isRowEven;
	}

	void SelectByPicker_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		// A null item, as at index -1, leaves the previous UsageSelected in place.
		if (((CustomControls.calsavikPicker)sender).SelectedItem != null)
		{
			ViewModel.UsageSelected = ((CustomControls.calsavikPicker)sender).SelectedItem.ToString();
		}
	}

	void chkInst_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		try
		{
			bool bDetailCheck = false;
			CheckBox cbx = sender as CheckBox;
			if (cbx != null)
			{
				calsavikCS_InstallationNote p = cbx.BindingContext as calsavikCS_InstallationNote;
				// CheckIndiItem reports through bDetailCheck whether image export applies; PNG and
				// SVG saving follow it, while PDF export is enabled in both branches.
				ViewModel.CheckIndiItem(p, cbx.IsChecked, ref bDetailCheck);
				if (bDetailCheck)
				{
					btnSavePNG.IsEnabled = true;
					btnSaveSVG.IsEnabled = true;
					btnPDF.IsEnabled = true;
				}
				else
				{
					btnSaveSVG.IsEnabled = false;
					btnSavePNG.IsEnabled = false;
					btnPDF.IsEnabled = true;
				}
			}

		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "OnItemSelected");
		}

	}


	void chkALL_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{

		ViewModel.CheckAllDetails(chkALL.IsChecked);
		// Setting ItemsSource to null and back makes the list rebind, so every row's checkbox
		// shows the new checked state.
		ItemsListView.ItemsSource = null;
		ItemsListView.ItemsSource = ViewModel.Items;
		btnPDF.IsEnabled = chkALL.IsChecked;
		if (chkALL.IsChecked)
		{
			lblselct.Text = "Deselect All";
		} else
		{
			lblselct.Text = "Select All";
		}
	}





	/// <summary>
	/// Collects checked notes in Items order, only when CrtPDF has handlers; with nothing checked
	/// the handler receives an empty list.
	/// </summary>
	void btnPDF_Clicked(object sender, System.EventArgs e)
	{
		List<calsavikCS_InstallationNote> lstPDFDetails = new List<calsavikCS_InstallationNote>();
		if (CrtPDF != null)
		{
			foreach (calsavikCS_InstallationNote details in ViewModel.Items)
			{
				if (details.CheckDetail)
				{
					lstPDFDetails.Add(details);
				}
			}
			CrtPDF(this, lstPDFDetails);
		}
	}

	/// <summary>
	/// Raises SvImg once for each checked note with its image name and ".svg"; btnSaveSVG_Clicked
	/// sends the same pair and btnSavePNG_Clicked sends ".png".
	/// </summary>
	void btnSaveImg_Clicked(object sender, System.EventArgs e)
	{
		if (SvImg != null)
		{
			foreach (calsavikCS_InstallationNote details in ViewModel.Items)
			{
				if (details.CheckDetail)
				{
					string[] myparm = new string[] { details.ImageName, ".svg" };

					SvImg(this, myparm);
				}
			}
		}
	}

	void btnSavePNG_Clicked(object sender, System.EventArgs e)
	{
		if (SvImg != null)
		{
			foreach (calsavikCS_InstallationNote details in ViewModel.Items)
			{
				if (details.CheckDetail)
				{
					string[] myparm = new string[] { details.ImageName, ".png" };

					SvImg(this, myparm);
				}
			}
		}
	}

	void btnSaveSVG_Clicked(object sender, System.EventArgs e)
	{
		if (SvImg != null)
		{
			foreach (calsavikCS_InstallationNote details in ViewModel.Items)
			{
				if (details.CheckDetail)
				{
					string[] myparm = new string[] { details.ImageName, ".svg" };

					SvImg(this, myparm);
				}
			}
		}
	}

	void OnItemSelected(object sender, Microsoft.Maui.Controls.SelectionChangedEventArgs e)
	{
		try
		{
			if (ItemsListView.SelectedItem != null)
			{
				// Only the first selected item is passed on.
				calsavikCS_InstallationNote item = (calsavikCS_InstallationNote)e.CurrentSelection[0];
				DetailSelected.Invoke(this, item);
			}
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "OnItemSelected");
		}

	}

}
