/*
 * Drives the app's project-file work end to end through its own pages: each test starts the host
 * as a desktop or a phone through StartMenuTests.Drive, presses and types as a user would, then
 * checks the pages showing, the current job and the files on disk. The helpers share the static
 * state in Globals.CurrentJobElement, which Job reads, and in DITSettings, which Settings fills
 * before the host starts. Each test works in a fresh data folder. Some tests write a project with
 * WriteProject in the before hook, so the file already exists when the host opens it at start. The
 * xUnit Collection attribute keeps these tests from running in parallel with the other "App" tests
 * that share this static state.
 */
using designIT7.CustomControls;
using designIT7.Helpers;
using designIT7.Host;
using designIT7.Models;
using designIT7.Views;
using designIT7.Views.MenuPages;
using designIT7.Views.MenuPagesPhone;
using designIT7.Views.ProjectPages;
using Microsoft.Maui.Controls;
using Newtonsoft.Json.Linq;
using solsaFen.Members;
using Stubs;
using Syncfusion.Maui.ListView;
using Xunit;
using static designIT7.Tests.Jobs.UserDrives;

namespace designIT7.Tests.Jobs
{
    /// <summary>
    /// The project-file jobs driven as a user drives them, from the host's start.
    /// </summary>
    [Collection("App")]
    public class ProjectFileTests
    {
        #region Driving the app

        /// <summary>
        /// Read again at every use, so it reflects whatever the last open or close left; the close
        /// tests show it is null once a project is closed.
        /// </summary>
        static calsavikCS_Job Job => Globals.CurrentJobElement.CurrentJob;

        static void Choose(MenuItem item)
        {
            ((IMenuItemController)item).Activate();
            // Settle lets the work the item's handler starts finish before the caller asserts on
            // it.
            Settle();
        }

        // The row a list shows for an item (the list's own cells, as a screen would realise them).
        static View Row(Microsoft.Maui.Controls.ListView list, int index)
        {
            // TemplatedItems makes the cell from the list's own template, so a row's view exists
            // without a drawn screen; index follows the list's item order, and the cast assumes
            // the template yields a ViewCell.
            return ((ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[index]).View;
        }

        static ImageButton RowButton(View row, string image)
        {
            // Row buttons are told apart only by their image file; First throws when the row has
            // no button with that image.
            return row.GetVisualTreeDescendants().OfType<ImageButton>().First(b => ((FileImageSource)b.Source).File == image);
        }

        // A country stored (not the first use) and the quick menu chosen.
        static void Settings()
        {
            DITSettings.Country = "New Zealand";
            DITSettings.ProjectWindClassNZ = "Medium";
            // AddMember finds the quick-menu screen buttons by Tag, so the quick menu must be on.
            DITSettings.UseFastMenu = true;
        }

        // Started as the host starts a desktop, the licence agreed and What's New closed.
        static void Desktop(string data, Action<FullVersionRootPage> work, string fileToOpen = null, Action before = null)
        {
            // false starts the desktop host. The before hook runs Settings first and then the
            // test's own setup, so a test can override the defaults (the Australian test does).
            // fileToOpen is the file named at start.
            StartMenuTests.Drive(false, w =>
            {
                FullVersionRootPage root = (FullVersionRootPage)Showing;
                // The licence is agreed first; Single fails unless exactly one What's New popup is
                // open afterwards.
                Press(root.FindByName<Button>("btnAgree"));
                Press(PlatformStandIn.OpenPopups.OfType<WhatsNew>().Single(), "Close");
                // The work runs synchronously inside the driver, so the test has finished when
                // Drive returns.
                work(root);
                return Task.CompletedTask;
            }, () => { Settings(); before?.Invoke(); }, data, fileToOpen);
        }

        // Started as a phone, agreed, and the project page opened from the main menu.
        static void Phone(string data, Action<PhoneProjectNew> work)
        {
            // true starts the phone host; no before hook is passed, only the shared settings.
            StartMenuTests.Drive(true, w =>
            {
                Press(Showing.FindByName<Button>("btnAgree"));
                Layout(Showing);
                Press(Showing, "Open Project");
                // The cast throws unless "Open Project" left the phone project page showing.
                work((PhoneProjectNew)Showing);
                return Task.CompletedTask;
            }, Settings, data);
        }

        // A quick-menu screen of the project page: span typed, calculated, the first result added.
        static void AddMember(NewDesktopProjectPage project, string screen, string span)
        {
            // A screen's button carries the screen ID as its Tag, so screen is an ID such as
            // "FLOORJOISTNOLOAD".
            Tap(project.GetVisualTreeDescendants().OfType<calsavikExtendedButton>().First(b => b.Tag == screen));
            SimpleContentPage page = (SimpleContentPage)Showing;
            // The span goes into the first enabled entry that is still empty, so this depends on
            // the order of the screen's entries.
            page.DataEntryView.GetVisualTreeDescendants().OfType<Entry>().First(e => e.IsEnabled && string.IsNullOrEmpty(e.Text)).Text = span;
            Press(page.DataEntryView.FindByName<Button>("btnCalc"));
            ResultsSummaryDesktopView results = page.GetVisualTreeDescendants().OfType<ResultsSummaryDesktopView>().Single();
            // Selecting the first result in the results list chooses the design that "Add to
            // project" adds.
            results.GetVisualTreeDescendants().OfType<CollectionView>().Single().SelectedItem = results.viewModel.ResultsItems[0];
            // The answer is queued before the press that needs it, since the prompt comes up
            // during the add.
            PlatformStandIn.Answer("Back");
            Press(results, "Add to project");
        }

        static NewDesktopProjectPage NewHousesProject(FullVersionRootPage root, params string[] screens)
        {
            Menu(root, "New Houses Project");
            NewDesktopProjectPage project = (NewDesktopProjectPage)Showing;
            foreach (string screen in screens)
            {
                // Every member uses a 3.6 span and is added in the order the screens are given, so
                // the list follows that order: "FLOORJOISTNOLOAD", "DECKJOIST" gives FJ, DJ.
                AddMember(project, screen, "3.6");
            }
            return project;
        }

        // A project file of floor joists designed by the engine as the quick menu's screen designs them.
        static void WriteProject(string file, params string[] codes)
        {
            // Result blocks until the async project creation finishes.
            calsavikCS_Job job = Globals.CreateNewProject().Result;
            job.ProjectName = Path.GetFileNameWithoutExtension(file);
            // The job must be current before ResetAnalysis, because CurrentAnalysis is reached
            // through the current element.
            Globals.CurrentJobElement = new JobElement() { CurrentJob = job };
            Globals.ResetAnalysis(job);
            foreach (string code in codes)
            {
                var design = Globals.CurrentJobElement.CurrentAnalysis.CreateSimpleDesign(job.ProjectWindClass, job.ProjectSnowClass);
                // The member code is spliced into a fixed input string, so each code gives a
                // member with the same design inputs.
                design.AnalyseMember("SCREENüFLOORJOISTNOLOADþMEMBERü" + code + "þPRODUCTüALLþSPAN_Mü3.6þSPANTYPEüSINGLEþJOIST_SPACINGü400þFLOORDLü40þLIVELOADü1.5", out _, false);
                // The first refined result becomes the member, as AddMember picks the first result
                // on screen.
                job.Members.Add(design.CreateMember(design.RefinedResults[0]));
            }
            // Serialised with JObject, as Json does, so a file written here can be compared as
            // text with Json(Job) after it is opened.
            File.WriteAllText(file, JObject.FromObject(job).ToString());
            // A new element replaces the one holding this job, so the host starts without it open.
            Globals.CreateNewJobElement();
        }

        /// <summary>
        /// Single fails when the page holds no member list or more than one.
        /// </summary>
        static MemberListView MemberList(Page project) => project.GetVisualTreeDescendants().OfType<MemberListView>().Single();

        /// <summary>
        /// Comparing this text with a saved file checks that every serialised field survives a save
        /// or an open unchanged.
        /// </summary>
        static string Json(calsavikCS_Job job) => JObject.FromObject(job).ToString();

        #endregion

        [Fact]
        public void NewHousesProjectSavedClosedAndOpenedFromTheRecentListIsTheSame()
        {
            string data = NewDataFolder();
            Desktop(data, root =>
            {
                NewDesktopProjectPage project = NewHousesProject(root, "FLOORJOISTNOLOAD", "DECKJOIST");
                // Adding members marks the job as changed.
                Assert.True(Globals.CurrentJobElement.Dirty());
                string file = Path.Combine(PlatformStandIn.DocumentsFolder, "House.dit");
                // The queued path answers the save dialog.
                PlatformStandIn.Answer(file);
                Menu(project, "Save");
                // Saving finishes asynchronously; the dirty flag clearing marks it done.
                WaitFor(() => !Globals.CurrentJobElement.Dirty());
                string saved = File.ReadAllText(file);
                Assert.Equal(Json(Job), saved);

                Menu(project, "Close Project");
                Assert.Same(root, Showing);
                Assert.Null(Job);
                Menu(root, "Open Houses Project");
                SfListView recent = Showing.FindByName<SfListView>("lstView");
                // The recent list must hold exactly one entry for the saved file; tapping it opens
                // the file.
                recent.Tap(recent.ItemsSource.Cast<RecentFile>().Single(f => f.FileName == file));
                WaitFor(() => Showing is NewDesktopProjectPage);

                Assert.IsType<NewDesktopProjectPage>(Showing);
                Assert.Equal(new[] { "FJ", "DJ" }, MemberList(Showing).ViewModel.Designs.Select(m => m.MemberCode));
                // A capacity ratio above zero shows the reopened member still has design results.
                Assert.True(((calsavikCS_Member)Job.Members[0]).Results.CapacityRatio > 0);
                Assert.Equal(saved, Json(Job));
                // A project just opened counts as unchanged.
                Assert.False(Globals.CurrentJobElement.Dirty());
            });
        }

        [Fact]
        public void NewCommercialProjectIsSavedAsACommercialFile()
        {
            string data = NewDataFolder();
            Desktop(data, root =>
            {
                Menu(root, "New Commercial Project");
                // A new commercial project shows its own agreement popup, which must be agreed
                // before the project page appears.
                Press(PlatformStandIn.OpenPopups.Single().FindByName<Button>("btnAgree"));
                Page project = Showing;
                Assert.IsType<NewDesktopProjectPage>(project);
                Assert.Equal(solsaFen.calsavikEnumSystem.COMMERCIAL, Job.WhichSystem);
                Assert.Single(project.GetVisualTreeDescendants().OfType<FastMenuView_Commercial>());
                Menu(project, "Save");
                WaitFor(() => !Globals.CurrentJobElement.Dirty());
                Assert.EndsWith(Constants.FILENAME_SUFFIX_COMMERCIAL, Globals.CurrentJobElement.FullFileName);
                // The commercial recent list holds just this file, so a commercial save is listed
                // separately.
                Assert.Equal(Globals.CurrentJobElement.FullFileName, Globals.GetRecentFiles(solsaFen.calsavikEnumSystem.COMMERCIAL).Single());

                Menu(project, "Web Hole Calculator");
                Assert.Equal("FLOORJOIST_SIMPLEHOLES", Assert.IsType<SimpleContentPage>(Showing).ViewModel.ScreenObj.ID);
                // Any error alert would be recorded in Asked with this prefix.
                Assert.DoesNotContain(PlatformStandIn.Asked, a => a.StartsWith("Alert 'Error"));
            });
        }

        [Fact]
        public void AProjectNamedAtStartOpensAfterTheAgreementAndOneBrowsedForOpensToo()
        {
            string data = NewDataFolder();
            string file = Path.Combine(data, "Two joists.dit");
            Desktop(data, root =>
            {
                // The file named at start opens only after the agreement and What's New, which
                // Desktop has already dealt with.
                WaitFor(() => Showing is NewDesktopProjectPage);
                Assert.IsType<NewDesktopProjectPage>(Showing);
                Assert.Equal(file, Globals.CurrentJobElement.FullFileName);
                Assert.Equal(2, Job.Members.Count);

                Menu(Showing, "Close Project");
                Menu(root, "Open Houses Project");
                PlatformStandIn.Answer(file);
                // Browse takes the queued path as the picked file.
                Press(Showing.FindByName<Button>("btnBrowse"));
                WaitFor(() => Showing is NewDesktopProjectPage);
                Assert.IsType<NewDesktopProjectPage>(Showing);
                // The reopened job serialises to the same text WriteProject wrote.
                Assert.Equal(File.ReadAllText(file), Json(Job));
            }, file, () => WriteProject(file, "FJ1", "FJ2"));
        }

        [Theory]
        [InlineData("Save", true, true)]
        [InlineData("Don't Save", true, false)]
        [InlineData("Cancel", false, false)]
        public void ClosingAChangedProjectAsksWhetherToSave(string answer, bool closes, bool saved)
        {
            string data = NewDataFolder();
            Desktop(data, root =>
            {
                Menu(root, "New Houses Project");
                NewDesktopProjectPage project = (NewDesktopProjectPage)Showing;
                Press(MemberList(project), "Options");
                // Renaming marks the job as changed, so closing asks about saving.
                Showing.GetVisualTreeDescendants().OfType<ProjectDetailsView>().Single().FindByName<Entry>("txtProjectName").Text = "Shed";
                Showing.Navigation.PopAsync();
                // PopAsync leaves the options page; Settle lets the pop finish before the menu is
                // used.
                Settle();

                Menu(project, "Close Project");
                Press(PlatformStandIn.OpenPopups.OfType<CheckChangeJob>().Single(), answer);
                // For Cancel the wait ends at once, since nothing closes.
                WaitFor(() => Showing != project || !closes);
                Assert.Equal(closes ? root : project, Showing);
                Assert.Equal(closes, Job == null);
                // A save made from this prompt without a path lands as the project name plus
                // ".dit" in the AppData folder under the data folder.
                Assert.Equal(saved, File.Exists(Path.Combine(data, "AppData", "Shed.dit")));
            });
        }

        [Fact]
        public void ClosingAProjectWhoseSaveFailsKeepsItOpen()
        {
            string data = NewDataFolder();
            string folder = Path.Combine(data, "Gone");
            string file = Path.Combine(folder, "Shed.dit");
            Desktop(data, root =>
            {
                WaitFor(() => Showing is NewDesktopProjectPage);
                NewDesktopProjectPage project = (NewDesktopProjectPage)Showing;
                Press(MemberList(project), "Options");
                Showing.GetVisualTreeDescendants().OfType<ProjectDetailsView>().Single().FindByName<Entry>("txtProjectName").Text = "Shed 2";
                Showing.Navigation.PopAsync();
                Settle();
                // The opened file's folder is removed, so saving to the project's own path fails.
                Directory.Delete(folder, true);

                Menu(project, "Close Project");
                Press(PlatformStandIn.OpenPopups.OfType<CheckChangeJob>().Single(), "Save");
                Settle();
                Assert.Same(project, Showing);
                // The page stays and the job keeps the unsaved name.
                Assert.Equal("Shed 2", Job.ProjectName);
            }, file, () => { Directory.CreateDirectory(folder); WriteProject(file, "FJ1"); });
        }

        [Fact]
        public void AustralianProjectOfTheSecondSupplierKeepsItWhenItsOptionsOpen()
        {
            Desktop(NewDataFolder(), root =>
            {
                Menu(root, "New Houses Project");
                Press(MemberList((NewDesktopProjectPage)Showing), "Options");
                // Opening the options page must not reset the supplier on the job or in the
                // settings.
                Assert.Equal("NTT", Job.SupplierPreference);
                Assert.Equal("NTT", DITSettings.SuppPref);
            }, before: () => { DITSettings.Country = "Australia"; DITSettings.ProjectRegion = "NSW"; DITSettings.SuppPref = "NTT"; });
        }

        [Fact]
        public void DetailsSpecifierDefaultsAndSnowEnteredAreSavedWithTheProject()
        {
            string data = NewDataFolder();
            Desktop(data, root =>
            {
                Menu(root, "New Houses Project");
                NewDesktopProjectPage project = (NewDesktopProjectPage)Showing;
                Press(MemberList(project), "Options");
                Page options = Showing;
                ProjectDetailsView details = options.GetVisualTreeDescendants().OfType<ProjectDetailsView>().Single();
                details.FindByName<Entry>("txtProjectName").Text = "Smith house";
                details.FindByName<Entry>("txtAddress1").Text = "1 High Street";
                options.GetVisualTreeDescendants().OfType<SpecifierView>().Single().FindByName<Entry>("txtSpecifier").Text = "A Designer";
                ProjectDefaultsView defaults = options.GetVisualTreeDescendants().OfType<ProjectDefaultsView>().Single();
                // The wind picker is the one whose first item is a wind class; choosing its last
                // item makes a value that differs from the default.
                Picker wind = defaults.GetVisualTreeDescendants().OfType<Picker>().First(p => p.ItemsSource?.Cast<object>().FirstOrDefault() is solsaFen.calsavikCS_WindClass);
                wind.SelectedItem = wind.ItemsSource.Cast<solsaFen.calsavikCS_WindClass>().Last();
                // The only button with a command in the defaults view opens the snow page.
                defaults.GetVisualTreeDescendants().OfType<Button>().Single(b => b.Command != null).Command.Execute(null);
                Settle();
                Page snow = Showing;
                snow.GetVisualTreeDescendants().OfType<calsavikPicker>().Single().SelectedItem = "N3";
                // The numeric entry on the snow page takes the altitude.
                snow.GetVisualTreeDescendants().OfType<Entry>().Single(e => e.Keyboard == Keyboard.Numeric).Text = "500";
                Press(snow, "Accept");
                // Accept closes the snow page; this pop then leaves the options page.
                Showing.Navigation.PopAsync();
                Settle();
                PlatformStandIn.Answer(Path.Combine(data, "smith.dit"));
                Menu(project, "Save");
                WaitFor(() => !Globals.CurrentJobElement.Dirty());

                calsavikCS_Job saved = Newtonsoft.Json.JsonConvert.DeserializeObject<calsavikCS_Job>(File.ReadAllText(Path.Combine(data, "smith.dit")));
                Assert.Equal(("Smith house", "1 High Street", "A Designer"), (saved.ProjectName, saved.ProjectAddress1, saved.SpecifierName));
                // Wind classes are compared by Id, as the saved one is a new object.
                Assert.Equal(((solsaFen.calsavikCS_WindClass)wind.SelectedItem).Id, saved.ProjectWindClass.Id);
                Assert.Equal(("N3", 500), (saved.ProjectSnowClass.SnowZone, saved.ProjectSnowClass.Altitude));
            });
        }

        [Fact]
        public void MemberListRenamesReordersCountsShowsAndRemovesMembers()
        {
            string data = NewDataFolder();
            Desktop(data, root =>
            {
                NewDesktopProjectPage project = NewHousesProject(root, "FLOORJOISTNOLOAD", "DECKJOIST", "DECKJOIST");
                MemberListView list = MemberList(project);
                Microsoft.Maui.Controls.ListView rows = (Microsoft.Maui.Controls.ListView)list.FindByName<SfListView>("ItemsListView").Content;
                // Renaming row 0 turns FJ, DJ, DJ into FJ7, DJ, DJ.
                Type(Row(rows, 0).GetVisualTreeDescendants().OfType<Entry>().Single(), "FJ7");
                // Down moves the first member one place: FJ7, DJ, DJ becomes DJ, FJ7, DJ.
                RowButton(Row(rows, 0), "down.png").Command.Execute(Job.Members[0]);
                Assert.Equal(new[] { "DJ", "FJ7", "DJ" }, Job.Members.Select(m => m.MemberCode));
                // Both members sharing the code DJ are flagged as duplicates.
                Assert.All(Job.Members.Where(m => m.MemberCode == "DJ"), m => Assert.True(m.DuplicateMember));
                // Moving row 2 to the top turns DJ, FJ7, DJ into DJ, DJ, FJ7, and the job's
                // members follow the list.
                list.FindByName<SfListView>("ItemsListView").Move(2, 0);
                Assert.Equal(new[] { "DJ", "DJ", "FJ7" }, Job.Members.Select(m => m.MemberCode));

                calsavikCS_MemberBase joist = Job.Members[2];
                Press(RowButton(Row(rows, 2), "projects.png"));
                EnvironmentImpactItem quantities = PlatformStandIn.OpenPopups.Single().GetVisualTreeDescendants().OfType<EnvironmentImpactItem>().Single();
                List<Entry> entries = quantities.GetVisualTreeDescendants().OfType<Entry>().ToList();
                // The entries are taken in tree order: the first is the number off and the second
                // the length.
                entries[0].Text = "12";
                entries[1].Text = "3.6";
                Picker treatment = quantities.GetVisualTreeDescendants().OfType<Picker>().Single();
                treatment.SelectedItem = treatment.ItemsSource[0];
                Press(quantities, "Add");
                Press(PlatformStandIn.OpenPopups.Single(), "Close");
                // The quantity added in the popup is stored on the member whose row button opened
                // it.
                Assert.Contains(joist.Quantities, q => q.NumberOff == 12 && q.Length == 3.6);

                Press(RowButton(Row(rows, 2), "notemagnify.png"));
                Assert.IsType<Views.Popups.MemberPopView>(PlatformStandIn.OpenPopups.Single());
                PlatformStandIn.OpenPopups.Single().Close();

                PlatformStandIn.Answer("Yes");
                // With "Yes" queued for the confirmation, deleting row 0 removes the first DJ and
                // leaves DJ, FJ7.
                RowButton(Row(rows, 0), "x.png").Command.Execute(Job.Members[0]);
                Settle();
                Assert.Equal(new[] { "DJ", "FJ7" }, list.ViewModel.Designs.Select(m => m.MemberCode));
                PlatformStandIn.Answer(Path.Combine(data, "list.dit"));
                Menu(project, "Save");
                WaitFor(() => !Globals.CurrentJobElement.Dirty());
                // The results converter is passed so members with results deserialise.
                calsavikCS_Job saved = Newtonsoft.Json.JsonConvert.DeserializeObject<calsavikCS_Job>(File.ReadAllText(Path.Combine(data, "list.dit")), new solsaFen.calsavikCS_ResultsConverter());
                Assert.Equal(new[] { "DJ", "FJ7" }, saved.Members.Select(m => m.MemberCode));
                // Index 1 is FJ7, the member given the quantity.
                Assert.Contains(saved.Members[1].Quantities, q => q.NumberOff == 12);
            });
        }

        [Fact]
        public void PhoneSavesANewProjectByNameAndEmailsItsFile()
        {
            string data = NewDataFolder();
            Phone(data, project =>
            {
                Press(project, "New Project");
                project.FindByName<ProjectDetailsView>("mProjectDetailsView").FindByName<Entry>("txtProjectName").Text = "Deck";
                Press(project, "Email");
                // Email is refused until the project has a file.
                Assert.Contains("Please save the project first", PlatformStandIn.Asked.Last());

                Press(project.FindByName<Button>("mbtnSaveProject"));
                Press(Assert.IsType<AndroidSaveProjectPage>(Showing).FindByName<Button>("btnSave"));
                WaitFor(() => Showing == project);
                Assert.Same(project, Showing);
                // The phone saves by name into the project folder with the standard suffix.
                string file = Path.Combine(Globals.GetProjectFolder().FullName, "Deck" + Constants.FILENAME_SUFFIX);
                Assert.Equal(file, Globals.CurrentJobElement.FullFileName);
                // The queued answer picks the project file as what to email.
                PlatformStandIn.Answer(Constants.The_Project_File);
                Press(project, "Email");
                // Sent mail lands in an Outbox folder under the data folder, one subfolder per
                // message.
                WaitFor(() => Directory.Exists(Path.Combine(data, "Outbox")));

                string sent = Directory.GetDirectories(Path.Combine(data, "Outbox")).Single();
                Assert.Equal(File.ReadAllText(file), File.ReadAllText(Path.Combine(sent, "Deck.dit")));
                // The subject is taken from the project name.
                Assert.Contains("Subject: Deck", File.ReadAllLines(Path.Combine(sent, "message.txt")));
            });
        }

        [Fact]
        public void PhoneOpensAProjectViewsAndDeletesAMemberAndEmailsTheCertificate()
        {
            string data = NewDataFolder();
            string file = Path.Combine(data, "Joists.dit");
            Phone(data, project =>
            {
                // The file is written after the phone host has started and is opened from the
                // project page, not at start.
                WriteProject(file, "FJ1", "FJ2");
                PlatformStandIn.Answer(file);
                Press(project, "Open Project");
                WaitFor(() => project.FindByName<View>("mDetails").IsVisible);
                // Index 2 selects the segment whose view holds the member rows.
                project.GetVisualTreeDescendants().OfType<Syncfusion.Maui.Buttons.SfSegmentedControl>().First().SelectedIndex = 2;
                Settle();
                Microsoft.Maui.Controls.ListView rows = project.GetVisualTreeDescendants().OfType<ProjectMembersView>().Single().FindByName<Microsoft.Maui.Controls.ListView>("ItemsListView");
                // The first row's cell is kept and used again for Delete after the view page is
                // closed.
                ViewCell first = (ViewCell)((ITemplatedItemsView<Cell>)rows).TemplatedItems[0];
                Choose(first.ContextActions.Single(m => m.Text == "View"));
                Assert.IsType<Views.ResultDetails.ResultDetailsPhonePage>(Showing);
                Showing.Navigation.PopAsync();
                Settle();
                PlatformStandIn.Answer("Yes");
                // With "Yes" queued, Delete removes FJ1 and leaves only FJ2.
                Choose(first.ContextActions.Single(m => m.Text == "Delete"));
                Assert.Equal("FJ2", Job.Members.Single().MemberCode);

                Press(project, "Save Project");
                WaitFor(() => !Globals.CurrentJobElement.Dirty());
                PlatformStandIn.Answer(Constants.The_Design_Certificate);
                Press(project, "Email");
                WaitFor(() => Directory.Exists(Path.Combine(data, "Outbox")));
                string sent = Directory.GetDirectories(Path.Combine(data, "Outbox")).Single();
                // The certificate is sent as a PDF named after the project file.
                Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(sent, "Joists.pdf")));
                // The earlier save wrote the deletion to the file.
                Assert.Single(Newtonsoft.Json.JsonConvert.DeserializeObject<calsavikCS_Job>(File.ReadAllText(file), new solsaFen.calsavikCS_ResultsConverter()).Members);
            });
        }

        [Theory]
        [InlineData("", "is not a designIT project")]
        [InlineData("{ \"ProjectName\": \"cut sho", "could not be opened")]
        public void AnUnreadableOrForeignFileIsReportedAndTheAppGoesOn(string content, string message)
        {
            string data = NewDataFolder();
            string file = Path.Combine(data, "other.dit");
            // The data folder is created here because the file must exist before the host starts.
            Directory.CreateDirectory(data);
            File.WriteAllText(file, content);
            Desktop(data, root =>
            {
                // A bad file named at start is reported, and the root page stays showing.
                WaitFor(() => PlatformStandIn.Asked.Any(a => a.Contains(message)));
                Assert.Contains(message, PlatformStandIn.Asked.Last());
                Assert.Same(root, Showing);

                // Listing the file in the recent list lets the open page show it, marked with
                // Error.
                DITSettings.RecentFilesList = file;
                Menu(root, "Open Houses Project");
                SfListView recent = Showing.FindByName<SfListView>("lstView");
                RecentFile row = recent.ItemsSource.Cast<RecentFile>().Single();
                Assert.True(row.Error);
                recent.Tap(row);
                // Tapping an errored row reports nothing, so the message count below reaches 2
                // only through the browse.
                Settle();
                PlatformStandIn.Answer(file);
                Press(Showing.FindByName<Button>("btnBrowse"));
                WaitFor(() => PlatformStandIn.Asked.Count(a => a.Contains(message)) == 2);
                Assert.Contains(message, PlatformStandIn.Asked.Last());
                // A failed browse leaves the open page showing and no job loaded.
                Assert.IsType<OpenProjectFilePage>(Showing);
                Assert.Null(Job);
            }, file);
        }
    }
}
