/*
 * Shows a floor-load popup bound to a CommercialFloorLoadViewModel: each of the view model's three
 * events (Accepted, fifityValue, hundredValue) closes the popup with the view model's
 * CommercialLoad as its result. The Custom button enables the entry row, and each text change
 * copies the entry into the view model.
 */
using CommunityToolkit.Maui.Views;
using designIT7.ViewModels;

namespace designIT7.Views.Popups;

public partial class FLWpopup : Popup
{
    private CommercialFloorLoadViewModel ViewModel;
    public EventHandler<string> UpdateMainPage;
    public FLWpopup(string defaultvalue)
    {
        InitializeComponent();
        ViewModel = new CommercialFloorLoadViewModel(defaultvalue, false);
        BindingContext = ViewModel;
        ViewModel.Accepted += btnAccept_Clicked_1;
        ViewModel.fifityValue += btnfifty_Clicked;
        ViewModel.hundredValue += btnhundred_Clicked;

        Size = new Size(600, 300);
    }
    private async void btnAccept_Clicked_1(object sender, string e)
    {
        // CloseAsync hands CommercialLoad back as the popup's result to whoever awaits it.
        await CloseAsync(ViewModel.CommercialLoad);
        this.Close();
    }
    private async void btnfifty_Clicked(object sender, string e)
    {
        await CloseAsync(ViewModel.CommercialLoad);
        this.Close();
    }
    private async void btnhundred_Clicked(object sender, string e)
    {
        await CloseAsync(ViewModel.CommercialLoad);
        this.Close();
    }

    private void Custom_Clicked(object sender, EventArgs e)
    {
        horizontalSL.IsEnabled = true;
    }

    private void calsavikLabelNumericEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        ViewModel.CommercialLoad = txtDL.Text;
        // The entry's text reaches CommercialLoad even when invalid, but Accept stays disabled
        // until IsValid passes.
        btnAccept.IsEnabled = txtDL.IsValid();
    }
}
