/*
 * A MAUI view that binds a menu collection and color through a view model and re-raises each
 * tapped list entry as MenuItemSelected.
 */
using galriTia;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using System;

using designIT7.ViewModels;

namespace designIT7.CustomControls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SubMenu : ContentView
{
    public EventHandler<calsavikSCR_MenuItem> MenuItemSelected;
    private SubMenuViewModel mViewModel;
    public SubMenu(calsavikSCRColl_Menu Menus, Color MenuColor)
    {
        this.InitializeComponent();

        mViewModel = new SubMenuViewModel(Menus, MenuColor);  
        this.BindingContext = mViewModel;                           
    }

    private void ItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        if (e.SelectedItem != null)
        {
            // Clearing the selection lets the same entry be tapped again; it re-fires this handler
            // with null, which the check above ignores.
            ItemsListView.SelectedItem = null;

            calsavikSCR_MenuItem Selection = (calsavikSCR_MenuItem)e.SelectedItem;
            MenuItemSelected?.Invoke(this, Selection);
        }
    }
}
