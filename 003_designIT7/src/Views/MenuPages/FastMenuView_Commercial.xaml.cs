using System;
using Microsoft.Maui.Controls;
using galriTia;
using designIT7.CustomControls;
using designIT7.ViewModels;

namespace designIT7.Views.MenuPages;

public partial class FastMenuView_Commercial : ContentView
{
    private calsavikSCRColl_Menu mMenus;
    public EventHandler<calsavikSCR_MenuItem> MenuItemSelected;
    private BaseViewModel mViewModel;

    public FastMenuView_Commercial()
    {
        InitializeComponent();
        mViewModel = new BaseViewModel();
        BindingContext = mViewModel;
    }

    private void calsavikExtendedButton_Clicked(object sender, EventArgs e)
    {
        mViewModel.IsBusy = true;
        calsavikExtendedButton b = (calsavikExtendedButton)sender;
        calsavikSCR_MenuItem d = Globals.Menus.FindMenuItem(b.Tag);
        if (d != null)
        {
            MenuItemSelected.Invoke(this, d);
        }
        else
        {
            Globals.MessageBox("Error finding menu " + b.Tag, "");
        }
        mViewModel.IsBusy = false;
    }
}
