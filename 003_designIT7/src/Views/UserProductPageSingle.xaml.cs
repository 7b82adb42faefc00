using solsaFen;
using designIT7.CustomControls;
using designIT7.Models;
using designIT7.ViewModels;
using designIT7.Views.Settings;
using System.Collections.Generic;
using WinRT;

#if ANDROID
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.AppCompat;
#endif

namespace designIT7.Views;

public partial class UserProductPageSingle : ContentPage
{
    public UserProductViewModel ViewModel;
    List<calsavikCS_Product> mProducts = new List<calsavikCS_Product>();
    UserProductView mProdView;
    AvailProdColl mProdColl = new AvailProdColl();

    public UserProductPageSingle(designITNavigationPage.eBackButtonStyle backbuttonstyle, string clientpreference, calsavikCS_Analysis TheAnalysis)
    {
        Title = "Product customisation";

        InitializeComponent();

        List<calsavikCS_Product> TheProducts = new List<calsavikCS_Product>();
        bool blnClient = false;

        mProdColl = AvailProdColl.BuildList(Globals.CurrentJobElement.CurrentCountry);

        foreach (calsavikCS_Product prod in TheAnalysis.ProductCollection.ProductsForPreferences())
        {
            if (!string.IsNullOrEmpty(prod.ForClient))
            {
                if (!string.IsNullOrEmpty(clientpreference) && string.Equals(prod.ForClient, clientpreference, StringComparison.OrdinalIgnoreCase))
                {
                    prod.MenuGroup = "EWP's";
                    blnClient = true;
                }
                if (blnClient == true && string.Equals(prod.ForClient, clientpreference, StringComparison.OrdinalIgnoreCase) && !mProducts.Contains(prod))
                {
                    mProducts.Add(prod);
                }
            }
        }

        foreach (calsavikCS_Product prod in TheAnalysis.ProductCollection.ProductsForPreferences())
        {
            if (string.IsNullOrEmpty(prod.ForClient))
            {
                mProducts.Add(prod);
            }
        }


        foreach (calsavikCS_Product prod in mProducts)
        {
            cmbProduct.Items.Add(prod.ProductDescription);
        }
        cmbProduct.SelectedIndex = 0;
    }

    void ProductChanged(object sender, EventArgs e)
    {
        if (mProdView != null)
        {
            AvailProd prod = mProdView.ViewModel.GetUpdatedAvailProd();
            mProdColl.UpdateItem(prod);
        }

        stckView.Children.Clear();

        calsavikCS_Product prod1 = mProducts[cmbProduct.SelectedIndex];

        mProdView = new UserProductView(prod1)

        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        stckView.Children.Add(mProdView);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        AvailProd prod = mProdView.ViewModel.GetUpdatedAvailProd();
        mProdColl.UpdateItem(prod);

        mProdColl.SaveList(Helpers.DITSettings.CountryEnum);

    }
}
