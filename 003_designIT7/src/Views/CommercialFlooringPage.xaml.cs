/*
 * Shows a commercial flooring view model built from the given input field and the dead load, live
 * load and joist spacing strings; when that view model raises Accepted, its args go to
 * UpdateMainPage and the page closes.
 */
using galriTia;
using designIT7.Models;
using designIT7.ViewModels;

namespace designIT7.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CommercialFlooringPage : ContentPage
{
    public EventHandler<CommercialFlooringEventArgs>? UpdateMainPage;
    
    private CommercialFlooringViewModel ViewModel;
    
    public CommercialFlooringPage(calsavikSCR_InputFieldLabelAndCommand chhfld, string DeadLoad, string LiveLoad, string JoistSpacing)
    {
        InitializeComponent();
        ViewModel = new CommercialFlooringViewModel(chhfld, DeadLoad, LiveLoad, JoistSpacing);
        
        BindingContext = ViewModel;
        ViewModel.Accepted += AcceptPressed;
    }

    private async void AcceptPressed(object sender, CommercialFlooringEventArgs e)
    {
        // Listeners are notified before the page is popped; if none are attached, the args are
        // dropped but the page still closes.
        UpdateMainPage?.Invoke(this, e);
        await Navigation.PopAsync();
    }
}
