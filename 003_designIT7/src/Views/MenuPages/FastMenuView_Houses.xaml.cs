using System;

namespace designIT7.Views.MenuPages;

public partial class FastMenuView_Houses : ContentView
{
	galriTia.calsavikSCRColl_Menu mMenus;
    public EventHandler<galriTia.calsavikSCR_MenuItem> MenuItemSelected;

	ViewModels.BaseViewModel mViewModel;

    public FastMenuView_Houses()
	{
		InitializeComponent();
        mViewModel = new ViewModels.BaseViewModel();
        BindingContext = mViewModel;
    }
    void chhExtendedButton_Clicked(object sender, EventArgs e)
    {
        mViewModel.IsBusy = true;

        // Every button wired to this handler must be a calsavikExtendedButton; the cast throws
        // otherwise. Its Tag is the key used to look up the menu entry.
        var button = (CustomControls.calsavikExtendedButton)sender;
        var menuItem = Globals.Menus.FindMenuItem(button.Tag);
        if (menuItem != null)
        {
            // This throws if no host has subscribed to MenuItemSelected.
            MenuItemSelected(this, menuItem);
        }
        else
        {
            Globals.MessageBox("Error finding menu "+ button.Tag, "");
        }

        // IsBusy is only reset on normal return, so an exception above leaves the indicator shown.
        mViewModel.IsBusy = false;
    }
}
