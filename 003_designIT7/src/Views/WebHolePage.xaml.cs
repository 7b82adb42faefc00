/*
 * Hosts the phone web-hole view for a member calculator as a full navigation page rather than a
 * popup. The constructor builds the view from the view model, member, image bytes and openings
 * flag, and wires its two events. Both events pop this page from the main page's navigation stack.
 */
using CommunityToolkit.Maui.Views;
using solsaFen.Members;
using designIT7.ViewModels;
using solsaFen;
using designIT7.Views.Calculators;


namespace designIT7.Views;

public partial class WebHolePage : ContentPage
{
    public WebHolePage(calsavikCS_MemberCalculator member, ScreenViewModel viewmodel, byte[] img, bool calcwithopenings)
    {
        InitializeComponent();
        var we = new PhoneWebHoleView(viewmodel, member, img, calcwithopenings)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,

        };
        we.MemberAdded += MemberAdded;
        // Closing and adding a member end the same way, so the page itself reports no result to
        // whoever pushed it.
        we.ClosePopUp += ClosePage;
        stckMain.Children.Add(we);
    }

    private async void ClosePage(object? sender, EventArgs e)
    {
        await Application.Current.MainPage.Navigation.PopAsync();
    }

    /// <summary>
    /// async void because it is an event handler.
    /// </summary>
    private async void MemberAdded(object? sender, EventArgs e)
    {
        await Application.Current.MainPage.Navigation.PopAsync();
    }
}
