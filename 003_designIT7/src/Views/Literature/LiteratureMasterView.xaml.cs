/*
 * Shows grouped literature items in a list and passes the chosen item to subscribers of
 * LiteratureItemSelected. The view creates its own view model and binds to it. Tapping a row, or a
 * row's PDF button, sets the list's selection, and that selection change raises the event. Rows
 * are shaded alternately as they appear.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using designIT7.Models;
using designIT7.Helpers;
using designIT7.CustomControls;
using designIT7.ViewModels;

namespace designIT7.Views.Literature
{
    public partial class LiteratureMasterView : ContentView
    {
        private LiteratureMasterViewModel ViewModel;
        private bool isRowEven = false;

        public EventHandler<EventArgs<LiteratureItem>> LiteratureItemSelected;

        public LiteratureMasterView()
        {
            // Any failure while loading the XAML or building the view model goes to
            // HandleException, which can leave the view without a binding context.
            try
            {
                InitializeComponent();
                ViewModel = new LiteratureMasterViewModel();
                BindingContext = ViewModel;
            }
            catch (Exception ex)
            {
                ex.HandleException("Error");
            }
        }

        private void LV_ItemAppearing(object sender, EventArgs e)
        {
        
            // Only every second appearing cell gets the CALSAVIK10 background; the flag flips on
            // each appearance, so the shading follows the order in which cells appear.
            if (isRowEven)
            {
                var view = ((ViewCell)sender).View;
                if (view != null)
                    view.BackgroundColor = (Color)Application.Current.Resources["CALSAVIK10"];
            }

            isRowEven = !isRowEven;
        }

        void Handle_GroupItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            lstGroups.SelectedItem = null;
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
           
        }
        private void lstGroups_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // This also runs when btnPDF_Clicked sets the selection, so both paths reach
            // subscribers in the same way.
            LiteratureItemSelected?.Invoke(this, (LiteratureItem)lstGroups.SelectedItem);

        }

        private void btnPDF_Clicked(object sender, EventArgs e)
        {
            var bTn = (Button)sender;
            var dataItem = (LiteratureItem)bTn.BindingContext;
            // The button's item is selected only if one of the view model's subgroups holds it, as
            // compared with ==.
            foreach (var subGroup in ViewModel.SubGroups)
                foreach (var item in subGroup)
                    if (item == dataItem)
                    {
                        lstGroups.SelectedItem = dataItem;
                        break;
                    }
        }
    }
}
