using solsaFen;
using designIT7.CustomControls;
using designIT7.Helpers;
using designIT7.Models;
using designIT7.ViewModels;
using designIT7.Views.Settings;
using WinRT;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

#if ANDROID
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.AppCompat;
#endif

namespace designIT7.Views
{
    public class TabbedUserProductPage : TabbedPage
    {
        List<calsavikCS_Product> mProducts = new List<calsavikCS_Product>();

        public TabbedUserProductPage(designITNavigationPage.eBackButtonStyle backbuttonstyle, string clientpreference, calsavikCS_Analysis TheAnalysis)
        {

            this.BackgroundColor = Colors.Purple;
            List<calsavikCS_Product> TheProducts = new List<calsavikCS_Product>();
            bool blnClient = false;
            this.Title = "Product customisation";
            this.BarTextColor = Colors.Black;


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

            string strGroup = "";
            Dictionary<string, List<calsavikCS_Product>> DicProducts = new Dictionary<string, List<calsavikCS_Product>>();
            List<calsavikCS_Product> NextProducts = new List<calsavikCS_Product>();

            foreach (calsavikCS_Product Prod in mProducts)
            {
                if (Prod.DisplayInMenu && (Prod.UserSelectionOption != calsavikCS_Product.userselectionoption.nochoice || Prod.UserSelectsSD || Prod.UserSelectsTD))
                {
                    if (Prod.MenuGroup != strGroup && NextProducts.Count  >0)
                    {
                        if (DicProducts.TryGetValue(strGroup, out List<calsavikCS_Product> ExistingProducts))
                            ExistingProducts.AddRange(NextProducts);
                        else
                            DicProducts.Add(strGroup, NextProducts);
                        NextProducts = new List<calsavikCS_Product>();
                    }
                    NextProducts.Add(Prod);
                    strGroup = Prod.MenuGroup;
                }
            }
            if (DicProducts.TryGetValue(strGroup, out List<calsavikCS_Product> LastProducts))
                LastProducts.AddRange(NextProducts);
            else
                DicProducts.Add(strGroup, NextProducts);

            foreach (KeyValuePair<string, List<calsavikCS_Product>> kvp in DicProducts)
            {
                this.Children.Add(new UserProductPage(kvp.Key, kvp.Value));
            }

        }

        protected override bool OnBackButtonPressed()
        {
            foreach (Page page in this.Children)
            {
                if (page is ContentPage Contentpage)
                {
                    Contentpage.Navigation.PopAsync();
                    break;
                }
            }

            return true;
        }

        protected override void OnDisappearing()
        {
            AvailProdColl TheAvailColl = new AvailProdColl();
            

            base.OnDisappearing();

            foreach ( UserProductPage page in this.Children)
            {
                foreach (UserProductView view in  page.UserProductViews)
                {
                    TheAvailColl.Add(view.ViewModel.GetUpdatedAvailProd());
                }
            }
            TheAvailColl.SaveList(DITSettings.CountryEnum);
        }
    }
}
