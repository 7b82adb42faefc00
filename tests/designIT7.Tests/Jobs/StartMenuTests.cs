/*
 * End-to-end xUnit tests that start the app through AppHost.Start on a fresh data folder and then
 * drive its pages as a user would: licence agreements on desktop and phone, country choice,
 * first-run settings, the release notes popup, the commercial licence, re-agreement after idle
 * time, menus, toolbar and quitting. Every test goes through Drive, which calls Launch on the
 * thread given by PlatformStandIn.Run. Launch installs the platform for a data folder, resets
 * shared Globals flags, runs an optional setup action, starts the host and, on desktop, waits for
 * the certification message. The tests then act through the UserDrives helpers and check pages,
 * popups, DITSettings and the messages recorded in PlatformStandIn.Asked. Globals and DITSettings
 * are static and shared, which is why Launch resets them first and why the class sits in the "App"
 * collection, whose tests xUnit does not run in parallel.
 */
using System.Reflection;
using designIT7.Helpers;
using designIT7.Host;
using designIT7.Models;
using designIT7.Views;
using designIT7.Views.MenuPages;
using designIT7.Views.MenuPagesPhone;
using designIT7.Views.ProjectPages;
using designIT7.Views.Settings;
using designIT7.Views.Settings.Phone;
using Microsoft.Maui.Controls;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;
using static designIT7.Tests.Jobs.UserDrives;

namespace designIT7.Tests.Jobs
{
    /// <summary>
    /// Start, licence agreements, country, first run, What's New, menus, toolbar and exit,
    /// driven from the host's start as a user would.
    /// </summary>
    [Collection("App")]
    public class StartMenuTests
    {
        #region Helpers

        /// <summary>
        /// Runs the work on the UI thread of a fresh launch (see Launch).
        /// </summary>
        internal static void Drive(bool phone, Func<Window, Task> work, Action before = null, string data = null, string fileToOpen = null)
        {
            // Launch is called inside the lambda, so the app is started on the same thread that
            // then awaits the test's work, and the work receives the Window that Launch returns.
            PlatformStandIn.Run(async () => await work(Launch(phone, before, data, fileToOpen)));
        }

        /// <summary>
        /// A fresh launch (the state a new process has), settings stored beforehand, then the app
        /// started as the host starts it.
        /// </summary>
        internal static Window Launch(bool phone, Action before = null, string data = null, string fileToOpen = null)
        {
            // With no folder given, each launch gets a new one. Passing the same folder to two
            // Drive calls lets the second launch start with whatever the first stored, as the
            // What's New test does.
            data ??= NewDataFolder();
            // Installed before any setting is written, so both the setup action and the host start
            // use this folder.
            PlatformStandIn.Install(data, phone);
            // Globals outlive a single test, so these lines bring the job, licence, expiry and
            // home page flags back to a first start: commercial licence shown but not accepted,
            // expiry checked and not expired.
            Globals.CurrentJobElement = new JobElement();
            Globals.SHOW_COMMERCIAL_LICENCE = true;
            Globals.COMMERCIAL_LICENCE_ACCEPTED = false;
            Globals.CHECK_FOR_EXPIRY = true;
            Globals.DESIGNIT_EXPIRED = false;
            Globals.HOME_WEB_PAGE = null;
            // Runs after the reset and before the start, so settings it stores, such as a country,
            // are what the starting app reads.
            before?.Invoke();
            // Stored in UserDrives.App, where the statically imported helpers such as Showing can
            // reach it.
            UserDrives.App = AppHost.Start(data, phone, fileToOpen);
            // The desktop's tests begin behind its certification check, once it has told its outcome.
            WaitFor(() => phone || PlatformStandIn.Asked.Any(a => a.Contains(RestrictedMode)));
            return UserDrives.App;
        }

        /// <summary>What the check says with no certification date verified (the local server has none).</summary>
        internal const string RestrictedMode = "will run in restricted mode until certification can be verified";

        /// <summary>
        /// A country stored, so the desktop start is not the first use.
        /// </summary>
        internal static void NotFirstUse()
        {
            // A stored country and wind class mark an earlier use. Without them, agreeing on
            // desktop leads to the welcome settings page, as DesktopAgreementShowsTheLicence...
            // shows.
            DITSettings.Country = "New Zealand";
            DITSettings.ProjectWindClassNZ = "Medium";
        }

        static MenuFlyoutItem MenuItem(Page page, string text)
        {
            // Flattens every menu bar item's entries and takes the first MenuFlyoutItem whose text
            // matches exactly. First throws when nothing matches, so a renamed entry fails the
            // test here.
            return page.MenuBarItems.SelectMany(m => m).OfType<MenuFlyoutItem>().First(i => i.Text == text);
        }

        internal static async Task AgreeOnDesktop(Window window)
        {
            // Captured before the click, so the final wait checks the licence panel on this root
            // page even if another page is pushed meanwhile.
            Page root = Showing;
            root.FindByName<Button>("btnAgree").SendClicked();
            // Agreeing opens the WhatsNew popup. Single requires exactly one WhatsNew among the
            // open popups, and it is closed before the panel check.
            await Until(() => PlatformStandIn.OpenPopups.Count > 0);
            await PlatformStandIn.OpenPopups.OfType<WhatsNew>().Single().CloseAsync();
            // The agreement counts as done once the "absLicence" panel is hidden.
            await Until(() => !root.FindByName<View>("absLicence").IsVisible);
        }

        /// <summary>
        /// Writes a new project, with its system set as requested, as JSON at data/name and returns
        /// that path. The folder is created first so the write does not depend on it already
        /// existing.
        /// </summary>
        static string ProjectFile(string data, string name, solsaFen.calsavikEnumSystem system)
        {
            string file = Path.Combine(data, name);
            Directory.CreateDirectory(data);
            // Blocks on CreateNewProject so the file is fully written before AppHost.Start is
            // handed its path.
            solsaFen.Members.calsavikCS_Job job = Globals.CreateNewProject().Result;
            job.WhichSystem = system;
            File.WriteAllText(file, JObject.FromObject(job).ToString());
            return file;
        }

        #endregion Helpers

        #region Desktop licence, first use, What's New

        /// <summary>
        /// With a country stored, the certification notice is the only message at the start, the
        /// "lblSubjectTo" label is visible, and the main web view points at
        /// DITSettings.ServerAddress. After agreeing, a new houses project opens with Save As...
        /// disabled.
        /// </summary>
        [Fact]
        public void DesktopStartWithNoCertificationVerifiedRunsInRestrictedMode()
        {
            Drive(false, async w =>
            {
                FullVersionRootPage root = Assert.IsType<FullVersionRootPage>(Showing);
                // Assert.Single proves that the start records exactly one message.
                Assert.Contains(RestrictedMode, Assert.Single(PlatformStandIn.Asked));
                Assert.True(root.FindByName<View>("lblSubjectTo").IsVisible);
                Assert.Equal(DITSettings.ServerAddress, ((UrlWebViewSource)root.FindByName<WebView>("wvMain").Source).Url);

                await AgreeOnDesktop(w);
                Menu(root, "New Houses Project");
                await Until(() => Showing is NewDesktopProjectPage);
                Assert.False(MenuItem(Showing, "Save As...").IsEnabled);
            }, NotFirstUse);
        }

        /// <summary>
        /// No setup action is passed, so no country is stored and this start is the first use.
        /// </summary>
        [Fact]
        public void DesktopAgreementShowsTheLicenceStoresTheAgreementAndRunsTheFirstUse()
        {
            Drive(false, async w =>
            {
                FullVersionRootPage root = Assert.IsType<FullVersionRootPage>(Showing);
                // The licence HTML is checked only for containing a '<'.
                Assert.Contains("<", ((HtmlWebViewSource)root.FindByName<WebView>("wvLicence").Source).Html);
                // Every menu bar item stays disabled until the agreement, and all of them are
                // enabled afterwards.
                Assert.All(root.MenuBarItems, m => Assert.False(m.IsEnabled));

                await AgreeOnDesktop(w);

                Assert.All(root.MenuBarItems, m => Assert.True(m.IsEnabled));
                // Agreeing stores the running version and a timestamp within the last minute. The
                // first use stores the defaults New Zealand, Medium and All.
                Assert.Equal(Globals.GetMajorMinorRevisionVersion(), DITSettings.LastUsedVersion);
                Assert.True(DateTime.Now - DITSettings.LastAgreeDate < TimeSpan.FromMinutes(1));
                Assert.Equal("New Zealand", DITSettings.Country);
                Assert.Equal("Medium", DITSettings.ProjectWindClassNZ);
                Assert.Equal("All", DITSettings.ProjectRegion);
                await Until(() => Showing is FullScreenSettingsPage);
                // The first-run settings page carries a welcome title, while the same page opened
                // from the menu panel is titled "Settings".
                Assert.Equal("Welcome To DesignIT 7", Showing.Title);
            });
        }

        [Fact]
        public void DesktopFirstRunSettingsNeedTheSpecifierAndThenLeadToTheMenu()
        {
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                await Until(() => Showing is FullScreenSettingsPage);
                Page settings = Showing;
                settings.FindByName<Button>("btnNext").SendClicked();
                // Asked already holds the certification notice from the launch, so this wait ends
                // at once and the check reads the newest message, the one naming the three
                // required specifier fields.
                await Until(() => PlatformStandIn.Asked.Count > 0);
                Assert.Contains("Specifier Name, Company and Email", PlatformStandIn.Asked.Last());

                SpecifierView specifier = Find<SpecifierView>(settings);
                specifier.FindByName<Entry>("txtSpecifier").Text = "Pat Lee";
                specifier.FindByName<Entry>("txtSpecifierBusiness").Text = "Lee Builders";
                specifier.FindByName<Entry>("txtSpecifierEmail").Text = "pat@lee.example";
                // With all three fields filled, a second Next leaves the settings and returns to
                // the root page, with the name stored in DITSettings.
                settings.FindByName<Button>("btnNext").SendClicked();

                await Until(() => Showing is FullVersionRootPage);
                Assert.IsType<FullVersionRootPage>(Showing);
                Assert.Equal("Pat Lee", DITSettings.SpecifierName);
            });
        }

        [Fact]
        public void WhatsNewShowsTheReleaseNotesUntilTheUserAsksNotToSeeThemAgain()
        {
            // Both launches below get this folder, so the second starts from what the first
            // stored.
            string data = NewDataFolder();
            Drive(false, async w =>
            {
                Showing.FindByName<Button>("btnAgree").SendClicked();
                await Until(() => PlatformStandIn.OpenPopups.Count > 0);
                WhatsNew whatsNew = Assert.IsType<WhatsNew>(PlatformStandIn.OpenPopups.Single());
                Assert.NotNull(Find<Label>(whatsNew, l => l.Text == "New Screen: Studs - Internal non-load bearing walls."));
                // Ticking the popup's only CheckBox before Close is the request not to show the
                // notes again.
                Find<CheckBox>(whatsNew).IsChecked = true;
                Button(whatsNew, "Close").SendClicked();
                await Until(() => PlatformStandIn.OpenPopups.Count == 0);
            }, NotFirstUse, data);

            // The second launch passes no setup action but the same folder. Agreeing then opens no
            // popup, which shows the choice was kept.
            Drive(false, async w =>
            {
                Showing.FindByName<Button>("btnAgree").SendClicked();
                await Until(() => !Showing.FindByName<View>("absLicence").IsVisible);
                Assert.Empty(PlatformStandIn.OpenPopups);
            }, null, data);
        }

        #endregion Desktop licence, first use, What's New

        #region Commercial licence

        /// <summary>
        /// The commercial licence is asked at most once per launch. The first request is declined
        /// and leaves the root page with no job. The second is agreed and opens a commercial
        /// project. The third opens the project directly, because Launch reset
        /// COMMERCIAL_LICENCE_ACCEPTED only at the start.
        /// </summary>
        [Fact]
        public void CommercialProjectsWaitForTheCommercialLicence()
        {
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                FullVersionRootPage root = (FullVersionRootPage)Showing;

                Menu(root, "New Commercial Project");
                await Until(() => PlatformStandIn.OpenPopups.Count > 0);
                LicencePopup popup = Assert.IsType<LicencePopup>(PlatformStandIn.OpenPopups.Single());
                // Tapping outside leaves the popup open, so only its buttons can dismiss it.
                await PlatformStandIn.TapOutside(popup);
                Assert.Single(PlatformStandIn.OpenPopups);
                popup.FindByName<Button>("btnNotAgree").SendClicked();
                await Until(() => PlatformStandIn.OpenPopups.Count == 0);
                Assert.Same(root, Showing);
                Assert.Null(Globals.CurrentJobElement.CurrentJob);

                Menu(root, "New Commercial Project");
                await Until(() => PlatformStandIn.OpenPopups.Count > 0);
                PlatformStandIn.OpenPopups.Single().FindByName<Button>("btnAgree").SendClicked();
                await Until(() => Showing is NewDesktopProjectPage);
                Assert.Equal(solsaFen.calsavikEnumSystem.COMMERCIAL, Globals.CurrentJobElement.CurrentJob.WhichSystem);

                // Pops the project page off the window's navigation stack, back to the root,
                // before the third request.
                await w.Page.Navigation.PopAsync();
                Menu(root, "New Commercial Project");
                await Until(() => Showing is NewDesktopProjectPage);
                Assert.Empty(PlatformStandIn.OpenPopups);
            }, NotFirstUse);
        }

        /// <summary>
        /// A commercial project file is handed to the host at start. After the desktop agreement,
        /// the commercial licence is asked for that file, and declining leaves the root page with
        /// no current job.
        /// </summary>
        [Fact]
        public void ACommercialProjectGivenAtStartStaysClosedWhenTheCommercialLicenceIsDeclined()
        {
            string data = NewDataFolder();
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                // AgreeOnDesktop has already closed WhatsNew, so the popup waited for here is the
                // licence popup for the given file.
                await Until(() => PlatformStandIn.OpenPopups.Count > 0);
                PlatformStandIn.OpenPopups.OfType<LicencePopup>().Single().FindByName<Button>("btnNotAgree").SendClicked();
                await Until(() => PlatformStandIn.OpenPopups.Count == 0);
                Assert.IsType<FullVersionRootPage>(Showing);
                Assert.Null(Globals.CurrentJobElement.CurrentJob);
            }, () =>
            {
                NotFirstUse();
                // Written inside the setup action, after Install and the Globals reset, into the
                // same folder that Launch and fileToOpen use.
                ProjectFile(data, "Office.dit", solsaFen.calsavikEnumSystem.COMMERCIAL);
            }, data, Path.Combine(data, "Office.dit"));
        }

        #endregion Commercial licence

        #region Phone licence, country, first run

        /// <summary>
        /// With no country stored, the phone asks the country, then shows the licence, then the
        /// settings. Choosing Australia stores the defaults VIC and N3. The specifier fields, Next
        /// and Save then lead to the phone root page.
        /// </summary>
        [Fact]
        public void PhoneFirstStartAsksTheCountryThenTheAgreementThenTheSettings()
        {
            Drive(true, async w =>
            {
                Page country = Assert.IsType<SelectCountryPage>(Showing);
                Button(country, "Australia").SendClicked();
                await Until(() => Showing is DITLicencePage);
                DITLicencePage licence = Assert.IsType<DITLicencePage>(Showing);
                Assert.False(string.IsNullOrEmpty(licence.ViewModel.PhonePart1));

                licence.FindByName<Button>("btnAgree").SendClicked();
                await Until(() => Showing is PhoneSettingsPage);
                Assert.IsType<PhoneSettingsPage>(Showing);
                Assert.Equal("Australia", DITSettings.Country);
                Assert.Equal("VIC", DITSettings.ProjectRegion);
                Assert.Equal("N3", DITSettings.ProjectWindClassAUS);

                Page settings = Showing;
                SpecifierView specifier = Find<SpecifierView>(settings);
                specifier.FindByName<Entry>("txtSpecifier").Text = "Pat Lee";
                specifier.FindByName<Entry>("txtSpecifierBusiness").Text = "Lee Builders";
                specifier.FindByName<Entry>("txtSpecifierEmail").Text = "pat@lee.example";
                Button(settings, "Next").SendClicked();
                // The Save button appears only after Next, and the wait treats a null from Button
                // as not yet shown.
                await Until(() => Button(settings, "Save") != null);
                Button(settings, "Save").SendClicked();
                await Until(() => Showing is PhoneRootPage);
                Assert.IsType<PhoneRootPage>(Showing);
                Assert.Equal("Lee Builders", DITSettings.SpecifierBusinessName);
            });
        }

        /// <summary>
        /// With a country stored, the phone starts at the licence page. Its link label opens a page
        /// whose whole content is a WebView holding the licence HTML.
        /// </summary>
        [Fact]
        public void PhoneLicenceLinkShowsTheFullLicence()
        {
            Drive(true, async w =>
            {
                DITLicencePage licence = Assert.IsType<DITLicencePage>(Showing);
                // The link is found as the label that carries a gesture recognizer.
                Tap(Find<Label>(licence, l => l.GestureRecognizers.Count > 0));
                await Until(() => Showing != licence);
                WebView text = Assert.IsType<WebView>(((ContentPage)Showing).Content);
                Assert.Contains("<", ((HtmlWebViewSource)text.Source).Html);
            }, NotFirstUse);
        }

        #endregion Phone licence, country, first run

        #region Re-agreement after eight hours idle

        /// <summary>
        /// The two idle times sit either side of eight hours. For 7.9 no popup opens on resume. For
        /// 8.1 a LicencePopup opens with its decline button shown; a tap outside does not close it,
        /// and agreeing closes it and stamps a new LastAgreeDate.
        /// </summary>
        [Theory]
        [InlineData(7.9, false)]
        [InlineData(8.1, true)]
        public void DesktopAsksForTheAgreementAgainOnlyAfterEightHoursIdle(double idleHours, bool asked)
        {
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                ((IWindow)w).Stopped();
                // Backdated between Stopped and Resumed, so the resume sees this much idle time
                // since the last agreement.
                DITSettings.LastAgreeDate = DateTime.Now.AddHours(-idleHours);
                ((IWindow)w).Resumed();
                // Checked right after Resumed with no wait, so the popup must open within the
                // Resumed call.
                Assert.Equal(asked, PlatformStandIn.OpenPopups.Count == 1);
                if (asked)
                {
                    LicencePopup popup = Assert.IsType<LicencePopup>(PlatformStandIn.OpenPopups.Single());
                    Assert.True(popup.FindByName<Button>("btnNotAgree").IsVisible);
                    await PlatformStandIn.TapOutside(popup);
                    Assert.Single(PlatformStandIn.OpenPopups);
                    popup.FindByName<Button>("btnAgree").SendClicked();
                    await Until(() => PlatformStandIn.OpenPopups.Count == 0);
                    Assert.True(DateTime.Now - DITSettings.LastAgreeDate < TimeSpan.FromMinutes(1));
                }
            }, NotFirstUse);
        }

        /// <summary>
        /// After nine idle hours the phone pushes DITLicencePage modally with OnResume set.
        /// Agreeing pops the modal page back to the root.
        /// </summary>
        [Fact]
        public void PhoneAsksForTheAgreementAgainAfterEightHoursIdle()
        {
            Drive(true, async w =>
            {
                Showing.FindByName<Button>("btnAgree").SendClicked();
                await Until(() => Showing is PhoneRootPage);
                ((IWindow)w).Stopped();
                DITSettings.LastAgreeDate = DateTime.Now.AddHours(-9);
                ((IWindow)w).Resumed();
                await Until(() => w.Page.Navigation.ModalStack.Count > 0);
                DITLicencePage licence = Assert.IsType<DITLicencePage>(Showing);
                Assert.True(licence.OnResume);

                licence.FindByName<Button>("btnAgree").SendClicked();
                await Until(() => w.Page.Navigation.ModalStack.Count == 0);
                Assert.IsType<PhoneRootPage>(Showing);
                // After the agreement, the test waits for the advert file in the downloads folder
                // and for ADVERT_READY_FOR_DISPLAY, then checks the file's text and the version
                // stored in DITSettings.
                string advert = Path.Combine(Globals.GetDownloadsFolder().FullName, "advertisement.svg");
                await Until(() => File.Exists(advert) && Globals.ADVERT_READY_FOR_DISPLAY);
                Assert.Contains("for NZ", File.ReadAllText(advert));
                Assert.Equal("2026-12-01", DITSettings.AdvertVersion);
            }, NotFirstUse);
        }

        #endregion Re-agreement after eight hours idle

        #region Menus

        /// <summary>
        /// The first menu bar item lists exactly these five entries in this order. Menu entries and
        /// panel labels each open their page or popup, and no message beyond the start's is
        /// recorded.
        /// </summary>
        [Fact]
        public void DesktopMenuBarAndMenuPanelOpenTheirPages()
        {
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                FullVersionRootPage root = (FullVersionRootPage)Showing;
                // Separators are filtered out explicitly because MenuFlyoutSeparator derives from
                // MenuFlyoutItem, so OfType alone keeps them.
                Assert.Equal(new[] { "New Houses Project", "Open Houses Project", "New Commercial Project", "Open Commercial Project", "Exit" },
                    root.MenuBarItems[0].OfType<MenuFlyoutItem>().Where(i => i is not MenuFlyoutSeparator).Select(i => i.Text));

                Menu(root, "Open Houses Project");
                await Until(() => Showing is OpenProjectFilePage);
                Assert.IsType<OpenProjectFilePage>(Showing);
                await w.Page.Navigation.PopAsync();

                Menu(root, "Simple Holes");
                await Until(() => Showing is SimpleContentPage);
                Assert.IsType<SimpleContentPage>(Showing);
                await w.Page.Navigation.PopAsync();

                Menu(root, "Slope Calculator");
                await Until(() => PlatformStandIn.OpenPopups.Count > 0);
                await Assert.IsType<SlopePopup>(PlatformStandIn.OpenPopups.Single()).CloseAsync();

                Tap(root.FindByName<Label>("lblSettings"));
                await Until(() => Showing is FullScreenSettingsPage);
                // On failure, the message lists every recorded message and the page that is
                // showing.
                Assert.True(Showing is FullScreenSettingsPage, string.Join("\n", PlatformStandIn.Asked) + Showing);
                Assert.Equal("Settings", Showing.Title);
                await w.Page.Navigation.PopAsync();

                Tap(root.FindByName<Label>("lblNewDITHouses"));
                await Until(() => Showing is NewDesktopProjectPage);
                Assert.Equal(solsaFen.calsavikEnumSystem.HOUSES, Globals.CurrentJobElement.CurrentJob.WhichSystem);
                Assert.Single(PlatformStandIn.Asked); // the certification check's, at the start
            }, NotFirstUse);
        }

        /// <summary>
        /// Exit closes the window, which the test sees as a null Handler, and leaves a non-empty
        /// "sizesettings" preference stored.
        /// </summary>
        [Fact]
        public void ExitClosesTheWindow()
        {
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                Menu(Showing, "Exit");
                await Until(() => w.Handler == null);
                Assert.Null(w.Handler);
                Assert.False(string.IsNullOrEmpty(Preferences.Get("sizesettings", "")));
            }, NotFirstUse);
        }

        /// <summary>
        /// The phone root lists every second-level menu, then seven fixed entries. Each menu button
        /// opens either a SubMenuPage whose labels each open a screen, or a screen directly, and
        /// together they reach every screen ID outside the "ENG_" ones.
        /// </summary>
        [Fact]
        public void PhoneMenuShowsTheScreenDataMenusWhoseSubMenusOpenEachCalculatorScreen()
        {
            Drive(true, async w =>
            {
                Showing.FindByName<Button>("btnAgree").SendClicked();
                await Until(() => Showing is PhoneRootPage);
                PhoneRootPage menu = (PhoneRootPage)Showing;
                Layout(menu);
                // Flattens two levels: each top-level entry of Globals.Menus, then its own
                // sub-menus, whose texts label the buttons.
                List<galriTia.calsavikSCRColl_Menu> menus = Globals.Menus.SubMenu.SelectMany(t => t.SubMenu).ToList();
                Assert.Equal(menus.Select(m => m.MenuText).Concat(new[] { "Open Project", "Installation Details", "Literature", "Health and Safety", "Storage and Handling", "Environmental Statement", "Settings" }),
                    menu.FindByName<StackLayout>("StackMenu").GetVisualTreeDescendants().OfType<Button>().Select(b => b.Text));

                List<string> opened = new List<string>();
                foreach (galriTia.calsavikSCRColl_Menu sub in menus)
                {
                    Button(menu, sub.MenuText).SendClicked();
                    await Until(() => Showing != menu);
                    if (Showing is SubMenuPage subMenu)
                    {
                        Layout(subMenu);
                        // ToList takes the labels up front, so the loop does not walk the visual
                        // tree while its taps push and pop pages.
                        foreach (designIT7.CustomControls.calsavikLabel item in subMenu.GetVisualTreeDescendants().OfType<designIT7.CustomControls.calsavikLabel>().ToList())
                        {
                            Tap(item);
                            await Until(() => Showing is SimpleContentPage);
                            opened.Add(Assert.IsType<SimpleContentPage>(Showing).ViewModel.ScreenObj.ID);
                            await w.Page.Navigation.PopAsync();
                        }
                    }
                    else
                    {
                        opened.Add(Assert.IsType<SimpleContentPage>(Showing).ViewModel.ScreenObj.ID);
                    }
                    // PopToRootAsync brings the menu back before the next button, however deep the
                    // previous one went.
                    await w.Page.Navigation.PopToRootAsync();
                }
                // Both sides are made distinct and sorted, so repeated screens and visiting order
                // do not matter. "ENG_" screens are left out of the expected set.
                Assert.Equal(menus.SelectMany(m => m.MenuItems).Select(i => i.ScreenID).Where(id => !id.StartsWith("ENG_")).Distinct().OrderBy(s => s),
                    opened.Distinct().OrderBy(s => s));
                // The phone has no certification check, so nothing at all is recorded.
                Assert.Empty(PlatformStandIn.Asked);
            }, NotFirstUse);
        }

        /// <summary>
        /// Runs for both project kinds. Every list item in the workspace menu opens its screen,
        /// quick-menu buttons open only screens that the lists already reach, and search filters
        /// the items by their SearchText.
        /// </summary>
        [Theory]
        [InlineData("New Houses Project")]
        [InlineData("New Commercial Project")]
        public void ProjectWorkspaceMenusAndSearchOpenEachCalculator(string newProject)
        {
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                Menu(Showing, newProject);
                // A houses project opens directly, while a commercial one first shows the licence
                // popup. SingleOrDefault returns null in the houses case, so the ?. skips the
                // click.
                await Until(() => PlatformStandIn.OpenPopups.Count > 0 || Showing is NewDesktopProjectPage);
                PlatformStandIn.OpenPopups.SingleOrDefault()?.FindByName<Button>("btnAgree").SendClicked();
                await Until(() => Showing is NewDesktopProjectPage);
                NewDesktopProjectPage project = Assert.IsType<NewDesktopProjectPage>(Showing);

                // Runs the pick, waits for a new page, pops it and names it by its screen ID, or
                // by its type name when it is not a SimpleContentPage. For example, an item whose
                // ID starts with "ENG_" comes back as "CalculatorContentPage".
                async Task<string> Opened(Action pick)
                {
                    pick();
                    await Until(() => Showing != project);
                    Page page = Showing;
                    await w.Page.Navigation.PopAsync();
                    return page is SimpleContentPage simple ? simple.ViewModel.ScreenObj.ID : page.GetType().Name;
                }

                List<galriTia.calsavikSCR_MenuItem> items = new List<galriTia.calsavikSCR_MenuItem>();
                Globals.Menus.GetAllMenus(ref items);
                List<string> opened = new List<string>();
                foreach (ListView list in Find<ScreenMenuView>(project).GetVisualTreeDescendants().OfType<ListView>().ToList())
                {
                    foreach (galriTia.calsavikSCR_MenuItem item in list.ItemsSource)
                    {
                        // Setting SelectedItem stands for the user's selection, and each selection
                        // must open exactly one page.
                        opened.Add(await Opened(() => list.SelectedItem = item));
                    }
                }
                // Compared in order: the lists, read in visual tree order, must match GetAllMenus
                // item for item.
                Assert.Equal(items.Select(i => i.ScreenID.StartsWith("ENG_") ? nameof(CalculatorContentPage) : i.ScreenID), opened);

                // The quick-menu switch is the CheckBox inside MemberListView whose parent is a
                // StackLayout, and that row must be visible.
                CheckBox quickMenu = Find<CheckBox>(Find<MemberListView>(project), c => c.Parent is StackLayout);
                Assert.True(((View)quickMenu.Parent).IsVisible);
                quickMenu.IsChecked = true;
                // Finds whichever fast menu view the project kind shows. It must hold at least one
                // button.
                List<designIT7.CustomControls.calsavikExtendedButton> fast = Find<View>(project, v => v is FastMenuView_Houses || v is FastMenuView_Commercial)
                    .GetVisualTreeDescendants().OfType<designIT7.CustomControls.calsavikExtendedButton>().ToList();
                Assert.NotEmpty(fast);
                foreach (designIT7.CustomControls.calsavikExtendedButton button in fast)
                {
                    Assert.Contains(await Opened(() => Tap(button)), opened);
                }

                SearchBar search = Find<SearchBar>(project);
                search.Text = "bearer";
                CollectionView results = Find<CollectionView>(project);
                List<galriTia.calsavikSCR_MenuItem> found = ((IEnumerable<galriTia.calsavikSCR_MenuItem>)results.ItemsSource).ToList();
                // Results must equal, in the same order, the items whose lower-cased SearchText
                // contains "bearer".
                Assert.Equal(items.Where(i => i.SearchText.ToLower().Contains("bearer")), found);
                Assert.Contains(await Opened(() => results.SelectedItem = found[0]), opened);
                Label noResults = Find<Label>(project, l => l.Text == "No calculators found");
                Assert.False(noResults.IsVisible);
                // The label is checked with no wait after each Text change, so filtering must
                // happen within the setter. "zzz" matches nothing and reveals it.
                search.Text = "zzz";
                Assert.True(noResults.IsVisible);
                Assert.Single(PlatformStandIn.Asked); // the certification check's, at the start
            }, NotFirstUse);
        }

        /// <summary>
        /// On the phone, the toolbar follows whether a project is open. The root page offers only
        /// about.png. Once a project exists, the project page adds a flag and a house icon. The
        /// house icon returns to the root, which then offers projects.png, and that leads back to
        /// the project while keeping the job.
        /// </summary>
        [Fact]
        public void ToolbarShortcutsFollowTheOpenProject()
        {
            Drive(true, async w =>
            {
                Showing.FindByName<Button>("btnAgree").SendClicked();
                await Until(() => Showing is PhoneRootPage);
                Page root = Showing;
                // Icons are compared by the File of their FileImageSource, so each toolbar icon
                // must be a file image.
                IEnumerable<string> Icons(Page page) => page.ToolbarItems.Select(t => ((FileImageSource)t.IconImageSource).File);
                async Task<Page> Press(Page page, string icon)
                {
                    // Runs the toolbar item's Command directly rather than tapping it, then waits
                    // for a different page.
                    page.ToolbarItems.First(t => ((FileImageSource)t.IconImageSource).File == icon).Command.Execute(null);
                    await Until(() => Showing != page);
                    return Showing;
                }
                Assert.Equal(new[] { "about.png" }, Icons(root));
                Assert.IsType<AboutPage>(await Press(root, "about.png"));
                await w.Page.Navigation.PopAsync();

                Layout(root);
                Button(root, "Open Project").SendClicked();
                await Until(() => Showing is PhoneProjectNew);
                Page project = Showing;
                Button(project, "New Project").SendClicked();
                // "New Project" creates the current job, so the wait ends once CurrentJob is set
                // and the project toolbar can be checked.
                await Until(() => Globals.CurrentJobElement.CurrentJob != null);
                Assert.Equal(new[] { "newzealand.png", "about.png", "house.png" }, Icons(project));

                Page menu = Assert.IsType<PhoneRootPage>(await Press(project, "house.png"));
                Assert.Equal(new[] { "newzealand.png", "projects.png", "about.png" }, Icons(menu));
                Assert.IsType<PhoneProjectNew>(await Press(menu, "projects.png"));
                Assert.NotNull(Globals.CurrentJobElement.CurrentJob);
            }, NotFirstUse);
        }

        /// <summary>
        /// After the project name is changed, Quit opens CheckChangeJob. Cancel keeps the window
        /// open. A second Quit with Save closes the window and writes the file, whose JSON then
        /// holds the name as a quoted string.
        /// </summary>
        [Fact]
        public void QuitAsksToSaveAChangedProject()
        {
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                Menu(Showing, "New Houses Project");
                await Until(() => Showing is NewDesktopProjectPage);
                Page project = Showing;
                // This edit gives Quit a change to ask about.
                Globals.CurrentJobElement.CurrentJob.ProjectName = "Deck";

                Menu(project, "Quit");
                await Until(() => PlatformStandIn.OpenPopups.Count > 0);
                Button(Assert.IsType<CheckChangeJob>(PlatformStandIn.OpenPopups.Single()), "Cancel").SendClicked();
                await Until(() => PlatformStandIn.OpenPopups.Count == 0);
                // A non-null Handler shows the window survived the cancelled quit.
                Assert.NotNull(w.Handler);

                Menu(project, "Quit");
                await Until(() => PlatformStandIn.OpenPopups.Count > 0);
                Button(PlatformStandIn.OpenPopups.Single(), "Save").SendClicked();
                await Until(() => w.Handler == null);
                Assert.Null(w.Handler);
                Assert.Contains("\"Deck\"", File.ReadAllText(Globals.CurrentJobElement.FullFileName));
            }, NotFirstUse);
        }

        #endregion Menus
    }
}
