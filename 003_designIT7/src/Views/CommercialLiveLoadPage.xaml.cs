/*
 * Wraps the input field's value in a view model bound to the page, loads a drawing sized to the
 * view each time the page appears, and on acceptance passes the accepted string to UpdateMainPage
 * before popping itself.
 */
using galriTia;
using designIT7.ViewModels;

namespace designIT7.Views;

public partial class CommercialLiveLoadPage : ContentPage
{
    private CommercialFloorLoadViewModel ViewModel;
    public EventHandler<string> UpdateMainPage;

    public CommercialLiveLoadPage(calsavikSCR_InputFieldLabelAndCommand chhfld)
    {
        this.InitializeComponent();
        this.ViewModel = new CommercialFloorLoadViewModel(chhfld.Value, true);
        this.BindingContext = ViewModel;
        this.ViewModel.Accepted += AcceptPressed;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        svgView.SetItem("commercialfloorliveload.html",
            new Size(this.svgView.Width, this.svgView.Height));
    }

    private async void AcceptPressed(object? sender, string e)
    {
        // A handler must be attached to UpdateMainPage before acceptance, since it is invoked
        // directly without a null check.
        UpdateMainPage(this, e); // fire event
        await Navigation.PopAsync();
    }
}
