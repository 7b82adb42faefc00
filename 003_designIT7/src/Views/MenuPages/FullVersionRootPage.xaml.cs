using designIT7.Models;
using designIT7.Helpers;
using designIT7.Views.ProjectPages;
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Maui.Views;
using System.Threading;
using Syncfusion.Maui.PdfViewer;
using SkiaSharp;
using SkiaSharp.Extended.Svg;

namespace designIT7.Views.MenuPages;

public partial class FullVersionRootPage : BaseContentPage
{
    bool mShowLicence = false;

    bool mFTU = false;
    string mWebHome = "";
    public FullVersionRootPage(bool showlicence, bool ftu = false)
    {
        InitializeComponent();
        BindingContext = new ViewModels.DeskTopRootPageViewModel();
        mShowLicence = showlicence;
        mFTU = ftu;
    }

    private async void webHole_Clicked(object sender, EventArgs e)
    {
        var menuitem = new DITMenuItem();
        menuitem.Screen = "FLOORJOIST_SIMPLEHOLES";
        menuitem.TopMenu = "Flooring";

        await Navigation.PushAsync(new SimpleContentPage(solsaFen.calsavikEnumSystem.HOUSES, "", menuitem, CustomControls.designITNavigationPage.eBackButtonStyle.Back, "", null, -1, "Close"));
    }

    private async void slopeCal_Clicked(object sender, EventArgs e)
    {        
        var popup = new SlopePopup();
        await Application.Current.MainPage.ShowPopupAsync(popup);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        absLicence.IsVisible = mShowLicence;
        foreach (MenuBarItem menu in MenuBarItems)
        {
            menu.IsEnabled = !mShowLicence;
        }
        stckActivity.IsVisible = false;
        actInd.IsRunning = false;
    }


    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);


        if (Globals.CHECK_FOR_EXPIRY)
        {
            Globals.CHECK_FOR_EXPIRY = false;

#if WINDOWS || WINDOWS_HEAD_STANDIN


            CheckCurrencyWithHttp();
#endif
        }
        else
        {
            wvMain.Source = Globals.HOME_WEB_PAGE;
            mWebHome = Globals.HOME_WEB_PAGE;
        }
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);


    }

    /// <summary>
    /// This will use Http to ensure that this current version and current date is OK
    /// </summary>
    private async void CheckCurrencyWithHttp()
    {

        Uri webURI = new Uri(Globals.ServerUrl($"~/designIT/designIT7/dit7info.txt?time={DateTime.Now}"));

        try
        {
            HttpClient httpclient = new HttpClient();
            HttpResponseMessage response = await httpclient.GetAsync(webURI);
            if (response.IsSuccessStatusCode)
            {
                string content = await response.Content.ReadAsStringAsync();
                CheckVersion(content);
            }
            else
            {
                ErrorWithWebAccess();
            }
        }
        catch (Exception)
        {
            ErrorWithWebAccess();
        }
    }


    /// <summary>
    /// This contains the data from the designIT webpage. Contains Version info 
    /// and expiry date (installation date). If new version information has
    /// been received then designIT runs in restricted mode or closes
    /// </summary>
    /// <param name="content"></param>
    private async void CheckVersion(string content)
    {
        try
        {

            content = content.Replace("\n", "");
            content = content.Replace("\r", "~");
            string[] items = content.Split("~");
            //this will set the home web page
            wvMain.Source = items[1];
            mWebHome = items[1];
            Globals.HOME_WEB_PAGE = mWebHome;
            string webversion = "";
            string webdate = "";

            if (Globals.DeviceDisplayDetail == eDeviceDetail.Windows)
            {
                webversion = items[0];
                webdate = items[2];
            }
            else if (Globals.DeviceDisplayDetail == eDeviceDetail.Mac)
            {
                webversion = items[3];
                webdate = items[4];
            }
            else if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet && Globals.DevicePlatform == DevicePlatform.iOS)
            {
                webversion = items[5];
                webdate = items[6];
            }
            else if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet && Globals.DevicePlatform == DevicePlatform.Android)
            {
                webversion = items[7];
                webdate = items[8];
            }
            int day;
            int mon;
            int year;
#if WINDOWS || WINDOWS_HEAD_STANDIN
            if (items.Length > 9 && DITSettings.SpecifierName == "Alex Morgan Smith")
            {
                //special version that can expire within a set time without
                //having to release a new version. Gives the ability to turn
                //off this specific version if operating illegally
                if (items[9] == "false")
                {
                    webdate = "xx/xx/xx";//if false then treat it as a version expiry
                }
                else
                {
                    webdate = items[11];
                }

                webversion = items[10];

                string[] certdateparts = items[12].Split('/');
                int.TryParse(certdateparts[0], out day);
                int.TryParse(certdateparts[1], out mon);
                int.TryParse(certdateparts[2], out year);
                DITSettings.LastCertificationDate = new DateTime(year, mon, day);
            }
#endif
            string[] webdateparts = webdate.Split("/");
            int.TryParse(webdateparts[0], out day);
            int.TryParse(webdateparts[1], out mon);
            int.TryParse(webdateparts[2], out year);
            if (day > 0 & mon > 0 & year > 0)
            {
                int iversion;
                int.TryParse(webversion, out iversion);

                Version currentversion = AppInfo.Current.Version;
                ////major version
                string sver = currentversion.Major.ToString("00");
                //minor version
                sver += currentversion.Minor.ToString("00");
                //build version
                sver += currentversion.Build.ToString("000");
                int currentversionid;
                int.TryParse(sver, out currentversionid);
                if (currentversionid < iversion)
                {
                    //expires the version after 30 days if new version available
                    Globals.CERTIFICATION_DATE = DITSettings.LastCertificationDate;
                    var vsynctimer = DateTime.Now - Globals.CERTIFICATION_DATE;
                    int version_expiry_days = 30;
                    if (vsynctimer.Days <= version_expiry_days)
                    {
                        //For the meanwhile until something better comes along
                        //we will let MOBILE run if there is a new version available
                        string vmsg = $"There is a new version available. Your current version will expire in {version_expiry_days - vsynctimer.Days} days";
                        if (Globals.DeviceDisplayDetail == eDeviceDetail.Mac)
                        {
                            vmsg += " after which designIT will not operate.";
                        }
                        await Globals.MessageBox(vmsg, "designIT has expired");
                    }
                    else
                    {
                        //new version available so designIT runs in restricted mode until
                        //updated. This affects cinstruction details anyway
                        Globals.DESIGNIT_EXPIRED = true;
                        Globals.DESIGNIT_EXPIRY_REASON = eExpiryReason.Version;
                        if (Globals.DeviceDisplayDetail != eDeviceDetail.Mac)
                        {
                            string msg = "There is a new version available, however the certification for this version is out of date\r\n"
                                        + "designIT will run in restricted mode until updated";
                            await Globals.MessageBox(msg, "designIT Certification");
                        }
                        else
                        {
                            await Globals.MessageBox("designIT has expired. Please download and install the latest version in order to continue", "designIT will now close!");
                            System.Environment.Exit(0);
                        }
                    }
                }
                else
                {
                    Globals.CERTIFICATION_DATE = new DateTime(year, mon, day);
                    DITSettings.LastCertificationDate = Globals.CERTIFICATION_DATE;
                }
            }
            else
            {
                ErrorWithWebAccess();
            }
        }
        catch (Exception) 
        {
            ErrorWithWebAccess();
        }

        lblSubjectTo.IsVisible = Globals.DESIGNIT_EXPIRED;
    }

    /// <summary>
    /// if there's no web connection then see if we're within 90 days of 
    /// the last time we verified the certification date
    /// </summary>
    private async void ErrorWithWebAccess()
    {
        wvMain.Source = DITSettings.ServerAddress;
        mWebHome = DITSettings.ServerAddress;
        Globals.HOME_WEB_PAGE = mWebHome;

        Globals.CERTIFICATION_DATE = DITSettings.LastCertificationDate;
        
        if ((DateTime.Now - Globals.CERTIFICATION_DATE).Days > 90)
        {
            Globals.DESIGNIT_EXPIRED = true;
            Globals.DESIGNIT_EXPIRY_REASON = eExpiryReason.CertificationDate;
            lblSubjectTo.IsVisible = true;
            if (Globals.DeviceDisplayDetail == eDeviceDetail.Mac)
            {
                await Globals.MessageBox("designIT has expired. Please download and install the latest version in order to continue", "designIT will now close!");
                System.Environment.Exit(0);
            }
            else
            {
                await Globals.MessageBox($"designIT has been unable to verify the certification date from the internet and will run in restricted mode until certification can be verified.", "designIT Expired");
            }
        }
    }

    private async void OpenHousesProjectClicked(object Sender, EventArgs e)
    {
        try
        {
            stckActivity.IsVisible = true;
            actInd.IsRunning = true;
            if (Globals.DeviceDisplayDetail != eDeviceDetail.Windows)
            {
                List<string> initialDirectories = new List<string>();


                if (await Globals.BrowseForProject(solsaFen.calsavikEnumSystem.HOUSES, initialDirectories))
                {
                    DoDITHousesFileOpened();
                }
                else
                {
                    stckActivity.IsVisible = false;
                    actInd.IsRunning = false;
                }
                return;
            }

            OpenProjectFilePage pg = new OpenProjectFilePage(solsaFen.calsavikEnumSystem.HOUSES);
            pg.FileOpened += DITHousesFileOpened;
            if (Globals.DevicePlatform == DevicePlatform.Android)
            {
                await Navigation.PushModalAsync(pg);
            }
            else
            {
                await Navigation.PushAsync(pg);
            }
        }
        catch (Exception ex)
        {
            wvMain.IsVisible = false;
            Globals.HandleException(ex, "OpenHousesProjectClicked");
        }
    }

    private async void DITHousesFileOpened(object sender, EventArgs e)
    {
        DoDITHousesFileOpened();
    }

    private async void DoDITHousesFileOpened()
    {
        try
        {
            await Navigation.PopAsync();
            await Application.Current.MainPage.Navigation.PushAsync(new NewDesktopProjectPage(solsaFen.calsavikEnumSystem.HOUSES));
        }
        catch (Exception ex)
        {
            stckActivity.IsVisible = false;
            actInd.IsRunning = false;
            Globals.HandleException(ex, "DITHousesFileOpened");
        }
    }

    private async void NewHousesProjectClicked(object Sender, EventArgs e)
    {
        try
        {
            var ci = await Globals.CreateNewProject();
            ci.WhichSystem = solsaFen.calsavikEnumSystem.HOUSES;
            Globals.CurrentJobElement = new JobElement();
            Globals.CurrentJobElement.CurrentJob = ci;
            Globals.CurrentJobElement.FullFileName = "";
            Globals.ResetAnalysis(Globals.CurrentJobElement.CurrentJob);


            if (Globals.DeviceDisplayDetail == eDeviceDetail.Mac && string.IsNullOrEmpty(Globals.CurrentJobElement.FullFileName))
            {

                var jobobj = Newtonsoft.Json.Linq.JObject.FromObject(Globals.CurrentJobElement.CurrentJob);
                string jsonstr = jobobj.ToString();

                string proname = "";
                if (!string.IsNullOrEmpty(Globals.CurrentJobElement.CurrentJob.ProjectName))
                {
                    proname = Globals.CurrentJobElement.CurrentJob.ProjectName;
                }
                else
                {
                    proname = "Tempfilename";
                }

                proname += Constants.FILENAME_SUFFIX;

                var recentfiles = Globals.GetRecentFiles(solsaFen.calsavikEnumSystem.HOUSES);
                string initialpath = DITSettings.SaveFolder;
                if (string.IsNullOrWhiteSpace(initialpath))
                {
                    initialpath = Globals.GetProjectFolder().FullName;
                }

                var stream = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(jsonstr));


                var result = await FileSaver.Default.SaveAsync(initialpath, proname, stream);

                if (result.IsSuccessful)
                {
                    FileInfo finfo = new FileInfo(result.FilePath);
                    Globals.SaveRecentFiles(solsaFen.calsavikEnumSystem.HOUSES, recentfiles, result.FilePath);
                    DITSettings.SaveFolder = finfo.DirectoryName;
                    Globals.CurrentJobElement.FullFileName = finfo.FullName;

                    stckActivity.IsVisible = true;
                    actInd.IsRunning = true;
                    if (File.Exists(finfo.FullName))
                    {
                        File.Delete(finfo.FullName);
                    }
                    FileStream file_stream = File.OpenWrite(finfo.FullName);
                    StreamWriter sw = new StreamWriter(file_stream);
                    await sw.WriteAsync(jsonstr);
                    sw.Flush();
                    file_stream.Flush();
                    sw.Close();
                    file_stream.Close();

                    await Application.Current.MainPage.Navigation.PushAsync(new NewDesktopProjectPage(solsaFen.calsavikEnumSystem.HOUSES));
                }
            }
            else
            {
                stckActivity.IsVisible = true;
                actInd.IsRunning = true;
                Globals.RefreshSavedJson();
                await Application.Current.MainPage.Navigation.PushAsync(new NewDesktopProjectPage(solsaFen.calsavikEnumSystem.HOUSES));
            }
        }
        catch (Exception ex)
        {
            wvMain.IsVisible = false;
            Globals.HandleException(ex, "NewHousesProjectClicked");
        }
    }

    private async void NewCommercialProjectClicked(object Sender, EventArgs e)
    {
        try
        {
            bool cont = Globals.COMMERCIAL_LICENCE_ACCEPTED;
            if (Globals.SHOW_COMMERCIAL_LICENCE)
            {
                var result = await Application.Current.MainPage.ShowPopupAsync(new LicencePopup(true, true));
                if ((bool)result)
                {
                    cont = true;
                    Globals.SHOW_COMMERCIAL_LICENCE = false;
                    Globals.COMMERCIAL_LICENCE_ACCEPTED = true;
                }
            }

            if (cont)
            {


                var ci = await Globals.CreateNewProject();
                ci.WhichSystem = solsaFen.calsavikEnumSystem.COMMERCIAL;
                Globals.CurrentJobElement = new JobElement();
                Globals.CurrentJobElement.CurrentJob = ci;
                Globals.CurrentJobElement.FullFileName = "";
                Globals.ResetAnalysis(Globals.CurrentJobElement.CurrentJob);

                if (Globals.DeviceDisplayDetail == eDeviceDetail.Mac && string.IsNullOrEmpty(Globals.CurrentJobElement.FullFileName))
                {

                    var jobobj = Newtonsoft.Json.Linq.JObject.FromObject(Globals.CurrentJobElement.CurrentJob);

                    string jsonstr = jobobj.ToString();

                    string proname = "";
                    if (!string.IsNullOrEmpty(Globals.CurrentJobElement.CurrentJob.ProjectName))
                    {
                        proname = Globals.CurrentJobElement.CurrentJob.ProjectName;
                    }
                    else
                    {
                        proname = "Tempfilename";
                    }
                    proname += Constants.FILENAME_SUFFIX_COMMERCIAL;

                    var recentfiles = Globals.GetRecentFiles(solsaFen.calsavikEnumSystem.COMMERCIAL);
                    string initialpath = DITSettings.SaveFolder;
                    if (string.IsNullOrWhiteSpace(initialpath))
                    {
                        initialpath = Globals.GetProjectFolder().FullName;
                    }

                    var stream = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(jsonstr));


                    var result = await FileSaver.Default.SaveAsync(initialpath, proname, stream);
                    if (result.IsSuccessful)
                    {
                        Globals.SaveRecentFiles(solsaFen.calsavikEnumSystem.COMMERCIAL, recentfiles, result.FilePath);
                        FileInfo finfo = new FileInfo(result.FilePath);
                        DITSettings.SaveFolder = finfo.DirectoryName;
                        Globals.CurrentJobElement.FullFileName = finfo.FullName;
                        stckActivity.IsVisible = true;
                        actInd.IsRunning = true;
                        if (File.Exists(finfo.FullName))
                        {
                            File.Delete(finfo.FullName);
                        }
                        FileStream file_stream = File.OpenWrite(finfo.FullName);
                        StreamWriter sw = new StreamWriter(file_stream);
                        await sw.WriteAsync(jsonstr);
                        sw.Flush();
                        file_stream.Flush();
                        sw.Close();
                        file_stream.Close();
                        await Application.Current.MainPage.Navigation.PushAsync(new NewDesktopProjectPage(solsaFen.calsavikEnumSystem.COMMERCIAL));
                    }
                }
                else
                {
                    stckActivity.IsVisible = true;
                    actInd.IsRunning = true;
                    Globals.RefreshSavedJson();
                    await Application.Current.MainPage.Navigation.PushAsync(new NewDesktopProjectPage(solsaFen.calsavikEnumSystem.COMMERCIAL));
                }
            }
        }
        catch (Exception ex)
        {
            wvMain.IsVisible = false;
            Globals.HandleException(ex, "NewCommercialProjectClicked");
        }
    }


    private async void OpenCommercialProjectClicked(object Sender, EventArgs e)
    {
        try
        {
            bool cont = Globals.COMMERCIAL_LICENCE_ACCEPTED;
            if (Globals.SHOW_COMMERCIAL_LICENCE)
            {
                var result = await Application.Current.MainPage.ShowPopupAsync(new LicencePopup(true, true));
                if ((bool)result)
                {
                    cont = true;
                    Globals.SHOW_COMMERCIAL_LICENCE = false;
                    Globals.COMMERCIAL_LICENCE_ACCEPTED = true;
                }
            }

            if (cont)
            {
                stckActivity.IsVisible = true;
                actInd.IsRunning = true;
                if (Globals.DeviceDisplayDetail != eDeviceDetail.Windows)
                {
                    List<string> initialDirectories = new List<string>();


                    if (await Globals.BrowseForProject(solsaFen.calsavikEnumSystem.COMMERCIAL, initialDirectories))
                    {
                        DoDITCommercialFileOpened();
                    }
                    else
                    {
                        stckActivity.IsVisible = false;
                        actInd.IsRunning = false;
                    }
                    return;
                }
                OpenProjectFilePage pg = new OpenProjectFilePage(solsaFen.calsavikEnumSystem.COMMERCIAL);
                pg.FileOpened += DITCommercialFileOpened;
                await Navigation.PushAsync(pg);
            }
        }
        catch (Exception ex)
        {
            wvMain.IsVisible = false;
            Globals.HandleException(ex, "OpenCommercialProjectClicked");
        }
    }

    private async void DITCommercialFileOpened(object sender, EventArgs e)
    {
        DoDITCommercialFileOpened();

    }

    private async void DoDITCommercialFileOpened()
    {
        await Navigation.PopAsync();
        await Navigation.PushAsync(new NewDesktopProjectPage(solsaFen.calsavikEnumSystem.COMMERCIAL));

    }



    private async void SimpleHole(object Sender, EventArgs e)
    {
        try
        {
            DITMenuItem dmmi = new DITMenuItem();
            dmmi.Screen = "FLOORJOIST_SIMPLEHOLES";
            await Navigation.PushAsync(new SimpleContentPage(solsaFen.calsavikEnumSystem.HOUSES, Globals.CurrentJobElement.CurrentJob?.SupplierPreference ?? "", dmmi, CustomControls.designITNavigationPage.eBackButtonStyle.Back, "", null, -1, ""));
        }
        catch (Exception ex)
        {
            wvMain.IsVisible = false;
            Globals.HandleException(ex, "SimpleHole");
        }
    }

    private async void InformationClicked(object Sender, EventArgs e)
    {
        try
        {
            await Navigation.PushAsync(new NewInformationView());
        }
        catch (Exception ex)
        {
            wvMain.IsVisible = false;
            Globals.HandleException(ex, "InformationClicked");
        }
    }

    private async void ShowLiteraturePage(object Sender, EventArgs e)
    {
        try
        {
            await Navigation.PushAsync(new designIT7.Views.Literature.NewLiteraturePage());
        }
        catch (Exception ex)
        {
            wvMain.IsVisible = false;
            Globals.HandleException(ex, "ShowLiteraturePage");
        }
    }

    private async void ShowInstallaionPage(object sender, EventArgs e)
    {
        try
        {
            await Navigation.PushAsync(new InstallationNotes.DetailsPage(ViewModels.DetailsPageViewModel.calsavikStartUpDisplay.All, CustomControls.designITNavigationPage.eBackButtonStyle.Back));
        }
        catch (Exception ex)
        {
            wvMain.IsVisible = false;
            Globals.HandleException(ex, "ShowInstallaionPage");
        }
    }

    private async void CarbonClicked(object sender, EventArgs e)
    {
        try
        {
            var popup = new CarbonPopup();
            await Application.Current.MainPage.ShowPopupAsync(popup);
        }
        catch (Exception ex)
        {
            wvMain.IsVisible = false;
            Globals.HandleException(ex, "ShowInstallaionPage");
        }
    }


    private async void SettingsClicked(object Sender, EventArgs e)
    {
        try
        {

            if (Globals.CurrentJobElement.CurrentJob != null)
            {
                if (Globals.CurrentJobElement.CurrentJob.CanChangeEnvironmentSettings())
                {
                    await Navigation.PushAsync(new Settings.FullScreenSettingsPage());
                }
                else
                {
                    await Globals.MessageBox("The default project contains members that have been designed using current defaults. Please clear these members via the 'Manage Projects' function before changing default values.", "");
                }
            }
            else
            {
                var pg = new Settings.FullScreenSettingsPage();
                await Application.Current.MainPage.Navigation.PushAsync(pg);
            }
        }
        catch (Exception ex)
        {
            wvMain.IsVisible = false;
            Globals.HandleException(ex, "SettingsClicked");
        }
    }

    private void MenuFlyoutItem_Clicked(object sender, EventArgs e)
    {
        Application.Current?.CloseWindow(Application.Current.MainPage.Window);
    }

    private async void OnAgreeClicked(object sender, EventArgs e)
    {
        try
        {
            if (DITSettings.LastUsedVersion != Globals.GetMajorMinorRevisionVersion())
            {
                DITSettings.DontShow = false;
                await Application.Current.MainPage.ShowPopupAsync(new WhatsNew(false));
            }
            else
            {
                if (DITSettings.DontShow == false)
                {
                    await Application.Current.MainPage.ShowPopupAsync(new WhatsNew(false));
                }
            }

            DITSettings.LastUsedVersion = Globals.GetMajorMinorRevisionVersion();
            DITSettings.LastAgreeDate = DateTime.Now;
            absLicence.IsVisible = false;
            mShowLicence = false;
            foreach (MenuBarItem menu in MenuBarItems)
            {
                menu.IsEnabled = true;
            }

            Globals.AddToLog("Licencepage", "NeedGetDefaultSettings");
            if (mFTU)
            {
                DITSettings.PrintProducer = true;
                DITSettings.PrintNotes = true;
                DITSettings.ProjectWindClassAUS = "N3";
                DITSettings.ProjectWindClassNZ = "Medium";

                FTUE ftue = new FTUE();
                ftue.DoFTUE();
                DoCountrySelected(DITSettings.Country);
            }

            Globals.AddToLog("Licencepage", "Loading PCLs");
            if (DITSettings.Country == "Australia")
            {
                Globals.LoadPCLs("Australia", solsaFen.calsavikEnumSystem.HOUSES);
                AvailProdColl.CreateAUSDefaults(DITSettings.ProjectRegion);
                
            }
            Globals.ResetAnalysis(DITSettings.CountryEnum, DITSettings.ProjectRegionObject);



            if (!string.IsNullOrEmpty(Globals.FileToOpen))
            {
                solsaFen.calsavikEnumSystem whichSystem;
                if (Globals.FileToOpen.ToLower().EndsWith(".dcf"))
                {
                    whichSystem = solsaFen.calsavikEnumSystem.COMMERCIAL;
                }
                else
                {
                    whichSystem = solsaFen.calsavikEnumSystem.HOUSES;
                }
                var recentfiles = Globals.GetRecentFiles(whichSystem);

                bool opened = await Globals.OpenProject(Globals.FileToOpen, whichSystem, recentfiles);
                if (Globals.DevicePlatform == DevicePlatform.Android)
                {
                    await Navigation.PopModalAsync();
                }
                else
                {
                    await Navigation.PopAsync();
                }
                if (opened)
                {
                    await Navigation.PushAsync(new NewDesktopProjectPage(whichSystem));
                }
            }
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "OnAgreeClicked");
        }
    }

    private async void CountrySelected(object sender, string country)
    {
        DoCountrySelected(country);
    }
    private async void DoCountrySelected(string country = "")
    {
        DITSettings.Country = country;
        if (DITSettings.CountryEnum == solsaFen.calsavikEnumCountry.NZ)
        {
            DITSettings.SuppPref = "";
            DITSettings.ProjectRegion = "All";
        }
        else
        {
            DITSettings.SuppPref = "Quadato";
            DITSettings.ProjectRegion = "VIC";
        }
        AvailProdColl.CreateAUSDefaults(DITSettings.ProjectRegion);
        Globals.CreateNewJobElement();

        if (Globals.DeviceDisplayType == eDeviceDetail.Windows)
        {
            await Navigation.PushAsync(new Settings.FullScreenSettingsPage(true));
        }
    }

    private async void SetAdvertCheckTask()
    {
        CancellationTokenSource cts = new CancellationTokenSource();

        CancellationToken ct = cts.Token;

        var dirinfo = Globals.GetDownloadsFolder();
        HttpClient httpclient = new HttpClient(new BypassCacheHttpRequestHandler(), true);


        if (await DownLoadNewAdvert(ct, httpclient).ConfigureAwait(true))
        {
            if (await DownloadAdverts(ct, httpclient, dirinfo))
            {
                Globals.ADVERT_READY_FOR_DISPLAY = true;
            }
        }
        else if(System.IO.File.Exists(System.IO.Path.Combine(dirinfo.FullName,"advertisement.svg")))
        {
            Globals.ADVERT_READY_FOR_DISPLAY = true;

        }
        else
        {
            Globals.ADVERT_READY_FOR_DISPLAY = false;
        }

        return;
    }

    private async Task<bool> DownLoadNewAdvert(CancellationToken ct, HttpClient httpclient)
    {
        try
        {

            var checkpingtask = Globals.CALSAVIKSoftwareAvailable(false);

            ct.ThrowIfCancellationRequested();

            var canping = await checkpingtask;

            if (canping)
            {
                ct.ThrowIfCancellationRequested();
                string uristr = Globals.GetResourceString("ADVERTURI") + "DITAdvert.ver";
                using (HttpResponseMessage response = await httpclient.GetAsync(uristr, HttpCompletionOption.ResponseHeadersRead))
                {
                    string WebVersion = "-1";
                    string advert_version = await response.Content.ReadAsStringAsync();
                    ct.ThrowIfCancellationRequested();
                    if (!string.IsNullOrEmpty(advert_version))
                    {
                        string localversion = DITSettings.AdvertVersion;
                        string[] split;

                        foreach (var item in advert_version.Split(','))
                        {
                            split = item.Split('=');
                            if (split[0] == "AUS" && DITSettings.CountryEnum == solsaFen.calsavikEnumCountry.AUS)
                            {
                                WebVersion = split[1];
                            }
                            else if (split[0] == "NZ" && DITSettings.CountryEnum == solsaFen.calsavikEnumCountry.NZ)
                            {
                                WebVersion = split[1];
                            }
                        }
                        if (WebVersion != localversion)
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
        catch (Exception ex)
        {
            return false;
        }
    }

    private async Task<bool> DownloadAdvert(CancellationToken ct, HttpClient httpclient, DirectoryInfo dirinfo)
    {
        try
        {
            string advurl = Globals.GetResourceString("ADVERTURI");
            string filename;
            if (DITSettings.CountryEnum == solsaFen.calsavikEnumCountry.AUS)
            {
                filename = "advertisement_aus.svg";
            }
            else
            {
                filename = "advertisement_nz.svg";
            }

            string targetfilename = "advertisement.svg";

            ct.ThrowIfCancellationRequested();
            string uristr = advurl + filename;
            using (HttpResponseMessage response = await httpclient.GetAsync(uristr, HttpCompletionOption.ResponseHeadersRead))
            {
                string content = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    string targetpath = Path.Combine(dirinfo.FullName, targetfilename);
                    File.Delete(targetpath);
                    using (FileStream file_stream = File.OpenWrite(targetpath))
                    {
                        using (StreamWriter sw = new StreamWriter(file_stream))
                        {
                            sw.Write(content);
                            sw.Flush();
                            file_stream.Flush();
                            sw.Close();
                            file_stream.Close();
                        }
                    }

                    DITSettings.ShowAdvert = "yes";
                    return true;
                }
                Globals.ADVERT_READY_FOR_DISPLAY = false;
                return false;
            }
        }
        catch (Exception ex)
        {

            return false;
        }
    }


    private void OpenHousesProjectClicked(object sender, TappedEventArgs e)
    {

    }

    private void NewHousesProjectClicked(object sender, TappedEventArgs e)
    {

    }

    private void btnBack_Clicked(object sender, EventArgs e)
    {
        wvMain.GoBack();
    }

    private void btnRefresh_Clicked(object sender, EventArgs e)
    {
        wvMain.Reload();
    }

    private void btnHome_Clicked(object sender, EventArgs e)
    {
        wvMain.Source = mWebHome;
    }

    private void wvMain_Navigated(object sender, WebNavigatedEventArgs e)
    {
        txtAddressBar.Text = e.Url.ToString();
    }

    private void txtAddressBar_Completed(object sender, EventArgs e)
    {
        string url = txtAddressBar.Text;
        string lowerurl = txtAddressBar.Text.ToLower();
        if (!lowerurl.Contains("https://") && !lowerurl.Contains("http://"))
        {
            url = "https://" + url;
        }
        wvMain.Source = url;
    }

}
