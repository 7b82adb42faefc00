/*
 * Lets the user open a project either through a platform file browser or from a list of recent
 * files, and raises FileOpened when a project loads. On Android and iOS the browser opens as soon
 * as the page appears. Other platforms load the recent-file list instead and show it in a grid.
 * The view model supplies the recent file strings passed to every browse or open call. A button on
 * each recent entry reads that project's JSON and makes it the current job while a design
 * certificate is built and shown.
 */
using solsaFen;
using solsaFen.Members;
using CommunityToolkit.Maui.Views;
using designIT7.CustomControls;
using designIT7.Helpers;
using designIT7.Models;
using designIT7.ViewModels;
using designIT7.Views;
using Newtonsoft.Json;

namespace designIT7.Views.ProjectPages;

public partial class OpenProjectFilePage : BaseProjectPage
{
    /// <summary>
    /// Also the page's binding context, so the list and its RecentFile rows come from it.
    /// </summary>
    OpenProjectFileViewModel viewmodel; 
    /// <summary>
    /// Kept so later browse and open calls get the same system value the page was built with.
    /// </summary>
    calsavikEnumSystem mApp;

    public OpenProjectFilePage(calsavikEnumSystem app) : base(app, designITNavigationPage.eBackButtonStyle.Back)
    {
        Title = "Open designIT Project";
        TitleType = BaseContentPage.eTitleType.TitleOnly;
        InitializeComponent();

        viewmodel = new OpenProjectFileViewModel(app);
        BindingContext = viewmodel;

        // The grid is made visible here on every platform except Android.
        if (Globals.DevicePlatform != DevicePlatform.Android)
        {
            mGrid.IsVisible = true;
        }

        mApp = app;

        if (app == calsavikEnumSystem.DesignIT)
        {
            imgDITLogo.Source = "designit_logo.png";
        }
        else
        {
            imgDITLogo.Source = "designit_commercial_logo.png";
        }

        // NZ takes precedence. Otherwise the supplier preference is compared in lower case, so
        // "NTT" and "ntt" both select the ntt logo.
        if (DITSettings.CountryEnum == calsavikEnumCountry.NZ)
        {
            imgCALSAVIKLogo.Source = "chhlogo_nz.png";
        }
        else if (DITSettings.SuppPref.ToLower() != "ntt")
        {
            imgCALSAVIKLogo.Source = "chhlogo_quadato.png";
        }
        else
        {
            imgCALSAVIKLogo.Source = "chhlogo_ntt.png";
        }

    }

    protected override async void OnAppearing()
    {
        // OnAppearing runs on every appearance, so on mobile the browser reopens each time the
        // user returns to this page.
        if(Globals.DevicePlatform == DevicePlatform.Android || Globals.DevicePlatform == DevicePlatform.iOS)
        {
            if(await Globals.BrowseForProject( mApp, viewmodel.RecentFileStrings))
            {
                if(FileOpened != null)
                {
                    FileOpened.Invoke(this, new EventArgs());
                }
            }
        }      
        else
        {
            viewmodel.LoadItems();           
        }

        base.OnAppearing();
    }

    private async void btnBrowse_Clicked(object sender, EventArgs e)
    {       
        // The activity stack is shown for the whole browse and hidden again whether or not a file
        // was opened.
        stckActivity.IsVisible = true;

        if(await Globals.BrowseForProject(mApp, viewmodel.RecentFileStrings))
        {
            if(FileOpened != null)
            {
                FileOpened.Invoke(this, new EventArgs());
            }
        }

        stckActivity.IsVisible = false;
    }
    private async void DesignCert_Clicked(object sender, EventArgs e)
    {
        try
        {
            // The tapped button's binding context is the RecentFile row it belongs to.
            var filename = ((RecentFile)((ImageButton)sender).BindingContext).FileName;

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // On Android the stored name is joined to the project folder. Elsewhere it is used
                // as stored.
                filename = System.IO.Path.Combine(Globals.GetProjectFolder().FullName, filename);
            }
            using (var reader = new FileStream(filename, FileMode.Open, System.IO.FileAccess.ReadWrite))
            {
                using (var sr = new StreamReader(reader))
                {                   
                    var strResults = sr.ReadToEnd();
                    // The serializer uses these two custom converters while reading the job.
                    JsonConverter[] converters = { new calsavikCS_ResultsConverter(), new calsavikCS_WebConverter() };
                    var settings = new JsonSerializerSettings();
                    settings.Converters = converters;
                    var job = JsonConvert.DeserializeObject<calsavikCS_Job>(strResults, settings);
                    // The job is made current before the certificate is built. If no path comes
                    // back, the job stays current rather than being cleared.
                    Globals.CurrentJobElement.CurrentJob = job;

                    var path = await Globals.CreateDesignCertificate(job);
                    if (!string.IsNullOrEmpty(path))
                    {

                        var popup = new CertificatePage(Globals.CurrentJobElement.CurrentJob.ProjectName, true, path,
                        Width, Height);
                        await Application.Current.MainPage.ShowPopupAsync(popup);
                        Globals.CurrentJobElement.CurrentJob = null;
                    }
                }
            }
        }
        catch (Exception d)
        {
            // Any failure in reading, parsing or building the certificate ends here and is shown
            // with an empty title.
            await Globals.MessageBox(d.Message, "");
        }
    }

    async private void ListView_ItemSelected(object sender, Syncfusion.Maui.ListView.ItemSelectionChangedEventArgs e)
    {
        stckActivity.IsVisible = true;

        // Entries flagged with Error are skipped, but the activity stack is still shown and then
        // hidden.
        RecentFile file = (RecentFile)lstView.SelectedItem;

        if (!file.Error)
        {
            if (await Globals.OpenProject(file.FileName, mApp, viewmodel.RecentFileStrings))
            {
                if (FileOpened != null)
                {
                    FileOpened.Invoke(this, new EventArgs());
                }
            }           
        }

        stckActivity.IsVisible = false;
    }

    private async void btnCancel_Clicked(object sender, EventArgs e)
    {
       // Cancel removes this page from the main page's navigation stack without opening anything.
       await App.Current.MainPage.Navigation.PopAsync();
    }
}
