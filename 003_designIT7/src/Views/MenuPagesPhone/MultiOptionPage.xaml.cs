using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using designIT7.CustomControls;
using BrileVik_MAUI;
using designIT7.Models;
using designIT7.ViewModels;
using designIT7.Views.InstallationNotes;

namespace designIT7.Views.MenuPagesPhone
{
    /// <summary>
    /// Phone menu page whose buttons each open a sizing screen, using the button's Tag as the
    /// screen key.
    /// </summary>
    public class MultiOptionPage : BaseContentPage
    {
        private Dictionary<string, string> mOptions;
        private StackLayout stck;

        private async void ButtonClicked(object Sender, EventArgs e)
        {
            DITMenuItem m = new DITMenuItem();
            // The cast throws if the sender is not a calsavikButton, and an empty or unknown Tag
            // goes on as the screen key.
            m.Screen = ((calsavikButton)Sender).Tag;
            // Reads CurrentJob without a null check, unlike RafterClicked, so a null current job
            // throws here.
            await Navigation.PushAsync(new SimpleContentPage(solsaFen.calsavikEnumSystem.Light_Timber_Framing, Globals.CurrentJobElement.CurrentJob.SupplierPreference, m, designITNavigationPage.eBackButtonStyle.Back, ""));
        }


    }
}
