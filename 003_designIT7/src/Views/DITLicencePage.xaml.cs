/*
 * Shows the licence screen and, once the user agrees, either returns to a resumed session or sets
 * up country-dependent settings before moving on. A fresh start checks for a stored country and
 * wind class. If either is missing, it asks for the country, writes region, supplier and
 * wind-class defaults, resets the analysis and opens the phone settings page. Otherwise it loads
 * Australian data when needed and opens the main page. On resume it compares a remote version list
 * with the stored advert version, downloads the country's advert into the downloads folder when
 * they differ, and sets a global flag saying whether an advert can be shown.
 */
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls.PlatformConfiguration.WindowsSpecific;
using Application = Microsoft.Maui.Controls.Application;
using designIT7.ViewModels;
using designIT7.Helpers;
using designIT7.Models;
using Microsoft.Maui.Controls.Xaml;
using SkiaSharp;
using solsaFen;

namespace designIT7.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
[Microsoft.UI.Xaml.Data.Bindable]
public partial class DITLicencePage : BaseContentPage
{
    public LicenceViewModel ViewModel;

    public bool OnResume { get; set; }

	public DITLicencePage(bool onresume)
	{
        OnResume = onresume;

        InitializeComponent();

        // A resume keeps the job already held in Globals; only a fresh start replaces it with an
        // empty job that has an empty file name.
        if (!OnResume)
        {
            Globals.CurrentJobElement = new JobElement();
            Globals.CurrentJobElement.FullFileName = "";
        }
       
        ViewModel = new LicenceViewModel();
        BindingContext = ViewModel;

        imgLogo.Source = "designit_site_logo.png";

        // The page opens on the stacked licence view, and the web view starts hidden.
        stckLicence.IsVisible = true;
        wvLicence.IsVisible = false;
    }

    private void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
    {
        Globals.ShowLicence();
    }

    private async void OnAgreeClicked(object sender, EventArgs e)
    {
        try
        {
            // Disabled first so repeated taps can't start navigation twice. No path here turns it
            // back on, so after an exception the button stays disabled.
            btnAgree.IsEnabled = false;

            if (OnResume)
            {
                Globals.AddToLog("Licencepage", "OnResume");
                // Not awaited, so the advert check keeps running while the modal page is popped.
                SetAdvertCheckTask();
                await Application.Current.MainPage.Navigation.PopModalAsync();
                return;
            }

            // The defaults path runs when the country is empty, or when both wind classes are
            // empty; one stored wind class is enough to skip it.
            if (string.IsNullOrEmpty(DITSettings.Country) |
                (string.IsNullOrEmpty(DITSettings.ProjectWindClassAUS) &
                string.IsNullOrEmpty(DITSettings.ProjectWindClassNZ)))
            {
                Globals.AddToLog("Licencepage","NeedGetDefaultSettings");
                //in case we don't have a country or wind class let's go to settings
                string str1 = null;
                string str2 = null;
                // On macOS and Mac Catalyst the cancel and destruction slots also carry the two
                // country names; elsewhere they are null and only the two plain buttons appear.
                if (DeviceInfo.Platform == DevicePlatform.macOS | DeviceInfo.Platform == DevicePlatform.MacCatalyst)
                {
                    str1 = "Australia";
                    str2 = "New Zealand";
                }

                //Check country and get from user if not already set - this applies to app and OSX
                if (string.IsNullOrEmpty(DITSettings.Country))
                {
                    // Any result other than "Australia", including a dismissed sheet, selects New
                    // Zealand.
                    if (await Application.Current.MainPage.DisplayActionSheet("Please select the country as the basis for calculations", str1, str2, "Australia", "New Zealand") == "Australia")
                    {
                        DITSettings.Country = "Australia";
                    }
                    else
                    {
                        DITSettings.Country = "New Zealand";
                    }
                }

                // NZ gets an empty supplier preference and the "All" region; any other country
                // gets the Australian supplier default, region "VIC" and the Australian product
                // defaults for that region.
                if (DITSettings.CountryEnum == calsavikEnumCountry.NZ)
                {
                    DITSettings.SuppPref = "";
                    DITSettings.ProjectRegion = "All";
                }
                else
                {
                    DITSettings.SuppPref = "Meyer";
                    DITSettings.ProjectRegion = "VIC";
                    AvailProdColl.CreateAUSDefaults(DITSettings.ProjectRegion);
                }
                
                // Passes null for the region object, unlike the else branch below, which passes
                // DITSettings.ProjectRegionObject.
                Globals.ResetAnalysis(DITSettings.CountryEnum, null);

                // do as little in the settings pages as possible, page contents don't work as they haven't been loaded
                DITSettings.ProjectWindClassAUS = "N3";
                // Both wind classes get defaults before the settings page opens, so together with
                // the country set above the condition at the top of this branch is no longer met.
                DITSettings.ProjectWindClassNZ = "Medium";

                //set-up other settings defaults
                await Navigation.PushAsync(new designIT7.Views.Settings.Phone.PhoneSettingsPage(true));
            }
            else
            {
                Globals.AddToLog("Licencepage","Loading PCLs");
                // Australian data is loaded in metric only for Australia; New Zealand goes
                // straight to the analysis reset.
                if (DITSettings.Country == "Australia")
                {
                    Globals.LoadPCLs("Australia", calsavikEnumSystem.Metric);
                    AvailProdColl.CreateAUSDefaults(DITSettings.ProjectRegion);
                }
                Globals.ResetAnalysis(DITSettings.CountryEnum, DITSettings.ProjectRegionObject);
                App.ShowPhoneMainPg();
            }
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "Error");
        }
    }

    /// <summary>
    /// Applies the same defaults as the first-run path in OnAgreeClicked after popping a modal
    /// page. Here the product defaults are built for either country, using "All" for NZ. The
    /// settings page opens only in full-screen display.
    /// </summary>
    private async void CountrySelected(object sender, string country)
    {
        await this.Navigation.PopModalAsync();

        if (DITSettings.CountryEnum == calsavikEnumCountry.NZ)
        {
            DITSettings.SuppPref = "";
            DITSettings.ProjectRegion = "All";
        }
        else
        {
            DITSettings.SuppPref = "Meyer";
            DITSettings.ProjectRegion = "VIC";
        }
        AvailProdColl.CreateAUSDefaults(DITSettings.ProjectRegion);

        Globals.ResetAnalysis(DITSettings.CountryEnum, null);

        // do as little in teh settings pages as possible, page contents don't work as they haven't been loaded
        DITSettings.ProjectWindClassAUS = "N3";
        DITSettings.ProjectWindClassNZ = "Medium";

        if (Globals.DeviceDisplayType == DisplayType.FullScreen)
        {
            await Navigation.PushAsync(new designIT7.Views.Settings.FullScreenSettingsPage(true));
        }
    }

    /// <summary>
    /// A new remote version triggers a download; otherwise an advertisement.svg already in the
    /// downloads folder is enough to mark the advert ready. A failed download leaves
    /// ADVERT_READY_FOR_DISPLAY false or unchanged.
    /// </summary>
    private async void SetAdvertCheckTask()
    {
        var cts = new CancellationTokenSource();
        CancellationToken ct = cts.Token;

        DirectoryInfo dirinfo = Globals.GetDownloadsFolder();
        // The second argument true makes the client dispose the handler along with itself.
        HttpClient httpclient = new HttpClient(new designIT7.Helpers.BypassCacheHttpRequestHandler(), true);

        if (await DownLoadNewAdvert(ct, httpclient).ConfigureAwait(true))
        {
            if (await DownloadAdverts(ct, httpclient, dirinfo) == true)
            {
                Globals.ADVERT_READY_FOR_DISPLAY = true;
            }
        }
        else
        {
            if (File.Exists(Path.Combine(dirinfo.FullName, "advertisement.svg")))
            {
                Globals.ADVERT_READY_FOR_DISPLAY = true;
            }
            else
            {
                Globals.ADVERT_READY_FOR_DISPLAY = false;
            }
        }
    }

    /// <summary>
    /// Returns true only when CALSAVIKSoftwareAvailable reports true and the remote version for the
    /// current country differs from DITSettings.AdvertVersion; any exception gives false.
    /// </summary>
    private async Task<bool> DownLoadNewAdvert(CancellationToken ct, HttpClient httpclient)
    {
        try
        {
            Task<bool> t = Globals.CALSAVIKSoftwareAvailable(false);
            ct.ThrowIfCancellationRequested();
            if (await t)
            {
                ct.ThrowIfCancellationRequested();
                string filetocheck = Globals.GetResourceString("ADVERTURI") + "DITAdvert.ver";
                using (var response = await httpclient.GetAsync(filetocheck, HttpCompletionOption.ResponseHeadersRead))
                {
                    /*
                     AUS=31/07/2017,NZ=31/07/2017,
                     */
                    string WebVersion = "-1";
                    // The body is read without checking the status code, and an empty body means
                    // there is no new advert.
                    string sResult = await response.Content.ReadAsStringAsync();
                    ct.ThrowIfCancellationRequested();
                    if (!string.IsNullOrEmpty(sResult))
                    {
                        string sLocalVersion = DITSettings.AdvertVersion;
                        // The body is comma-separated KEY=value pairs. Example: "AUS=a,NZ=b," with
                        // country NZ gives WebVersion "b", and the empty piece after the last
                        // comma matches no key. If no key matches, "-1" is kept.
                        foreach (string str in sResult.Split(','))
                        {
                            string[] s = str.Split('=');
                            if ((s[0] == "AUS" && DITSettings.CountryEnum == calsavikEnumCountry.AUS) || (s[0] == "NZ" && DITSettings.CountryEnum == calsavikEnumCountry.NZ))
                            {
                                WebVersion = s[1];
                            }
                        }
                        // Any difference counts as new, not only a later value. The stored version
                        // is updated here, before DownloadAdvert has run.
                        if (WebVersion != sLocalVersion)
                        {
                            DITSettings.ShowAdvert = "yes";
                            DITSettings.AdvertVersion = WebVersion;
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        catch
        {
            return false;
        }
    }

    private async Task<bool> DownloadAdverts(CancellationToken ct, HttpClient httpclient, DirectoryInfo dirinfo)
    {
        try
        {
             return await DownloadAdvert(ct, httpclient, dirinfo);
       }
        catch (Exception)
        {
            return false;
        }

    }

    /// <summary>
    /// Fetches the country's SVG and saves it as advertisement.svg, the name SetAdvertCheckTask
    /// looks for. Any country other than AUS gets the NZ file.
    /// </summary>
    private async Task<bool> DownloadAdvert(CancellationToken ct, HttpClient httpclient, DirectoryInfo dirinfo)
    {
        try
        {
            string filetocheck = Globals.GetResourceString("ADVERTURI");
            string filename;
            if (DITSettings.CountryEnum == calsavikEnumCountry.AUS)
            {
                filename = "advertisement_aus.svg";
            }
            else
            {
                filename = "advertisement_nz.svg";
            }
            string targetfilename = "advertisement.svg";
            ct.ThrowIfCancellationRequested();
            using (var response = await httpclient.GetAsync(filetocheck + filename, HttpCompletionOption.ResponseHeadersRead))
            {
                string s = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    string fullname = Path.Combine(dirinfo.FullName, targetfilename);
                    // Deleting first matters because File.OpenWrite doesn't truncate an existing
                    // file, so a shorter advert would otherwise keep old bytes at its end.
                    File.Delete(fullname);
                    using (FileStream fs = File.OpenWrite(fullname))
                    {
                        using (StreamWriter newtask = new StreamWriter(fs))
                        {
                            newtask.Write(s);
                            newtask.Flush();
                            fs.Flush();
                            newtask.Close();
                            fs.Close();
                        }
                    }
                    DITSettings.ShowAdvert = "yes";
                    return true;
                }
                else
                {
                    // A non-success status clears the ready flag and reports failure, so no file
                    // is written.
                    Globals.ADVERT_READY_FOR_DISPLAY = false;
                    return false;
                }
            }
        }
        catch (Exception)
        {
            return false;
        }
    }
}
