/*
 * Shows one tab titled with a product group, stacking a UserProductView for each given product and
 * keeping those views listed so the owning tabbed page can read each view's edited values on
 * leaving.
 */
using designIT7.CustomControls;
using designIT7.Views.Settings;
using WinRT;

namespace designIT7.Views;

public partial class UserProductPage : ContentPage
{
    public List<UserProductView> UserProductViews;

    public UserProductPage(string productgroup, List<solsaFen.calsavikCS_Product> Products)
    {
        UserProductViews = new List<UserProductView>();

        Title = productgroup;

        InitializeComponent();
        foreach (solsaFen.calsavikCS_Product prod in Products)
        {
            UserProductView view = new UserProductView(prod)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 150
            };
            // The tabbed page's OnDisappearing walks this list, not the layout, to save settings.
            UserProductViews.Add(view);
            stckMain.Children.Add(view);
        }
    }
}
