/*
 * Sets up the application at start-up: it registers the component licence, loads one per-device
 * style set, forces the light theme and picks the first page from the saved country and the device
 * type. On sleep, the lifecycle handlers stamp DITSettings.LastAgreeDate. On a resume more than
 * eight hours later, they ask again for licence agreement and may exit the process. CreateWindow
 * restores the window size and position from a comma-separated "sizesettings" preference, which
 * Window_Destroying writes back when the window goes away. Most methods pass exceptions to
 * Globals.HandleException rather than letting them escape.
 */
using System;
using designIT7.Views;
using designIT7.Views.MenuPagesPhone;
using designIT7.Helpers;
using Syncfusion.Licensing;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Views;
using SkiaSharp;
using System.Diagnostics;
using designIT7.CustomControls;
using CommunityToolkit.Maui;
using designIT7;
namespace designIT7;

public partial class App : Application
{

    private const int defaultTimespan = 1;

    private static Stopwatch stopWatch = new Stopwatch();

    public App()
    {
        try
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
                // Stamping the time at construction makes the eight-hour check in OnResume count
                // from this launch.
                DITSettings.LastAgreeDate = DateTime.Now;
                InitializeComponent();
                Globals.TheApp = this;
                // Runs after InitializeComponent, so the XAML-declared members exist before style
                // entries are added.
                LoadStyles();
                Current.UserAppTheme = AppTheme.Light;
                ShowMenuPage();
        }
        catch (Exception ex)
        {

            Globals.HandleException(ex, "App");
        }

    }

    public static void ShowLicencePage ()
    {
        try
        {

            // Replaces the whole navigation stack with a new navigation page rooted at the licence
            // page, passing false; OnResume instead pushes the same page type modally with true.
            var navPage = new designITNavigationPage(new DITLicencePage(false));

            Current.MainPage = navPage;

        }
        catch (Exception ex)
        {

            Globals.HandleException(ex, "ShowLicencePage");
        }
    }

    protected override void OnSleep()
    {
        base.OnSleep();
        // Records when the app left the foreground, so OnResume measures the hours spent in the
        // background.
        DITSettings.LastAgreeDate = DateTime.Now;
    }

    protected override async void OnResume()
    {
        base.OnResume();

        try
        {
            // For example, sleeping at 09:00 and resuming at 17:30 gives 8.5 hours and runs the
            // check, while resuming at 16:55 does nothing.
            if ((DateTime.Now - DITSettings.LastAgreeDate).TotalHours > 8)
            {

                // Small displays and the AUS country get the modal licence page and stop here; all
                // other cases get the popup whose result can end the process.
                if ((Globals.DeviceDisplayType == eDeviceType.SmallDisplay) || (DITSettings.CountryEnum == solsaFen.calsavikEnumCountry.AUS))
                {
                    var LicencePg = new DITLicencePage(true);
                    await MainPage.Navigation.PushModalAsync(LicencePg);

                    return; 
                }
                else
                {
                    var canRun = false;

                    // canRun is true only when a job is open and its system is CALSAVIKFireLime. A
                    // null job leaves it false.
                    if ((Globals.CurrentJobElement.CurrentJob != null))
                    {
                        if (Globals.CurrentJobElement.CurrentJob.WhichSystem == solsaFen.calsavikEnumSystem.CALSAVIKFireLime)
                        {
                            canRun = true;
                        }
                    }

                    var popupResult = await Application.Current.MainPage.ShowPopupAsync(new Views.MenuPages.LicencePopup(canRun, true));

                    // The popup cannot be dismissed by a tap outside, so it closes with the bool of
                    // the button pressed.
                    if (!(bool)popupResult)
                    { 
                        // A false result ends the process with exit code zero; true leaves the app
                        // on its current page.
                        Environment.Exit(0);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "Error");
        }
    }
    /// <summary>
    /// Replaces MainPage with a navigation page rooted at the phone root page, using no back-button
    /// style.
    /// </summary>
    public static void ShowPhoneMainPg()
    {
        var navPage = new designITNavigationPage(new PhoneRootPage(designITNavigationPage.eBackButtonStyle.None, true, true));

        Current.MainPage = navPage;

    }

    /// <summary>
    /// Chooses the first page. On WinUI, MacCatalyst and macOS, a missing country is treated as
    /// first use: the wind-class and region settings are cleared, the country defaults to "New
    /// Zealand", and the root page is told so.
    /// </summary>
    public static async void ShowMenuPage()
    {
        try
        {

            if ((Globals.DevicePlatform == DevicePlatform.WinUI) || (Globals.DevicePlatform == DevicePlatform.MacCatalyst) || (Globals.DevicePlatform == DevicePlatform.macOS))
            {
                // Read before the country is defaulted below, since afterwards the check would
                // always be false.
                bool ftu = string.IsNullOrEmpty(DITSettings.Country);
                if (string.IsNullOrEmpty(DITSettings.Country))
                {
                    DITSettings.ProjectWindClassAUS = "";
                    DITSettings.ProjectWindClassNZ = "";
                    DITSettings.ProjectRegion = "";
                    DITSettings.Country = "New Zealand";
                }

                var navPage = new designITNavigationPage(new Views.MenuPages.FullVersionRootPage(true, ftu));
                Current.MainPage = navPage;

            }
            else
            {

                // On other platforms, a missing country clears the same settings but shows
                // SelectCountryPage directly as MainPage, without a navigation page.
                if (string.IsNullOrEmpty(DITSettings.Country))
                {
                    DITSettings.ProjectWindClassAUS = "";
                    DITSettings.ProjectWindClassNZ = "";
                    DITSettings.ProjectRegion = "";
                    var SelectCountryPg = new Views.MenuPages.SelectCountryPage();

                    Current.MainPage = SelectCountryPg;
                }
                else
                {
                    // With a country already set, small displays start at the licence page and
                    // larger ones at the full version root page.
                    if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
                    {
                        ShowLicencePage();
                    }
                    else
                    {
                        var navPage = new designITNavigationPage(new Views.MenuPages.FullVersionRootPage(true));
                        Current.MainPage = navPage;

                    }
                }
            }


        }
        catch (Exception ex)
        {


            Globals.HandleException(ex, "ShowMenuPage");
        }

    }

    /// <summary>
    /// Copies exactly one style set into the dictionary, chosen by Globals.DeviceDisplayDetail: Mac
    /// first, then Desktop, then Tablet, and GeneralDeviceStyle for anything else. Each branch
    /// returns, so sets never mix.
    /// </summary>
    private void LoadStyles()
    {
        try
        {

            if (Globals.DeviceDisplayDetail == eDeviceDetail.Mac)
            {
                foreach (var item in MacDeviceStyle.SharedInstance)
                {
                    dictionary.Add(item.Key, item.Value);
                }
                return;
            }

            if (Globals.DeviceDisplayDetail == eDeviceDetail.Desktop)
            {
                foreach (var item in DeskTopDeviceStyle.SharedInstance)
                {
                    dictionary.Add(item.Key, item.Value);
                }
                return;
            }

            if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet)
            {
                foreach (var item in TabletDeviceStyle.SharedInstance)
                {
                    dictionary.Add(item.Key, item.Value);
                }
                return;
            }

            foreach (var item in GeneralDeviceStyle.SharedInstance)
            {
                dictionary.Add(item.Key, item.Value);
            }


        }
        catch (Exception ex)
        {

            Globals.HandleException(ex, "LoadStyles");
        }
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        try
        {
            var window = base.CreateWindow(activationState);

            window.Stopped += (s, e) =>
            {
            };

            var displayInfo = DeviceDisplay.Current.MainDisplayInfo;

            // The saved value has the "W,H,X,Y" form that Window_Destroying writes; when it is
            // empty, the window keeps whatever size the platform gives it.
            string booksJson =
                       Preferences.Get("sizesettings", "");

            // These starting values only reach the window inside the saved-settings branch below.
            double W = 1140;
            double H = 900;
            double Ypos = 0;
            double Xpos = 0;

            if (!string.IsNullOrEmpty(booksJson))
            {
                string[] settings = booksJson.Split(',');
                double value;
                // A part that fails to parse leaves value at 0, and the int casts truncate width
                // and height to whole numbers.
                double.TryParse(settings[0], out value);

                W = (int)value;

                double.TryParse(settings[1], out value);

                H = (int)value;

                double.TryParse(settings[2], out value);
                Xpos = value;

                double.TryParse(settings[3], out value);

                Ypos = value;

                // Screen size in device-independent units: 2560x1440 pixels at density 2 gives
                // 1280x720.
                var tWidth = displayInfo.Width / displayInfo.Density;

                var tHeight = displayInfo.Height / displayInfo.Density;

                // When the saved size fits, it is raised to at least 1200x900, and a position that
                // is negative or past the screen edge is recentred. For example, on a 1920x1080
                // screen a saved "1000,600,-5,-5" becomes 1200x900 at (360,90).
                if ((W < tWidth) && (H < tHeight))
                {
                    if (W < 1200)
                    {
                        W = 1200;
                    }

                    if (H < 900)
                    {
                        H = 900;
                    }

                    if ((Ypos > tHeight) || (Ypos < 0))
                    {
                        Ypos = ((tHeight - H) / 2);
                    }


                    if ((Xpos < 0) || (Xpos > tWidth))
                    {
                        Xpos = ((tWidth - W) / 2);
                    }


                }
                else
                {

                    if (W > tWidth)
                    {
                        W = tWidth;
                    }

                    if (H > tHeight)
                    {
                        H = tHeight;
                    }

                    Xpos = ((tWidth - W) / 2);

                    Ypos = ((tHeight - H) / 2);
                }

                window.Width = W;
                window.Height = H;
                window.X = Xpos;
                window.Y = Ypos;
            }

            // Each window created here saves its own final bounds when it is destroyed.
            window.Destroying += Window_Destroying;

            return window;
        }
        catch (Exception ex)
        {

            Globals.HandleException(ex, "CreateWindow");
            // On failure, null is returned in place of a window.
            return null;
        }
    }

    private async void Window_Destroying(object sender, EventArgs e)
    {

        // Writes the four values in the same order CreateWindow reads them back on the next
        // launch.
        String settings = ((Window)sender).Width.ToString() + "," + ((Window)sender).Height.ToString() + "," + ((Window)sender).X.ToString() + "," + ((Window)sender).Y.ToString();
        Preferences.Set("sizesettings", settings);
    }


}
