/*
 * Shows a list of strings anchored to a view and closes with the position of the tapped item. The
 * constructor sizes the popup from the item count and the device display setting. It then binds a
 * PickerViewModel built from the items and keeps the list for the selection handler. Selecting an
 * item turns it back into an index. Tapping outside the popup clears the global PICKER_IS_SHOWING
 * flag.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using CommunityToolkit.Maui.Views;
using designIT7.ViewModels;

namespace designIT7.Views.Popups;

/// <summary>
/// Popup showing a list of options; it closes with the index of the selected item.
/// </summary>
public partial class calsavikPickerPopUp : Popup
{
	public calsavikPickerPopUp(IList<string> items, IList ItemsSource, Microsoft.Maui.Controls.View theView)
	{
		InitializeComponent();
        double with = theView.Width;
        int height = 30;
        // With display setting 0, each item adds 20 to a base of 30, so 5 items give 130.
        // Otherwise the width grows by 50 and each item adds 50, so 5 items give 280.
        if (Globals.DeviceDisplayDetail == 0)
        {
            if (items != null && items.Count() > 1)
            {
                this.Size = new Microsoft.Maui.Graphics.Size(with, (20 * items.Count()) + height);
            }
            else if (items != null && items.Count() <= 1)
            {
                this.Size = new Microsoft.Maui.Graphics.Size(with, 100 + height);
            }
            else
            {
                this.Size = new Microsoft.Maui.Graphics.Size(with, 100 + height);
            }
        }
        else
        {
            with = with + 50;
            if (items != null && items.Count() > 1)
            {
            
                    this.Size = new Microsoft.Maui.Graphics.Size(with, (50 * items.Count()) + height);
            }
            else if (items != null && items.Count() <= 1)
            {
                this.Size = new Microsoft.Maui.Graphics.Size(with, 150 + height);
            }
            else
            {
                this.Size = new Microsoft.Maui.Graphics.Size(with, 200+ height);
            }
        }
        // A popup narrower than 50 drops its header text.
        if (this.Size.Width < 50)
        {
            lblHdr.Text = "";
        }
		pickerViewModel = new PickerViewModel(items);
		this.BindingContext = pickerViewModel;
		this.mItemsSource = ItemsSource;
        strList = items;

            this.Anchor = theView;
	}

    /// <summary>
    /// Static, so the list is shared by all instances and replaced by each new popup.
    /// </summary>
    private static IList<string> strList;
    private IList mItemsSource;
    private PickerViewModel pickerViewModel;

    private async void ItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        try
        {
            int index = 0;
            bool getitem = false;
                // The index counts the items before the first one equal to the selection. With A,
                // B, C and B selected, it is 1. If nothing matches, it ends at the item count.
                foreach (var item in strList)
                {
                    if (item == lstview1.SelectedItem.ToString())
                    {
                        getitem = true;
                    }
                    if (getitem == false)
                    {
                        index++;
                    }
                }
           
            await this.CloseAsync(index);
        }
        catch (Exception ex)
        {
            // On an exception the popup stays open and no index is returned.
            Globals.HandleException(ex, "Error");            
        }
    }

    protected override Task OnDismissedByTappingOutsideOfPopup(CancellationToken token = default)
    {
        Globals.PICKER_IS_SHOWING = false;
        return base.OnDismissedByTappingOutsideOfPopup(token);
    }

    public event EventHandler DropDownDisplayed;

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        // A change of Parent is taken as the drop-down being shown.
        if (propertyName.ToLower() == "parent")
        {
            if(DropDownDisplayed != null)
            {
                DropDownDisplayed(this, new EventArgs());
            }
        }
    }
}
