/*
 * Base page for an open project: it builds the desktop menu bar and saves and closes the job held
 * in Globals.CurrentJobElement. A save to a known file name serialises the job to JSON and writes
 * it through DoSave. Save As, or a job with no file yet, goes through the platform file saver. On
 * Android a job with no file instead gets a naming page, and Pg_ProjectSaved writes the file into
 * the project folder when that page reports a name. Quit and Close Project first ask through
 * Globals.CheckChangeJob and stop if a requested save fails.
 */
using solsaFen;
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Newtonsoft.Json.Linq;
using System.Text;
using designIT7.CustomControls;
using designIT7.Helpers;
using designIT7.Models;
using designIT7.Services;
using designIT7.ViewModels;
using designIT7.Views.Literature;
using Microsoft.Maui.ApplicationModel;

namespace designIT7.Views.ProjectPages
{
    public partial class BaseProjectPage : BaseContentPage
    {
        /// <summary>
        /// Stored by the second constructor and passed to every save and to the web hole page; the
        /// parameterless constructor leaves it at its default value.
        /// </summary>
        calsavikEnumSystem mWhichSystem;

        /// <summary>
        /// Raised by Pg_ProjectSaved with the outcome of the Android naming-page save, true only
        /// when DoSave wrote the file.
        /// </summary>
        public EventHandler<bool> ProjectSaved;
        public EventHandler FileOpened;

        /// <summary>
        /// The save items are kept as fields so a later save can refresh Save As, which stays
        /// disabled while Globals.DESIGNIT_EXPIRED is true.
        /// </summary>
        protected MenuFlyoutItem mnuSave;
        protected MenuFlyoutItem mnuSaveAs;
        protected MenuFlyoutItem mnuDesignCert;
        protected MenuFlyoutItem mnuProducerStmt;

        /// <summary>
        /// Builds no menus and leaves the system unset.
        /// </summary>
        public BaseProjectPage()
        {
        }

        /// <summary>
        /// A page of an open project: its system is the one every save uses, and on a desktop its
        /// menu bar holds the project's commands.
        /// </summary>
        public BaseProjectPage(calsavikEnumSystem whichsystem, designITNavigationPage.eBackButtonStyle backbuttonstyle) : base(backbuttonstyle)
        {
            mWhichSystem = whichsystem;
            CreateProjectMenus();
        }

        /// <summary>
        /// Builds the File, Reports, Tools and Information menus in that order; each call adds them
        /// to MenuBarItems again, so it runs once, from the constructor.
        /// </summary>
        private void CreateProjectMenus()
        {
            mnuSave = ProjectMenuItem("Save", MnuSave_Clicked);
            mnuSaveAs = ProjectMenuItem("Save As...", MnuSaveAs_Clicked);
            mnuSaveAs.IsEnabled = !Globals.DESIGNIT_EXPIRED;
            mnuDesignCert = ProjectMenuItem("Design Certificate", DCert_Clicked);
            mnuProducerStmt = ProjectMenuItem("Producer Statement", ProdStmt_Clicked);
            MenuBarItem file = new MenuBarItem() { Text = "File" };
            file.Add(mnuSave);
            file.Add(mnuSaveAs);
            file.Add(ProjectMenuItem("Close Project", MnuCloseProject_Clicked));
            file.Add(ProjectMenuItem("Quit", mnuQuit_Clicked));
            MenuBarItem reports = new MenuBarItem() { Text = "Reports" };
            reports.Add(mnuDesignCert);
            reports.Add(mnuProducerStmt);
            MenuBarItem tools = new MenuBarItem() { Text = "Tools" };
            tools.Add(ProjectMenuItem("Web Hole Calculator", webHole_Clicked));
            tools.Add(ProjectMenuItem("Slope Calculator", slopeCal_Clicked));
            MenuBarItem info = new MenuBarItem() { Text = "Information" };
            info.Add(ProjectMenuItem("Installation Details", mnuDetails_Clicked));
            info.Add(ProjectMenuItem("Literature", mnuLit_Clicked));
            info.Add(ProjectMenuItem("Health, Safety and Storage", mnuInfo_Clicked));
            MenuBarItems.Add(file);
            MenuBarItems.Add(reports);
            MenuBarItems.Add(tools);
            MenuBarItems.Add(info);
        }

        private static MenuFlyoutItem ProjectMenuItem(string text, EventHandler clicked)
        {
            MenuFlyoutItem item = new MenuFlyoutItem() { Text = text };
            item.Clicked += clicked;
            return item;
        }

        /// <summary>
        /// An exception thrown while the certificate is shown is put in a message box instead of
        /// escaping this async void handler.
        /// </summary>
        private async void DCert_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                Globals.ShowDesignCertificate(this.Width, this.Height);   
            }
            catch (Exception ex)
            {
                await Globals.MessageBox(ex.Message, "");
            }
        }

        private async void ProdStmt_Clicked(object sender, EventArgs e)
        {
            try
            {
                Globals.ShowProducerStatement(this.Width, this.Height);
            }
            catch (Exception ex)
            {
                await Globals.MessageBox(ex.Message, "");
            }
        }

        /// <summary>
        /// Quit asks whether to save first: Cancel keeps the window open, Save must succeed before
        /// it closes, and any other answer closes without saving.
        /// </summary>
        private async void mnuQuit_Clicked(object sender, EventArgs e)
        {
            eCloseJob retstr = await Globals.CheckChangeJob();
            if (retstr != eCloseJob.Cancel)
            {
                // With no file name on Android, DoSaveProject pushes the naming page and returns
                // false, so Quit stops here and the window stays open.
                if (retstr == eCloseJob.Save)
                {
                    //Save
                    if (!await DoSaveProject(mWhichSystem, Globals.CurrentJobElement.FullFileName))
                    {
                        return;
                    }
                }
                // The window closes only once a chosen save has worked.
                Application.Current?.CloseWindow(Application.Current.MainPage.Window);
            }
        }

        private async void mnuDetails_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Commercial jobs get the commercial details; every other system, and no job at
                // all, gets the houses details.
                if (Globals.CurrentJobElement.CurrentJob != null && Globals.CurrentJobElement.CurrentJob.WhichSystem == calsavikEnumSystem.COMMERCIAL)
                {
                    await Navigation.PushAsync(new InstallationNotes.DetailsPage(DetailsPageViewModel.calsavikStartUpDisplay.Commercial, designITNavigationPage.eBackButtonStyle.Back));
                }
                else 
                {
                    await Navigation.PushAsync(new InstallationNotes.DetailsPage(DetailsPageViewModel.calsavikStartUpDisplay.Houses, designITNavigationPage.eBackButtonStyle.Back));
                }
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "mnuDetails_Clicked");
            }
        }

        private async void mnuLit_Clicked(object sender, EventArgs e)
        {
            NewLiteraturePage mp = new NewLiteraturePage();
            await Navigation.PushAsync(mp);
        }

        private async void webHole_Clicked(object sender, EventArgs e)
        {
            // Opens the simple-holes screen under the Flooring menu, using the current job's
            // supplier preference, so a current job must exist.
            DITMenuItem mi = new DITMenuItem()
            {
                Screen = "FLOORJOIST_SIMPLEHOLES",
                TopMenu = "Flooring"
            };
            await Navigation.PushAsync(new SimpleContentPage(mWhichSystem, Globals.CurrentJobElement.CurrentJob.SupplierPreference, mi, designITNavigationPage.eBackButtonStyle.Back));
        }

        private async void slopeCal_Clicked(object sender, EventArgs e)
        {
            SlopePopup popup = new SlopePopup();
            // The slope calculator shows as a popup over the main page rather than being pushed
            // onto the navigation stack.
            await Application.Current.MainPage.ShowPopupAsync(popup, default(System.Threading.CancellationToken));
        }

        private async void mnuInfo_Clicked(object sender, EventArgs e)
        {
            try
            {
                NewInformationView iy = new NewInformationView();
                await Navigation.PushAsync(iy);
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "mnuInfo_Clicked");
            }
        }

        private async void MnuCloseProject_Clicked(object sender, EventArgs e)
        {
            // DoCloseProject is async void, so this handler returns before the close has finished.
            DoCloseProject();
        }
        private async void MnuSave_Clicked(object sender, EventArgs e)
        {
            // An empty FullFileName makes DoSaveProject skip the direct write and take the Save As
            // route.
            await DoSaveProject(mWhichSystem, Globals.CurrentJobElement.FullFileName);
        }

        private async void MnuSaveAs_Clicked(object sender, EventArgs e)
        {
            // The empty name always sends the save through the file saver (or, on Android with no
            // file yet, the naming page), even when the job already has a file.
            await DoSaveProject(mWhichSystem,"");
        }

        /// <summary>
        /// Returns true only when a file was written now; the Android naming-page route returns
        /// false at once and reports its outcome later through ProjectSaved.
        /// </summary>
        public async Task<bool> DoSaveProject(calsavikEnumSystem whichsystem, string FileName)
        {
            try
            {
                string sstr, recentFolder;
                List<string> recentfiles;
                if (!string.IsNullOrEmpty(FileName))
                {
                    // we have a standard name
                    string jsonstr = JObject.FromObject(Globals.CurrentJobElement.CurrentJob).ToString();
                    bool retVal = await DoSave(FileName, jsonstr);
                    // Refreshed only after a successful DoSave.
                    if (retVal)
                    {
                        Globals.RefreshSavedJson();
                    }
                    // The project file name display is refreshed whether or not the write worked.
                    ChangeProjectFileName();
                    return retVal;
                }
                sstr = Globals.CurrentJobElement.FullFileName;
                // A phone names a new project on its own page, which saves it in the project folder.
                if (Globals.DevicePlatform == DevicePlatform.Android && string.IsNullOrEmpty(sstr))
                {
                    AndroidSaveProjectPage pg = new AndroidSaveProjectPage(Globals.CurrentJobElement.CurrentJob.ProjectName ?? "");
                    pg.ProjectSaved += Pg_ProjectSaved;
                    await Navigation.PushAsync(pg);
                    // Nothing has been saved yet; Pg_ProjectSaved does the save once the page
                    // reports a name.
                    return false;
                }
                // The suggested name is the current file name, then the project name, then
                // "Tempfilename"; for example a job named "Smith" with no file suggests "Smith"
                // plus a suffix.
                if (string.IsNullOrEmpty(sstr))
                {
                    if (!string.IsNullOrEmpty(Globals.CurrentJobElement.CurrentJob.ProjectName))
                    {
                        sstr = Globals.CurrentJobElement.CurrentJob.ProjectName;
                    }
                    else
                    {
                        sstr = "Tempfilename";
                    }
                }
                CreateValidFileNameExtension(ref sstr);

                // The recent list is read before the save so it can be stored again with the
                // chosen path added.
                recentfiles = Globals.GetRecentFiles(whichsystem);
                recentFolder = FileSystem.Current.AppDataDirectory;
                // The dialog starts in the app data folder, or in the project folder when that
                // path is blank.
                if (string.IsNullOrWhiteSpace(recentFolder))
                {
                    recentFolder = Globals.GetProjectFolder().FullName;
                }
                // The saver gets the whole job as UTF-8 JSON in memory, the same text DoSave
                // writes.
                byte[] saveJson = GetJsonBytes();
                MemoryStream stream = new(saveJson);
                FileSaverResult result = await FileSaver.Default.SaveAsync(recentFolder, sstr, stream);
                if (result.IsSuccessful)
                {
                    Globals.RefreshSavedJson();
                    mnuSaveAs.IsEnabled = !Globals.DESIGNIT_EXPIRED;
                    Globals.SaveRecentFiles(whichsystem, recentfiles, result.FilePath);
                    // On Android this point is reached only when FullFileName is already set, and
                    // that name is kept; elsewhere the chosen path becomes FullFileName and its
                    // folder the default save folder.
                    if (Globals.DevicePlatform != DevicePlatform.Android)
                    {
                        //save returns the full filepath
                        FileInfo NewFI = new FileInfo(result.FilePath);
                        DITSettings.SaveFolder = NewFI.DirectoryName;
                        Globals.CurrentJobElement.FullFileName = NewFI.FullName;
                        // Only a successful result gets here, so this does not throw.
                        result.EnsureSuccess();
                    }
                    stream.Flush();
                    stream.Close();
                    ChangeProjectFileName();
                    return true;
                }
                else
                {
                    // Any unsuccessful saver result gets the same message and a false return.
                    await Globals.MessageBox("There was a problem saving this file.", "Save Project");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported and turned into false, so Quit and Close Project do not
                // go on.
                Globals.HandleException(ex, "DoSaveProject");
                return false;
            }
        }

        private byte[] GetJsonBytes()
        {
            string json = JObject.FromObject(Globals.CurrentJobElement.CurrentJob).ToString();
            byte[] saveJson = Encoding.UTF8.GetBytes(json);
            return saveJson;
        }

        /// <summary>
        /// A suffix is added only when the name ends with none of the three known suffixes; a
        /// commercial job gets the commercial suffix, any other the standard one, so "Job1" becomes
        /// "Job1" plus that suffix.
        /// </summary>
        private void CreateValidFileNameExtension(ref string filename)
        {
            bool isCommercial = Globals.CurrentJobElement.CurrentJob.WhichSystem == calsavikEnumSystem.COMMERCIAL;
            bool checkIt = filename.ToLower().EndsWith(Constants.FILENAME_SUFFIX,StringComparison.CurrentCulture)
             | filename.ToLower().EndsWith(Constants.MAC_FILENAME_SUFFIX, StringComparison.CurrentCulture)
             | filename.ToLower().EndsWith(Constants.FILENAME_SUFFIX_COMMERCIAL, StringComparison.CurrentCulture);
            if (!checkIt)
            {
                if (isCommercial)
                {
                    filename = filename + Constants.FILENAME_SUFFIX_COMMERCIAL;
                }
                else
                {
                    filename = filename + Constants.FILENAME_SUFFIX;
                }
            }
        }

        /// <summary>
        /// Handler for the naming page: the name gets its suffix and is placed in the project
        /// folder; an existing file is refused rather than overwritten.
        /// </summary>
        private async void Pg_ProjectSaved(object sender, string e)
        {


            CreateValidFileNameExtension(ref e);

            FileInfo NewFI = new FileInfo(Path.Combine(Globals.GetProjectFolder().FullName, e));
            bool ret;
            if (NewFI.Exists)
            {
                await DisplayAlert("Save Project", "The file '" + e + "' already exists. Please choose another name", "ok");
                ret = false;
            }
            else
            {
                // Refreshed only after a successful write, as in DoSaveProject.
                string jsonstr = JObject.FromObject(Globals.CurrentJobElement.CurrentJob).ToString();
                ret = await DoSave(NewFI.FullName, jsonstr);
                if (ret)
                {
                    //this is cumbersome, but these variables are used for the saves anywhere it seems (save, change project name etc)
                    Globals.CurrentJobElement.FullFileName = NewFI.FullName;
                    Globals.RefreshSavedJson();
                }
            }
            // Listeners get the outcome and the naming page is popped in every case, so a refused
            // name means starting the save again.
            ProjectSaved?.Invoke(this, ret);
            await Navigation.PopAsync();
        }

        /// <summary>
        /// A picker failure is shown as an alert, with "File open failed." when the exception has
        /// no message.
        /// </summary>
        public async Task PickAndShow(PickOptions options)
        {
            try
            {
                FileResult result = await FilePicker.Default.PickAsync(options);
            }
            catch (Exception ex)
            {
                string msg = ex != null && !string.IsNullOrEmpty(ex.Message) ? ex.Message : "File open failed.";
                Application.Current?.MainPage?.DisplayAlert("Error", msg, "OK");
            }
        }

        /// <summary>
        /// Writes the JSON to the given path and on success makes it the job's file and refreshes
        /// the shown name; failures are reported and return false.
        /// </summary>
        private async Task<bool> DoSave(string FullFileName, string jsonstr)
        {
            try
            {
                // File.OpenWrite does not truncate, so the old file is deleted first so that no
                // tail of a longer previous save stays behind.
                if (File.Exists(FullFileName))
                {
                    File.Delete(FullFileName);
                }
                FileStream stream = File.OpenWrite(FullFileName);
                StreamWriter writer = new StreamWriter(stream);
                await writer.WriteAsync(jsonstr);
                writer.Flush();
                stream.Flush();
                writer.Close();
                stream.Close();
                Globals.CurrentJobElement.FullFileName = FullFileName;
                ChangeProjectFileName();
                return true;
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "DoSave");
                return false;
            }
        }

        /// <summary>
        /// Closes the project after an optional save, replacing the job and popping the page;
        /// Cancel, or a requested save that fails, leaves the project open.
        /// </summary>
        public async void DoCloseProject()
        {
            eCloseJob retstr = eCloseJob.Cancel;
            // On a Mac the save happens without asking unless DESIGNIT_EXPIRED is set, in which
            // case the usual question is asked.
            if (Globals.DeviceDisplayDetail == eDeviceDetail.Mac & !Globals.DESIGNIT_EXPIRED)
            {
                // on a Mac a dialog box does not appear for this, so instead always save
                retstr = eCloseJob.Save;
            }
            else
            {
                retstr = await Globals.CheckChangeJob();
            }
            if (retstr != eCloseJob.Cancel)
            {
                if (retstr == eCloseJob.Save)
                {
                    //Save
                    if (!await DoSaveProject(mWhichSystem, Globals.CurrentJobElement.FullFileName))
                    {
                        return;
                    }
                }
                // A new empty job replaces the old one before the page is popped, once any
                // requested save has succeeded.
                Globals.CreateNewJobElement();
                await Application.Current.MainPage.Navigation.PopAsync();
            }
        }

        private async void FileIsOpen(object sender, EventArgs e)
        {
            // Passes the notice on as FileOpened with this page as the sender.
            FileOpened?.Invoke(this, new EventArgs());
        }
    }
}
