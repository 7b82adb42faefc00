/*
 * Builds the phone main menu and sends each tap to the right calculator, list or information page.
 * When the page is created as the main menu, the constructor first replaces the global job with an
 * empty one, loads country data and resets the analysis, all before the XAML is built. The menu
 * buttons are built in OnSizeAllocated, not in the constructor, and only when the page size
 * changes. Buttons for menus the page knows open fixed option lists, and buttons for other menus
 * open a list made from the menu data. Most handlers wrap their navigation in try/catch and pass
 * failures to Globals.HandleException.
 */
using System;
using System.Collections.Generic;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

using designIT7.Views.ProjectPages;
using designIT7.Models;
using designIT7.ViewModels;
using designIT7.Views.InstallationNotes;

using Newtonsoft.Json;
using solsaFen;
using BrileVik_MAUI;
using designIT7.CustomControls;
using static designIT7.CustomControls.designITNavigationPage;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Platform;
using designIT7.Views.MenuPages;


namespace designIT7.Views.MenuPagesPhone
{
    public partial class PhoneRootPage : BaseContentPage
    {
        /// <summary>
        /// Last allocated size, used by OnSizeAllocated to skip rebuilding for a repeated size;
        /// starting at 0 means the first non-zero allocation always builds the menu.
        /// </summary>
        double width = 0;
        double height = 0;
        /// <summary>
        /// mMainMenu keeps the constructor's isMainMenu flag; mAfterLoad becomes true once
        /// OnAppearing has run.
        /// </summary>
        bool mMainMenu = false;
        bool mAfterLoad = false;
     
        public PhoneRootPage(designITNavigationPage.eBackButtonStyle backbuttonstyle, bool ShowLicence, bool isMainMenu = true) : base(backbuttonstyle)
        {

            // As main menu, any open project is dropped: the global job becomes a new JobElement
            // with an empty file name, and data is loaded for the current country before the
            // analysis is reset for that country and region.
            if (isMainMenu)
            {
                Globals.CurrentJobElement = new JobElement();
                Globals.CurrentJobElement.FullFileName = "";
                Globals.LoadPCLs(designIT7.Helpers.DITSettings.CountryEnum);
                // The region defaults are created only when the country string is exactly
                // "Australia".
                if (Helpers.DITSettings.Country == "Australia")
                {
                    Models.AvailProdColl.CreateAUSDefaults(Helpers.DITSettings.ProjectRegion);
                }

                Globals.ResetAnalysis(Helpers.DITSettings.CountryEnum, Helpers.DITSettings.ProjectRegionObject);
            }

            ShowLogo = true;
            ShowProject = true;
            mMainMenu = isMainMenu;

            // Creates the XAML elements, such as BackImg and StackMenu, that OnSizeAllocated later
            // fills.
            InitializeComponent();

            Title = Models.Constants.designITPhone_Title;
    

        }

        protected override async void OnAppearing()
        {
           // Runs on every appearance, including a return from a pushed page, so the icons are
           // refreshed each time the menu comes back into view.
           base.OnAppearing();
            ReloadIcons();
            mAfterLoad = true;
        }


    
     
       

        /// <summary>
        /// The menu is built again only when the size changes (rotation): a button for each menu of
        /// the screen data (its sub-menu lists the calculator screens), then the project,
        /// information and settings buttons.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // For example, a turn from 400x800 to 800x400 rebuilds the menu, but a second 800x400
            // call returns here, so the grid and its handlers are not built twice.
            if (this.width == width && this.height == height)
            {
                return;
            }
            this.width = width;
            this.height = height;
            // A square page (width equal to height) gets the portrait image.
            BackImg.Source = width > height ? "mnuimg_land.png" : "mnuimg_port.png";
            // Menu texts are matched against these keys exactly, case included; a text that is not
            // here gets a generic sub-menu built from its own items.
            Dictionary<string, EventHandler> menuHandlers = new Dictionary<string, EventHandler>
            {
                { "Floor Joists", FloorJoistClicked }, { "Joist holes", WebHoleCalculator }, { "Deck Joists", DeckJoistClicked },
                { "Bearers", BearerClicked }, { "Lintels", LintelClicked }, { "Rafters", RafterClicked }
            };
            // Each top-level menu group t uses colors[t % 5], so groups 0 and 5 both get
            // CALSAVIK66, while the fixed buttons below use CALSAVIK80.
            string[] colors = { "CALSAVIK66", "CALSAVIK60", "CALSAVIK53", "CALSAVIK45", "CALSAVIK38" };
            Grid grid = new Grid() { RowSpacing = 1 };
            int row = 0;
            // CreateMenuItem raises row by one, so the button goes in row - 1, the row just added:
            // the first call moves row from 0 to 1 and places the button in row 0.
            void Add(string text, string clr, EventHandler clicked)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Button btn = CreateMenuItem(text, "", clr, ref row);
                btn.Clicked += clicked;
                grid.Add(btn, 0, row - 1);
            }
            for (int t = 0; t < Globals.Menus.SubMenu.Count; t++)
            {
                foreach (galriTia.calsavikSCRColl_Menu menu in Globals.Menus.SubMenu[t].SubMenu)
                {
                    if (!menuHandlers.TryGetValue(menu.MenuText, out EventHandler clicked))
                    {
                        // The lambda keeps this iteration's menu, so each generic button opens its
                        // own items; the ScreenID-to-Text dictionary is only built on tap, and a
                        // repeated ScreenID makes ToDictionary throw at that point.
                        clicked = async (s, e) => await Navigation.PushAsync(new SubMenuPage(menu.MenuText, menu.MenuItems.ToDictionary(i => i.ScreenID, i => i.Text), eBackButtonStyle.Back));
                    }
                    Add(menu.MenuText, colors[t % colors.Length], clicked);
                }
            }
            // These buttons always come after the data-driven menus, in this order, whatever the
            // menu data holds.
            Add("Open Project", "CALSAVIK80", OpenProjectClicked);
            Add("Installation Details", "CALSAVIK80", ShowDetailsClicked);
            Add("Literature", "CALSAVIK80", ShowLiteraturePage);
            Add("Health and Safety", "CALSAVIK80", HealthAndSafetyClicked);
            Add("Storage and Handling", "CALSAVIK80", StorageHandlingClicked);
            Add("Environmental Statement", "CALSAVIK80", EnvironmentStmt);
            Add("Settings", "CALSAVIK80", SettingsClicked);
            // Clearing first makes a rebuild replace the old grid instead of stacking a second
            // menu under it.
            StackMenu.Children.Clear();
            StackMenu.Children.Add(grid);
        }

        /// <summary>
        /// Styles a full-width bold button from the colour resource named by clr, with white-style
        /// text from CALSAVIK100, and raises the caller's row counter so that Add can place it in
        /// the row it just added.
        /// </summary>
        private Button CreateMenuItem(string text, string img, string clr, ref int rowcntr)
        {
            Button btn = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Text = text
               
            };

            btn.BackgroundColor = (Application.Current.Resources[clr] as Color);
            btn.BorderColor = (Application.Current.Resources[clr] as Color);
            btn.FontSize = Device.GetNamedSize(NamedSize.Medium, (typeof(Button)));
            btn.FontAttributes = FontAttributes.Bold;
            btn.TextColor = (Application.Current.Resources["CALSAVIK100"] as Color);
            rowcntr++;
            return btn;
        }
       
        /// <summary>
        /// The carbon statement is shown by hosting CarbonView in a bare BaseContentPage pushed on
        /// the application's main page; the view's CloseCarbon event pops it again.
        /// </summary>
        private async void EnvironmentStmt(object Sender, EventArgs e)
        {
            BaseContentPage bp = new BaseContentPage();
            CarbonView cv = new CarbonView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            cv.CloseCarbon += CloseCarbon;
            bp.Content = cv;
            await Application.Current.MainPage.Navigation.PushAsync(bp);
        }

        /// <summary>
        /// Pops whatever page is on top of the main page's stack, which is the carbon page while
        /// CarbonView is showing.
        /// </summary>
        private async void CloseCarbon(object sender, System.EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        private async void ShowLiteraturePage(object Sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new Literature.LiteraturePage());

            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "ShowLiteraturePage");
            }
        }

        /// <summary>
        /// PushAsync finishes once the open-project page is shown, so ReloadIcons runs then;
        /// OnAppearing reloads them again when the user comes back.
        /// </summary>
        private async void OpenProjectClicked(object Sender, EventArgs e)
        {
            try
            {
                PhoneProjectNew OpenPage = new PhoneProjectNew(designITNavigationPage.eBackButtonStyle.Back, ProjectMode.Open);
               
                await Navigation.PushAsync(OpenPage);
                ReloadIcons();
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "OpenProjectClicked");
            }
        }


        private void OpenProjectsPage_FileOpened(object? sender, EventArgs e)
        {
        }
        
        /// <summary>
        /// Keys are calculator screen IDs and values are the option captions; FLOORJOIST_HOLES is
        /// also offered from the floor joist list. Dictionary.Add would throw on a repeated key, so
        /// the keys in each of these lists must stay distinct.
        /// </summary>
        private async void WebHoleCalculator(object Sender, EventArgs e)
        {
            try
            {
                Dictionary<string, string> mOptions = new Dictionary<string, string>();
                mOptions.Add("FLOORJOIST_SIMPLEHOLES", "Simple web hole location calculator");
                mOptions.Add("FLOORJOIST_HOLES", "Joist and hole calculator");
                await Navigation.PushAsync(new SubMenuPage("Joist holes", mOptions, designITNavigationPage.eBackButtonStyle.Back));

            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "WebHoleCalculator");
            }
        }

        private async void ShowDetailsClicked(object Sender, EventArgs e)
        {
            try
            {
                // Pushes on the application's main page navigation rather than this page's, with
                // the details page starting on the Houses display.
                await Application.Current.MainPage.Navigation.PushAsync(new DetailsPage(DetailsPageViewModel.calsavikStartUpDisplay.Houses, eBackButtonStyle.Back));
        }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "ShowDetailsClicked");
            }
        }
    
        private async void FloorJoistClicked(object Sender, EventArgs e)
        {
            try
            {
                Dictionary<string, string> mOptions = new Dictionary<string, string>();
                mOptions.Add("FLOORJOISTNOLOAD", "Supporting floor loads only");
                mOptions.Add("FLOORJOISTPARALLELLB", "Supporting parallel load bearing walls over openings");
                mOptions.Add("FLOORJOIST_HOLES", "Joist and hole calculator");
                await Navigation.PushAsync(new SubMenuPage("Floor Joists", mOptions, designITNavigationPage.eBackButtonStyle.Back));
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "FloorJoistClicked");
            }
        }

        private async void DeckJoistClicked(object Sender, EventArgs e)
        {
            try
            {
                Dictionary<string, string> mOptions = new Dictionary<string, string>();
                mOptions.Add("DECKJOIST", "Deck or balcony joists - Supporting floor loads only");
                mOptions.Add("DECK_EDGE_JOISTS", "Deck or balcony edge joists - Supporting floor loads only");
                await Navigation.PushAsync(new SubMenuPage("Deck Joists", mOptions, designITNavigationPage.eBackButtonStyle.Back));
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "DeckJoistClicked");
            }
        }

        private async void BearerClicked(object Sender, EventArgs e)
        {
            try
            {
                Dictionary<string, string> mOptions = new Dictionary<string, string>();
                mOptions.Add("BEARERNOLOAD", "Supporting floor loads only - single or nail laminated sections");
                mOptions.Add("BEARERSINGLEUPPER", "Supporting single or upper storey external load bearing walls - single or nail laminated sections");
                await Navigation.PushAsync(new SubMenuPage("Bearers", mOptions, designITNavigationPage.eBackButtonStyle.Back));
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "BearerClicked");
            }
        }

        private async void LintelClicked(object Sender, EventArgs e)
        {
            try
            {
                Dictionary<string, string> mOptions = new Dictionary<string, string>();
                mOptions.Add("LINTEL", "In single or upper storey load bearing walls");
                mOptions.Add("LINTELLOADBEARING", "In lower storey load bearing walls");
                await Navigation.PushAsync(new SubMenuPage("Lintels", mOptions, designITNavigationPage.eBackButtonStyle.Back));
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "LintelClicked");
            }
        }

        private async void RafterClicked(object Sender, EventArgs e)
        {
            try
            {
                // Rafters skip any option list and open the RAFTER calculator directly; the
                // supplier stays empty when no job or current job is loaded.
                DITMenuItem mi = new DITMenuItem();
                mi.Screen = "RAFTER";
                string sSupplier = "";
                if ((Globals.CurrentJobElement != null) && (Globals.CurrentJobElement.CurrentJob != null))
                {
                    sSupplier = Globals.CurrentJobElement.CurrentJob.SupplierPreference;
                }
                SimpleContentPage cppage = new SimpleContentPage(calsavikEnumSystem.Light_Timber_Framing, sSupplier, mi, designITNavigationPage.eBackButtonStyle.Back, "Common Rafters");
                await Navigation.PushAsync(cppage);

            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "RafterClicked");
            }
        }

        private async void HealthAndSafetyClicked(object Sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new OHSPage(designITNavigationPage.eBackButtonStyle.Back));

            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "HealthAndSafetyClicked");
            }
        }

        private async void StorageHandlingClicked(object Sender, EventArgs e)
        {
            try
            {
                StorageHandlingPage pg = new StorageHandlingPage(designITNavigationPage.eBackButtonStyle.Back);
                await Navigation.PushAsync(pg);
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "StorageHandlingClicked");
            }
        }
        private async void SettingsClicked(object Sender, EventArgs e)
        {
            try
            {
                // With a current job, settings open only if CanChangeEnvironmentSettings allows
                // it, and otherwise a message is shown; with no current job they always open. A
                // null CurrentJobElement throws here and ends up in HandleException.
                if (Globals.CurrentJobElement.CurrentJob != null)
                {
                    if (Globals.CurrentJobElement.CurrentJob.CanChangeEnvironmentSettings())
                    {
                        await Navigation.PushAsync(new Views.Settings.Phone.PhoneSettingsPage(false));
                    }
                    else
                    {
                        Globals.MessageBox("The default project contains members that have been designed using current defaults. Please clear these members via the 'Manage Projects' function before changing default values.", "");
                    }
                }
                else
                {
                    await Navigation.PushAsync(new Views.Settings.Phone.PhoneSettingsPage(false));
                }

            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "SettingsClicked");
            }
        }
    }
}
