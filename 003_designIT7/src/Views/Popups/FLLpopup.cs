/*
 * Shows a popup, bound to a CommercialFloorLoadViewModel built from the default value, with a
 * scrolling information view for "FLL" in row 1 of mainGrid. When the view model raises Accepted,
 * the popup closes with the view model's CommercialLoad; Button_Clicked closes it with an empty
 * string.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using designIT7.ViewModels;
using designIT7.Views.MenuPages;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Inputs;
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui;

namespace designIT7.Views.Popups
{
    public partial class FLLpopup : Popup
    {
        CommercialFloorLoadViewModel ViewModel;

        public EventHandler<string> UpdateMainPage;

        public FLLpopup(string defaultvalue, double parentwidth, double parentheight)
        {
            // For example, a 400 by 800 parent gives a 400 by 600 popup.
            Size = new Size(parentwidth, parentheight * 0.75);

            // This must run before mainGrid is used below, because it creates the XAML-named
            // elements.
            InitializeComponent();

            ViewModel = new CommercialFloorLoadViewModel(defaultvalue, true);
            BindingContext = ViewModel;
            ViewModel.Accepted += calsavikButton_Clicked;

            var samples = new List<string>();
            samples.Add("FLL");
            var extraInfo = new InformationView(samples, "", "", "") { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            ScrollView scrollView = new ScrollView() { Content = extraInfo, BackgroundColor = Colors.White, VerticalScrollBarVisibility = ScrollBarVisibility.Always };
            mainGrid.Add(scrollView, 0, 1);


        }


        private async void calsavikButton_Clicked(object sender, string e)
        {
            // The caller awaiting the popup receives this value as its result.
            await CloseAsync(ViewModel.CommercialLoad);
        }




        private async void Button_Clicked(object sender, EventArgs e)
        {
            // The caller gets an empty string instead of a load.
            await CloseAsync("");
        }
    }
}
