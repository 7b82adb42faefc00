/*
 * Runs a two-step settings wizard on phones that edits a freshly created project holding the
 * specifier and project default settings. The constructor builds both steps up front and switches
 * between them by visibility, with mPageNo recording the current step. Next checks the specifier
 * fields before moving to step 2; on step 2 it checks the Australian region and supplier
 * preference and then calls SaveSettings. Saving writes the project and specifier settings, copies
 * the general settings when shown, and resets the analysis for the chosen country and region. It
 * then either opens the main phone page on first run or pops back and applies the settings to any
 * open job.
 */
using System;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Inputs;

using solsaFen.Engineering_Simple;
using solsaFen.Members;

using designIT7.ViewModels;
using designIT7.CustomControls;
using designIT7.Views;
using designIT7.Views.ProjectPages;
using designIT7.Helpers;
using solsaFen;

namespace designIT7.Views.Settings.Phone
{
	public class PhoneSettingsPage : BaseContentPage
    {
        ProjectDefaultsView? mProjectDefaultsView;
        SpecifierView? mSpecifierView;
        GeneralSettingsView? mGeneralSettingsView;

        Grid? mGrid;
        Button? mbtnNext;
		Button? mbtnBack;
		/// <summary>
		/// 1 while the specifier step shows, 2 while the defaults step shows.
		/// </summary>
		int mPageNo;

		/// <summary>
		/// Holds step 1; ProjectsSL holds step 2 and starts hidden.
		/// </summary>
		StackLayout? mStackSpecifier;
		StackLayout? ProjectsSL;
		Button? btnProducts;

		/// <summary>
		/// The project that holds the edited settings: the views write into it and SaveSettings
		/// reads from it.
		/// </summary>
		calsavikCS_Job SettingsProject;

		bool mFTUE;

		/// <summary>
		/// A two-page wizard: the specifier's details, then the project defaults (and, outside
		/// the first run, the general settings and the product choice).
		/// </summary>
		public PhoneSettingsPage(bool isFTUE) : base(isFTUE ? designITNavigationPage.eBackButtonStyle.None : designITNavigationPage.eBackButtonStyle.Back)
		{
			mFTUE = isFTUE;
			Title = isFTUE ? "Welcome To DesignIT 7" : "Settings";
			// Reading Result waits until the project has been created, so the views below are
			// always initialised with it.
			SettingsProject = Task.Run(() => Globals.CreateNewProject()).Result;
			mSpecifierView = new SpecifierView();
			mSpecifierView.SpecifierViewInit(SettingsProject, true);
			mStackSpecifier = new StackLayout() { Children = { mSpecifierView } };
			mProjectDefaultsView = new ProjectDefaultsView();
			mProjectDefaultsView.ProjectDefaultsViewInit(SettingsProject, this, true);
			// When the country changes, ProjectDefaultsChanged refreshes this view model and, if
			// it exists, the general settings one.
			mProjectDefaultsView.viewmodel.CountryChanged += ProjectDefaultsChanged;
			ProjectsSL = new StackLayout() { IsVisible = false, Children = { mProjectDefaultsView } };
			// Outside first run only, the general settings and the Products button are added; on
			// first run mGeneralSettingsView and btnProducts stay null.
			if (!isFTUE)
			{
				mGeneralSettingsView = new GeneralSettingsView();
				mGeneralSettingsView.Init(SettingsProject);
				ProjectsSL.Children.Add(mGeneralSettingsView);
				btnProducts = new Button() { Text = "Products" };
				btnProducts.Clicked += BtnProducts_Clicked;
				ProjectsSL.Children.Add(btnProducts);
			}
			// Back starts disabled because step 1 has no step before it.
			mbtnBack = new Button() { Text = "Back", IsEnabled = false };
			mbtnBack.Clicked += mbtnBack_Clicked;
			mbtnNext = new Button() { Text = "Next" };
			mbtnNext.Clicked += mbtnNext_Clicked;
			mPageNo = 1;
			// A star row for the scrolling content and an auto row for the buttons underneath.
			mGrid = new Grid() { RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto) } };
			mGrid.Add(new ScrollView() { Content = new VerticalStackLayout() { Children = { mStackSpecifier, ProjectsSL } } }, 0, 0);
			mGrid.Add(new HorizontalStackLayout() { Spacing = 10, HorizontalOptions = LayoutOptions.End, Children = { mbtnBack, mbtnNext } }, 0, 1);
			Content = mGrid;
		}

        private void ProjectDefaultsChanged(System.Object sender, System.EventArgs e)
        {
            mProjectDefaultsView.viewmodel.Refresh();
            if (!(mGeneralSettingsView == null))
                mGeneralSettingsView.ViewModel.Refresh();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
        }



        private void BtnProducts_Clicked(object sender, System.EventArgs e)
        {
            
            string m_vbPreffedSUp;
            m_vbPreffedSUp = designIT7.Helpers.DITSettings.SuppPref;

            // A null supplier preference becomes an empty string before it is passed to the
            // product page.
            if (string.IsNullOrEmpty(m_vbPreffedSUp))
                m_vbPreffedSUp = "";


            {
                // Android and iOS get the single product page and other platforms get the tabbed
                // one; the | on two bools evaluates both sides and gives the same result as ||.
                if (DeviceInfo.Platform == DevicePlatform.Android | DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    var pg = new UserProductPageSingle(designITNavigationPage.eBackButtonStyle.Back, m_vbPreffedSUp,Globals.CurrentJobElement.CurrentAnalysis);
                    Navigation.PushAsync(pg);
                }
                else
                {
                    var pg = new TabbedUserProductPage(designITNavigationPage.eBackButtonStyle.Back, m_vbPreffedSUp, Globals.CurrentJobElement.CurrentAnalysis);
                    Navigation.PushAsync(pg);
                }
            }
        }

        private async void RegistrationFinished(System.Object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }


        private async void mbtnNext_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                if (mPageNo == 1)
                {
                    // All three specifier fields must be non-empty; if any is missing, the message
                    // shows and the wizard stays on step 1.
                    if (string.IsNullOrEmpty(SettingsProject.SpecifierName) | string.IsNullOrEmpty(SettingsProject.SpecifierBusiness) | string.IsNullOrEmpty(SettingsProject.SpecifierEmail))
                    {
                        await Globals.MessageBox("Please make sure Specifier Name, Company and Email Address are entered", "");
                        return;
                    }

                    // Switch to step 2: hide the specifier, show the defaults, enable Back, and
                    // turn Next into Save.
                    mStackSpecifier.IsVisible = false;
                    ProjectsSL.IsVisible = true;
                    mbtnBack.IsEnabled = true;
                    mPageNo++;
                    mbtnNext.Text = "Save";

                    mbtnBack.Text = "Back";
                    return;
                }
                else
                {
                    bool canDo = true;

                    // Region and supplier preference are required only when the specifier country
                    // is Australia. Region is checked first, so each press shows at most one
                    // message.
                    if (SettingsProject.SpecifierCountry == solsaFen.calsavikEnumCountry.AUSTRALIA)
                    {
                        if (SettingsProject.ProjectRegion == null)
                        {
                            await Globals.MessageBox("Please enter a region", "");
                            canDo = false;
                        }
                        else if (string.IsNullOrEmpty(SettingsProject.SupplierPreference))
                        {
                            await Globals.MessageBox("Please enter a Supplier Preference", "");
                            canDo = false;
                        }
                    }

                    // SaveSettings is async void, so this call returns without waiting for it to
                    // finish.
                    if (canDo)
                        SaveSettings();
                }
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "Error");
            }
        }


        private async void SaveSettings()
        {
            // The specifier fields are checked again here because they are also required at save
            // time.
            if (string.IsNullOrEmpty(SettingsProject.SpecifierName) | string.IsNullOrEmpty(SettingsProject.SpecifierBusiness) | string.IsNullOrEmpty(SettingsProject.SpecifierEmail))
            {
                await Globals.MessageBox("Please make sure Specifier Name, Company and Email Address are entered", "");
                return;
            }


            DITSettings.SaveProjectAndSpecifierSettings(SettingsProject);

            if (!(mGeneralSettingsView == null))
            {
                // General settings exist only outside first run; their values are copied into
                // DITSettings.
                DITSettings.NominateCodes = mGeneralSettingsView.ViewModel.NominateCodes;
                DITSettings.RoofPitch = mGeneralSettingsView.ViewModel.RoofPitch;
            }

            // The analysis is reset with the project's country and region, not the specifier
            // country.
            Globals.ResetAnalysis(SettingsProject.ProjectCountry, SettingsProject.ProjectRegion);

            // On first run the page has no back button, so instead of popping it the main phone
            // page is shown.
            if (mFTUE)
                App.ShowPhoneMainPg();
            else
            {
                // An open job takes the new project settings; with no job, only the stored
                // settings change.
                if (Globals.CurrentJobElement.CurrentJob != null)
                    Globals.CurrentJobElement.CurrentJob.ResetProjectSettings(SettingsProject);
                await Application.Current.MainPage.Navigation.PopAsync();
            }
        }


        private async void FTUERegistrationFinished(System.Object sender, System.EventArgs e)
        {
            App.ShowMenuPage();
        }


        private void mbtnBack_Clicked(System.Object sender, System.EventArgs e)
        {
            // Back always returns to step 1 and restores the Next text.
            mStackSpecifier.IsVisible = true;
            ProjectsSL.IsVisible = false;
            mbtnBack.IsEnabled = false;

            mbtnNext.Text = "Next";
            mPageNo = 1;
        }
	}
}
