/*
 * Builds the app's settings and information pages: an about page, a page that edits defaults for
 * one calculation, a full settings page that doubles as the first-run setup, a general settings
 * panel, and a registration form. The editing pages each start from a fresh project returned by
 * Globals.CreateNewProject, let embedded views change it, and then either persist it through
 * DITSettings or hand the result back through an event. Shared state lives in
 * Globals.CurrentJobElement and DITSettings, so what one page saves is what the others later read.
 * Navigation mostly goes through the application's MainPage stack rather than the page's own.
 */
using solsaFen.Members;
using CommunityToolkit.Maui.Views;
using designIT7.CustomControls;
using designIT7.Helpers;
using designIT7.Services;
using designIT7.ViewModels;
using designIT7.Views.ProjectPages;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace designIT7.Views.Settings;

public partial class AboutPage : BaseContentPage
{


    private solsaFen.calsavikCS_Analysis TempAnalysis;

    public AboutPage() : base(CustomControls.designITNavigationPage.eBackButtonStyle.Back)
    {
        InitializeComponent();
    }




    void Handle_Clicked(object sender, EventArgs e)
    {
        Globals.ShowLicence();
    }

    /// <summary>
    /// The address comes from the label's Tag, not its visible text, and is shown in a bare page
    /// pushed onto this page's navigation stack; a null Tag would throw at ToString.
    /// </summary>
    async void WeblinkTapped(object sender, EventArgs e)
    {
        WebView webView = new() { Source = lblWeb.Tag.ToString() };
        ContentPage contentPage = new()
        {
            Content = webView
        };
        await Navigation.PushAsync(contentPage);
    }



    void FreecallTapped(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Composing is attempted only when the device reports support; the recipient is read from
    /// lblEmail's Tag, the subject is fixed and the body is left empty.
    /// </summary>
    async void SendEmail(object sender, EventArgs e)
    {

        if (Microsoft.Maui.ApplicationModel.Communication.Email.Default.IsComposeSupported)
        {
            string subject = "designIT7";
            string body = "";
            var message = new Microsoft.Maui.ApplicationModel.Communication.EmailMessage
            {
                Subject = subject,
                Body = body,
            };
            List<string> ToAddress = new() {

                lblEmail.Tag.ToString()

            };
            message.To = ToAddress;
            await Microsoft.Maui.ApplicationModel.Communication.Email.Default.ComposeAsync(message);
        }
        else
        {
            await Globals.MessageBox("Emailing is not supported on this device", "Oops");
        }
    }

    async void Register_Clicked(object sender, EventArgs e)
    {
        WebView webView = new() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Source = Globals.GetResourceString("REGISTERURI") };
        ContentPage contentPage = new ContentPage
        {
            Content = webView
        };
        await Navigation.PushAsync(contentPage);
    }

    /// <summary>
    /// Only the exact answer "Yes" proceeds; settings are cleared and cached advert images removed
    /// before the menu page is shown again.
    /// </summary>
    async void Reset_Clicked(object sender, EventArgs e)
    {
        var ret = await Globals.AskQuestion("Are you sure? This will re-start the app.", "Yes", "No");
        if (ret == "Yes")
        {
            DITSettings.ClearSettings();
            Globals.ADVERT_READY_FOR_DISPLAY = false;
            foreach (var file in Globals.GetDownloadsFolder().GetFiles())
            {
                // Both tests are case-insensitive and both must hold: "Advert1.SVG" is deleted,
                // while "advert.png" and "banner.svg" are kept; the single & evaluates both sides
                // but gives the same result as &&.
                if (file.Name.EndsWith(".svg", StringComparison.OrdinalIgnoreCase) & file.Name.StartsWith("advert", StringComparison.OrdinalIgnoreCase))
                {
                    file.Delete();
                }
            }

            App.ShowMenuPage();
        }

      
    }

    async void btnClose_Clicked(object sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }


    /// <summary>
    /// The WhatsNew popup is told it was opened from the about page and is shown on the
    /// application's MainPage rather than on this page.
    /// </summary>
    async void btnWhtsNew_Clicked(object sender, EventArgs e)
    {
        bool ISABOUTPAGE = true;
        await Microsoft.Maui.Controls.Application.Current.MainPage.ShowPopupAsync(new WhatsNew(ISABOUTPAGE));
    }

}




/// <summary>
/// Hosts a ProjectDefaultsView with Accept and Cancel buttons, reports the outcome through
/// TempSettingsPageClosed and then pops itself from the main page's navigation stack.
/// </summary>
public class ChangeTempSettingsPage : BaseContentPage
{


    /// <summary>
    /// Raised with (false, null) on Cancel and (true, the prior values) on Accept, before the page
    /// is popped, so handlers run while it is still on the stack.
    /// </summary>
    public event EventHandler<TempSettingsEventArgs> TempSettingsPageClosed;

    private designIT7.Views.ProjectPages.ProjectDefaultsView mSettingsView;

    private Microsoft.Maui.Controls.Button mbtnAccept;

    private Microsoft.Maui.Controls.Button mbtnCancel;

    /// <summary>
    /// This page never alters the dictionary; Accept passes back the same instance the constructor
    /// received.
    /// </summary>
    private Dictionary<string, string> mPriorValues;

    /// <summary>
    /// The project defaults of a temporary job that only the next calculation uses; the
    /// screen's values are handed back on Accept.
    /// </summary>
    public ChangeTempSettingsPage(Dictionary<string, string> priorValues) : base(CustomControls.designITNavigationPage.eBackButtonStyle.None)
    {
        mPriorValues = priorValues;
        Title = "Settings for this calculation";
        // The view below is initialised from Globals.CurrentJobElement.PhoneTempJob, the shared
        // slot that CreateTempJob fills with a new project.
        CreateTempJob();
        mSettingsView = new designIT7.Views.ProjectPages.ProjectDefaultsView();
        mSettingsView.ProjectDefaultsViewInit(Globals.CurrentJobElement.PhoneTempJob, this, false);
        mbtnAccept = new Microsoft.Maui.Controls.Button() { Text = "Accept" };
        mbtnAccept.Clicked += MbtnAccept_Clicked;
        mbtnCancel = new Microsoft.Maui.Controls.Button() { Text = "Cancel" };
        mbtnCancel.Clicked += MbtnCancel_Clicked;
        Content = new ScrollView()
        {
            Content = new VerticalStackLayout()
            {
                Children = { mSettingsView, new HorizontalStackLayout() { Spacing = 10, HorizontalOptions = LayoutOptions.End, Children = { mbtnCancel, mbtnAccept } } }
            }
        };
    }

    private async void CreateTempJob()
    {

        var TempJob = await Globals.CreateNewProject();
        Globals.CurrentJobElement.PhoneTempJob = TempJob;

    }


    async void MbtnCancel_Clicked(object sender, EventArgs e)
    {
        // Checking for subscribers first avoids invoking a null event when nobody is listening.
        if (TempSettingsPageClosed is object)
        {
            TempSettingsPageClosed.Invoke(this, new TempSettingsEventArgs(false, null));
        }

        await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PopAsync();
    }

    async void MbtnAccept_Clicked(object sender, EventArgs e)
    {
        if (TempSettingsPageClosed is object)
        {
            TempSettingsPageClosed.Invoke(this, new TempSettingsEventArgs(true, mPriorValues));
        }

        await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PopAsync();
    }



    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Calls the view model's ChangeRegion on every appearance, not only once at construction.
        mSettingsView.viewmodel.ChangeRegion();
    }

}


    public partial class FullScreenSettingsPage : BaseContentPage
    {



        /// <summary>
        /// The fresh project that all three embedded views edit; SaveSettings persists it and
        /// copies it into the current job.
        /// </summary>
        solsaFen.Members.calsavikCS_Job SettingsProject;

        private GeneralSettingsView mGeneralSettingsView;

        public event EventHandler<string> CountryChecked;

        /// <summary>
        /// True when the page is the first-run setup; it decides the buttons, the title and where
        /// SaveSettings navigates.
        /// </summary>
        bool mFTUE;

        public event EventHandler CancelPressed;

        public FullScreenSettingsPage(bool isFTUE = false) : base(CustomControls.designITNavigationPage.eBackButtonStyle.None)
        {
            this.TitleType = eTitleType.ShowTitleImg;
            InitializeComponent();

            // Reading Result blocks the constructor until CreateNewProject completes, so
            // SettingsProject is set before any view is initialised with it.
            var task = Task.Run(() =>
            {
                return Globals.CreateNewProject();
            });


          
            SettingsProject = task.Result;

            // The general panel is only built outside first run, placed at column 1, row 2; on
            // first run mGeneralSettingsView stays null, which SaveSettings checks.
            if (!isFTUE)
            {
                mGeneralSettingsView = new GeneralSettingsView();
                mGrdSettings.Add(mGeneralSettingsView, 1, 2);
                mGeneralSettingsView.Init(SettingsProject);
            }

          

            mSpec.SpecifierViewInit(SettingsProject, true);

            mPrjtdflt.ProjectDefaultsViewInit(SettingsProject, this, true);

            mFTUE = isFTUE;


            // First run hides Cancel and relabels Next; normal mode collapses the logo row to zero
            // height instead.
            if (mFTUE)
            {
                btnCancel.IsVisible = false;
                btnNext.Text = "Continue";
                this.Title = "Welcome To DesignIT 7";
            }
            else
            {
                this.btnCancel.IsVisible = true;
                this.rowLogo.Height = 0;
                this.Title = "Settings";
            }

        }



        /// <summary>
        /// Name, company and email must all be present; the single | evaluates all three tests, and
        /// the message does not say which one is missing.
        /// </summary>
        async void btnNext_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(SettingsProject.SpecifierName) | string.IsNullOrEmpty(SettingsProject.SpecifierBusiness) | string.IsNullOrEmpty(SettingsProject.SpecifierEmail))
            {
                await Globals.MessageBox("Please make sure Specifier Name, Company and Email Address are entered", "");
            }
            else
            {

                bool complete = true;

                // Region and supplier preference are only demanded when SpecifierCountry is 0; for
                // example country 0 with a region but an empty preference shows the preference
                // message and nothing is saved, while any non-zero country skips both checks.
                if (SettingsProject.SpecifierCountry == 0)
                {
                    if (SettingsProject.ProjectRegion == null)
                    {
                        await Globals.MessageBox("Please enter a region", "");
                        complete = false;
                    }
                    else if (string.IsNullOrEmpty(SettingsProject.SupplierPreference))
                    {
                        await Globals.MessageBox("Please enter a Supplier Preference", "");
                        complete = false;
                    }
                }

                if (complete)
                {
                    SaveSettings();
                }
            }
        }

        /// <summary>
        /// Repeats the specifier check, then saves the project and specifier settings, the roof
        /// pitch (only when the general panel exists) and resets the analysis for the chosen
        /// country and region before navigating.
        /// </summary>
        async void SaveSettings()
        {


            if (string.IsNullOrEmpty(SettingsProject.SpecifierName) | string.IsNullOrEmpty(SettingsProject.SpecifierBusiness) | string.IsNullOrEmpty(SettingsProject.SpecifierEmail))
            {
                await Globals.MessageBox("Please make sure Specifier Name, Company and Email Address are entered", "");
            }
            else
            {

                DITSettings.SaveProjectAndSpecifierSettings(SettingsProject);
                if (mGeneralSettingsView != null)
                {
                    DITSettings.RoofPitch = mGeneralSettingsView.ViewModel.RoofPitch;
                }

                // The analysis is rebuilt from the project's country and region so later
                // calculations use the newly saved values.
                Globals.ResetAnalysis(SettingsProject.ProjectCountry, SettingsProject.ProjectRegion);
      

                // First run returns to the root page; otherwise the current job, if any, takes the
                // new settings and one page is popped.
                if (mFTUE)
                {
                    await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PopToRootAsync();

                }
                else
                {
                    if (Globals.CurrentJobElement.CurrentJob != null)
                    {
                        Globals.CurrentJobElement.CurrentJob.ResetProjectSettings(SettingsProject);
                    }
                    await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PopAsync();
                }
            }
        }



        /// <summary>
        /// Matches the EventHandler signature of RegistrationForm.RegistrationFinished and returns
        /// to the root page.
        /// </summary>
        async void FTUERegistrationFinished(object sender, EventArgs e)
        {
            await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PopToRootAsync();
        }

        async void btnCancel_Clicked(object sender, EventArgs e)
        {

            await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PopAsync();
        }
    }



    public partial class GeneralSettingsView : ContentView
{
    public GeneralSettingsViewModel ViewModel;

    public GeneralSettingsView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Must be called before ViewModel is read, since it stays null until then; the project becomes
    /// the view model and the binding context.
    /// </summary>
    public void Init(solsaFen.Members.calsavikCS_Job designITProject)
    {
        ViewModel = new GeneralSettingsViewModel(designITProject);
        this.BindingContext = ViewModel;
    }

    /// <summary>
    /// A null or empty supplier preference is passed on as an empty string; the push onto the
    /// navigation stack is not awaited.
    /// </summary>
    private void btnProductSelection_Clicked(object sender, EventArgs e)
    {
        var st = DITSettings.SuppPref;
        if (string.IsNullOrEmpty(st)) { st = ""; }
        Navigation.PushAsync(new TabbedUserProductPage(CustomControls.designITNavigationPage.eBackButtonStyle.Back, st, Globals.CurrentJobElement.CurrentAnalysis));
    }
}


    /// <summary>
    /// Collects specifier details into mTempJob, writes them as a JSON file and passes it to the
    /// platform upload service, or lets the user skip; either way it reports completion through
    /// RegistrationFinished.
    /// </summary>
    public class RegistrationForm : BaseContentPage
    {

        public event EventHandler RegistrationFinished;

        private designIT7.Views.ProjectPages.SpecifierView? mUserView;

        private Grid? mGrid;

        /// <summary>
        /// Filled by GetTempJob; its specifier fields are what BtnRegister_Clicked checks and
        /// WriteFTPFile serialises.
        /// </summary>
        solsaFen.Members.calsavikCS_Job mTempJob;

        private CustomControls.calsavikButton btnRegister, btnNotNow;
        /// <summary>
        /// The Register button's text doubles as its mode: while it equals this string the button
        /// sends the registration, otherwise it only continues.
        /// </summary>
        const string registerdit = "Register designIT";

        private CustomControls.CustomCheckBox chkDotNotShow;
        private calsavikPicker mWhatAmI;
        private Entry txtOther;
        /// <summary>
        /// The free-text box is shown only when the picked item reads "other" in any letter case.
        /// </summary>
        void Whatami_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mWhatAmI.SelectedItem.ToString().ToLower() == "other")
            {
                txtOther.IsVisible = true;
            }
            else
            {
                txtOther.IsVisible = false;
            }
        }

        /// <summary>
        /// The privacy address is looked up by supplier preference, expanded by Globals.ServerUrl
        /// and shown in a pushed page with a back button.
        /// </summary>
        void PrivacyTapped(object sender, EventArgs e)
        {
            BaseContentPage thispage = new BaseContentPage(designIT7.CustomControls.designITNavigationPage.eBackButtonStyle.Back);

            WebView webView = new() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Source = new UrlWebViewSource() { Url = Globals.ServerUrl(solsaFen.CALSAVIKExternal.GetStringForContext(DITSettings.SupplierPreferenceEnum, "PRIVACYURL")) } };
            thispage.Content = webView;
            App.Current.MainPage.Navigation.PushAsync(thispage);
        }

        /// <summary>
        /// Checking the box hides "Not now" and relabels the Register button "Continue", which
        /// BtnRegister_Clicked treats as the skip path.
        /// </summary>
        void chkChecked(object sender, EventArgs e)
        {
            if (chkDotNotShow.Checked)
            {
                btnNotNow.IsVisible = false;
                btnRegister.Text = "Continue";
            }
            else
            {
                btnNotNow.IsVisible = true;
                btnRegister.Text = registerdit;
            }
        }

        async void BtnNotNow_Clicked(object sender, EventArgs e)
        {
            PopMainPage();
        }

        /// <summary>
        /// With the register text and an email, the file is written, uploaded and Registered set to
        /// "true"; with an empty email only a message appears. With "Continue" and the box checked,
        /// Registered is set without any upload.
        /// </summary>
        async void BtnRegister_Clicked(object sender, EventArgs e)
        {

            if (btnRegister.Text == registerdit)
            {
                if (string.IsNullOrEmpty(mTempJob.SpecifierEmail))
                {
                    Globals.MessageBox("Please enter an email address", "designIT registration");
                }
                else
                {

                    // The file must be written first because the upload call takes its full path.
                    var filename = await WriteFTPFile();
                    DependencyService.Get<IFtpWebRequest>().upload("ftp://downloads.example", filename, "FTP_USER_PLACEHOLDER", "FTP_PASSWORD_PLACEHOLDER", "/httpdocs/designIT/designITReg");
                    Globals.MessageBox("The registration has been sent", "Registraion");
                    DITSettings.Registered = "true";
                    PopMainPage();
                }


            }
            else if (chkDotNotShow.Checked)
            {
                DITSettings.Registered = "true";
                PopMainPage();
            }


        }

        /// <summary>
        /// Copies the specifier fields into a RegDetails, joins the two address lines with a comma,
        /// serialises it with Newtonsoft and writes it to a new file in the temporary folder,
        /// returning the full path; on any exception it reports the error and returns an empty
        /// string.
        /// </summary>
        async Task<string> WriteFTPFile()
        {
            try
            {
                RegDetails reg = new RegDetails();

                reg.Address = mTempJob.SpecifierAddress1 + "," + mTempJob.SpecifierAddress2;
                reg.BusinessName = mTempJob.SpecifierBusiness;
                reg.City = mTempJob.SpecifierCity;
                reg.Email = mTempJob.SpecifierEmail;
                reg.Mobile = mTempJob.SpecifierMobile;
                reg.Phone = mTempJob.SpecifierPhone;
                reg.Postcode = mTempJob.SpecifierPostCode;
                reg.Specifier = mTempJob.SpecifierName;
                // WhatAmI stays null when nothing is picked; "other" takes the typed text instead
                // of the item itself.
                if (mWhatAmI.SelectedItem is object)
                {
                    if (mWhatAmI.SelectedItem.ToString().ToLower() == "other")
                    {
                        reg.WhatAmI = txtOther.Text;
                    }
                    else
                    {
                        reg.WhatAmI = mWhatAmI.SelectedItem.ToString();
                    }
                }

                var directoryinfo = Globals.GetTemporaryFolder();

                // A new GUID names each file, so repeated registrations never overwrite one
                // another.
                var filepath = "//" + Guid.NewGuid().ToString();


                var filename = directoryinfo.FullName + filepath;
                var fileinfo = new System.IO.FileInfo(System.IO.Path.Combine(filename));

                var fs = new System.IO.FileStream(fileinfo.FullName, System.IO.FileMode.Create);

                Newtonsoft.Json.Linq.JObject joa = Newtonsoft.Json.Linq.JObject.FromObject(reg);
                string txt = joa.ToString();
                // Disposing the writer also closes the underlying FileStream.
                using (StreamWriter writer = new StreamWriter(fs))
                {
                    await writer.WriteAsync(txt);
                    writer.Flush();
                    fs.Flush();

                }

                return fileinfo.FullName;

            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "Error");
    
                return "";
            }
        }

        
        async void GetTempJob()
        {
            mTempJob = await Globals.CreateNewProject();
        }

        /// <summary>
        /// Its property names become the JSON keys of the uploaded file.
        /// </summary>
        class RegDetails
        {

            public string Specifier { get; set; }
            public string BusinessName { get; set; }
            public string Email { get; set; }
            public string Phone { get; set; }
            public string Mobile { get; set; }
            public string Address { get; set; }
            public string City { get; set; }
            public string Postcode { get; set; }
            public string WhatAmI { get; set; }

        }

        /// <summary>
        /// Despite the name, nothing is popped here; the event is raised and navigation is left to
        /// its subscribers.
        /// </summary>
        async void PopMainPage()
        {

            if (RegistrationFinished is object)
            {
                RegistrationFinished.Invoke(this, new EventArgs());
            }
        }
    }
