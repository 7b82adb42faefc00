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

namespace designIT7.Tests.Jobs
{
    /// <summary>
    /// Issue 8: start, licence agreements, country, first run, What's New, menus, toolbar and exit,
    /// driven from the host's start as a user would.
    /// </summary>
    [Collection("App")]
    public class StartMenuTests
    {
        #region Helpers

        static string NewDataFolder()
        {
            return Path.Combine(Path.GetTempPath(), "designIT7-tests", Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Runs the work on the UI thread of a fresh launch (see Launch).
        /// </summary>
        internal static void Drive(bool phone, Func<Window, Task> work, Action before = null, string data = null, string fileToOpen = null)
        {
            PlatformStandIn.Run(async () => await work(Launch(phone, before, data, fileToOpen)));
        }

        /// <summary>
        /// A fresh launch (the state a new process has), settings stored beforehand, then the app
        /// started as the host starts it.
        /// </summary>
        internal static Window Launch(bool phone, Action before = null, string data = null, string fileToOpen = null)
        {
            data ??= NewDataFolder();
            PlatformStandIn.Install(data, phone);
            Globals.CurrentJobElement = new JobElement();
            Globals.SHOW_COMMERCIAL_LICENCE = true;
            Globals.COMMERCIAL_LICENCE_ACCEPTED = false;
            Globals.CHECK_FOR_EXPIRY = true;
            Globals.DESIGNIT_EXPIRED = false;
            Globals.HOME_WEB_PAGE = null;
            before?.Invoke();
            Window window = AppHost.Start(data, phone, fileToOpen);
            // The desktop's tests begin behind its certification check, once it has told its outcome.
            for (int i = 0; i < 400 && !phone && !PlatformStandIn.Asked.Any(a => a.Contains(RestrictedMode)); i++)
            {
                Thread.Sleep(5);
                PlatformStandIn.DoEvents();
            }
            return window;
        }

        /// <summary>What the check says with no certification date verified (the local server has none).</summary>
        internal const string RestrictedMode = "will run in restricted mode until certification can be verified";

        /// <summary>
        /// A country stored, so the desktop start is not the first use.
        /// </summary>
        internal static void NotFirstUse()
        {
            DITSettings.Country = "New Zealand";
            DITSettings.ProjectWindClassNZ = "Medium";
        }

        internal static async Task Until(Func<bool> done)
        {
            for (int i = 0; i < 400 && !done(); i++)
            {
                await Task.Delay(5);
            }
        }

        internal static Page Showing(Window window)
        {
            return AppHost.ShowingPage(window);
        }

        internal static T Find<T>(IVisualTreeElement root, Func<T, bool> match = null)
        {
            return root.GetVisualTreeDescendants().OfType<T>().FirstOrDefault(x => match == null || match(x));
        }

        internal static Button Button(IVisualTreeElement root, string text)
        {
            return Find<Button>(root, b => b.Text == text);
        }

        /// <summary>
        /// A user's tap on a view with a tap gesture.
        /// </summary>
        internal static void Tap(View view)
        {
            TapGestureRecognizer tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().First();
            typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tap, new object[] { view, null });
        }

        static MenuFlyoutItem MenuItem(Page page, string text)
        {
            return page.MenuBarItems.SelectMany(m => m).OfType<MenuFlyoutItem>().First(i => i.Text == text);
        }

        static void Click(MenuFlyoutItem item)
        {
            ((IMenuElement)item).Clicked();
        }

        /// <summary>
        /// What the platform does when it shows a page: it gives the page the display's size.
        /// </summary>
        internal static void Layout(Page page)
        {
            DisplayInfo display = DeviceDisplay.Current.MainDisplayInfo;
            Rect bounds = new Rect(0, 0, display.Width / display.Density, display.Height / display.Density);
            ((IView)page).Measure(bounds.Width, bounds.Height);
            ((IView)page).Arrange(bounds);
        }

        internal static async Task AgreeOnDesktop(Window window)
        {
            Page root = Showing(window);
            root.FindByName<Button>("btnAgree").SendClicked();
            await Until(() => PlatformStandIn.OpenPopups.Count > 0);
            await PlatformStandIn.OpenPopups.OfType<WhatsNew>().Single().CloseAsync();
            await Until(() => !root.FindByName<View>("absLicence").IsVisible);
        }

        static string ProjectFile(string data, string name, solsaFen.calsavikEnumSystem system)
        {
            string file = Path.Combine(data, name);
            Directory.CreateDirectory(data);
            solsaFen.Members.calsavikCS_Job job = Globals.CreateNewProject().Result;
            job.WhichSystem = system;
            File.WriteAllText(file, JObject.FromObject(job).ToString());
            return file;
        }

        #endregion Helpers

        #region Desktop licence, first use, What's New

        [Fact]
        public void DesktopStartWithNoCertificationVerifiedRunsInRestrictedMode()
        {
            Drive(false, async w =>
            {
                FullVersionRootPage root = Assert.IsType<FullVersionRootPage>(Showing(w));
                Assert.Contains(RestrictedMode, Assert.Single(PlatformStandIn.Asked));
                Assert.True(root.FindByName<View>("lblSubjectTo").IsVisible);
                Assert.Equal(DITSettings.ServerAddress, ((UrlWebViewSource)root.FindByName<WebView>("wvMain").Source).Url);

                await AgreeOnDesktop(w);
                Click(MenuItem(root, "New Houses Project"));
                await Until(() => Showing(w) is NewDesktopProjectPage);
                Assert.False(MenuItem(Showing(w), "Save As...").IsEnabled);
            }, NotFirstUse);
        }

        [Fact]
        public void DesktopAgreementShowsTheLicenceStoresTheAgreementAndRunsTheFirstUse()
        {
            Drive(false, async w =>
            {
                FullVersionRootPage root = Assert.IsType<FullVersionRootPage>(Showing(w));
                Assert.Contains("<", ((HtmlWebViewSource)root.FindByName<WebView>("wvLicence").Source).Html);
                Assert.All(root.MenuBarItems, m => Assert.False(m.IsEnabled));

                await AgreeOnDesktop(w);

                Assert.All(root.MenuBarItems, m => Assert.True(m.IsEnabled));
                Assert.Equal(Globals.GetMajorMinorRevisionVersion(), DITSettings.LastUsedVersion);
                Assert.True(DateTime.Now - DITSettings.LastAgreeDate < TimeSpan.FromMinutes(1));
                Assert.Equal("New Zealand", DITSettings.Country);
                Assert.Equal("Medium", DITSettings.ProjectWindClassNZ);
                Assert.Equal("All", DITSettings.ProjectRegion);
                await Until(() => Showing(w) is FullScreenSettingsPage);
                Assert.Equal("Welcome To DesignIT 7", Showing(w).Title);
            });
        }

        [Fact]
        public void DesktopFirstRunSettingsNeedTheSpecifierAndThenLeadToTheMenu()
        {
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                await Until(() => Showing(w) is FullScreenSettingsPage);
                Page settings = Showing(w);
                settings.FindByName<Button>("btnNext").SendClicked();
                await Until(() => PlatformStandIn.Asked.Count > 0);
                Assert.Contains("Specifier Name, Company and Email", PlatformStandIn.Asked.Last());

                SpecifierView specifier = Find<SpecifierView>(settings);
                specifier.FindByName<Entry>("txtSpecifier").Text = "Pat Lee";
                specifier.FindByName<Entry>("txtSpecifierBusiness").Text = "Lee Builders";
                specifier.FindByName<Entry>("txtSpecifierEmail").Text = "pat@lee.example";
                settings.FindByName<Button>("btnNext").SendClicked();

                await Until(() => Showing(w) is FullVersionRootPage);
                Assert.IsType<FullVersionRootPage>(Showing(w));
                Assert.Equal("Pat Lee", DITSettings.SpecifierName);
            });
        }

        [Fact]
        public void WhatsNewShowsTheReleaseNotesUntilTheUserAsksNotToSeeThemAgain()
        {
            string data = NewDataFolder();
            Drive(false, async w =>
            {
                Showing(w).FindByName<Button>("btnAgree").SendClicked();
                await Until(() => PlatformStandIn.OpenPopups.Count > 0);
                WhatsNew whatsNew = Assert.IsType<WhatsNew>(PlatformStandIn.OpenPopups.Single());
                Assert.NotNull(Find<Label>(whatsNew, l => l.Text == "New Screen: Studs - Internal non-load bearing walls."));
                Find<CheckBox>(whatsNew).IsChecked = true;
                Button(whatsNew, "Close").SendClicked();
                await Until(() => PlatformStandIn.OpenPopups.Count == 0);
            }, NotFirstUse, data);

            Drive(false, async w =>
            {
                Showing(w).FindByName<Button>("btnAgree").SendClicked();
                await Until(() => !Showing(w).FindByName<View>("absLicence").IsVisible);
                Assert.Empty(PlatformStandIn.OpenPopups);
            }, null, data);
        }

        #endregion Desktop licence, first use, What's New

        #region Commercial licence

        [Fact]
        public void CommercialProjectsWaitForTheCommercialLicence()
        {
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                FullVersionRootPage root = (FullVersionRootPage)Showing(w);

                Click(MenuItem(root, "New Commercial Project"));
                await Until(() => PlatformStandIn.OpenPopups.Count > 0);
                LicencePopup popup = Assert.IsType<LicencePopup>(PlatformStandIn.OpenPopups.Single());
                await PlatformStandIn.TapOutside(popup);
                Assert.Single(PlatformStandIn.OpenPopups);
                popup.FindByName<Button>("btnNotAgree").SendClicked();
                await Until(() => PlatformStandIn.OpenPopups.Count == 0);
                Assert.Same(root, Showing(w));
                Assert.Null(Globals.CurrentJobElement.CurrentJob);

                Click(MenuItem(root, "New Commercial Project"));
                await Until(() => PlatformStandIn.OpenPopups.Count > 0);
                PlatformStandIn.OpenPopups.Single().FindByName<Button>("btnAgree").SendClicked();
                await Until(() => Showing(w) is NewDesktopProjectPage);
                Assert.Equal(solsaFen.calsavikEnumSystem.COMMERCIAL, Globals.CurrentJobElement.CurrentJob.WhichSystem);

                await w.Page.Navigation.PopAsync();
                Click(MenuItem(root, "New Commercial Project"));
                await Until(() => Showing(w) is NewDesktopProjectPage);
                Assert.Empty(PlatformStandIn.OpenPopups);
            }, NotFirstUse);
        }

        [Fact]
        public void ACommercialProjectGivenAtStartStaysClosedWhenTheCommercialLicenceIsDeclined()
        {
            string data = NewDataFolder();
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                await Until(() => PlatformStandIn.OpenPopups.Count > 0);
                PlatformStandIn.OpenPopups.OfType<LicencePopup>().Single().FindByName<Button>("btnNotAgree").SendClicked();
                await Until(() => PlatformStandIn.OpenPopups.Count == 0);
                Assert.IsType<FullVersionRootPage>(Showing(w));
                Assert.Null(Globals.CurrentJobElement.CurrentJob);
            }, () =>
            {
                NotFirstUse();
                ProjectFile(data, "Office.dit", solsaFen.calsavikEnumSystem.COMMERCIAL);
            }, data, Path.Combine(data, "Office.dit"));
        }

        #endregion Commercial licence

        #region Phone licence, country, first run

        [Fact]
        public void PhoneFirstStartAsksTheCountryThenTheAgreementThenTheSettings()
        {
            Drive(true, async w =>
            {
                Page country = Assert.IsType<SelectCountryPage>(Showing(w));
                Button(country, "Australia").SendClicked();
                await Until(() => Showing(w) is DITLicencePage);
                DITLicencePage licence = Assert.IsType<DITLicencePage>(Showing(w));
                Assert.False(string.IsNullOrEmpty(licence.ViewModel.PhonePart1));

                licence.FindByName<Button>("btnAgree").SendClicked();
                await Until(() => Showing(w) is PhoneSettingsPage);
                Assert.IsType<PhoneSettingsPage>(Showing(w));
                Assert.Equal("Australia", DITSettings.Country);
                Assert.Equal("VIC", DITSettings.ProjectRegion);
                Assert.Equal("N3", DITSettings.ProjectWindClassAUS);

                Page settings = Showing(w);
                SpecifierView specifier = Find<SpecifierView>(settings);
                specifier.FindByName<Entry>("txtSpecifier").Text = "Pat Lee";
                specifier.FindByName<Entry>("txtSpecifierBusiness").Text = "Lee Builders";
                specifier.FindByName<Entry>("txtSpecifierEmail").Text = "pat@lee.example";
                Button(settings, "Next").SendClicked();
                await Until(() => Button(settings, "Save") != null);
                Button(settings, "Save").SendClicked();
                await Until(() => Showing(w) is PhoneRootPage);
                Assert.IsType<PhoneRootPage>(Showing(w));
                Assert.Equal("Lee Builders", DITSettings.SpecifierBusinessName);
            });
        }

        [Fact]
        public void PhoneLicenceLinkShowsTheFullLicence()
        {
            Drive(true, async w =>
            {
                DITLicencePage licence = Assert.IsType<DITLicencePage>(Showing(w));
                Tap(Find<Label>(licence, l => l.GestureRecognizers.Count > 0));
                await Until(() => Showing(w) != licence);
                WebView text = Assert.IsType<WebView>(((ContentPage)Showing(w)).Content);
                Assert.Contains("<", ((HtmlWebViewSource)text.Source).Html);
            }, NotFirstUse);
        }

        #endregion Phone licence, country, first run

        #region Re-agreement after eight hours idle

        [Theory]
        [InlineData(7.9, false)]
        [InlineData(8.1, true)]
        public void DesktopAsksForTheAgreementAgainOnlyAfterEightHoursIdle(double idleHours, bool asked)
        {
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                ((IWindow)w).Stopped();
                DITSettings.LastAgreeDate = DateTime.Now.AddHours(-idleHours);
                ((IWindow)w).Resumed();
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

        [Fact]
        public void PhoneAsksForTheAgreementAgainAfterEightHoursIdle()
        {
            Drive(true, async w =>
            {
                Showing(w).FindByName<Button>("btnAgree").SendClicked();
                await Until(() => Showing(w) is PhoneRootPage);
                ((IWindow)w).Stopped();
                DITSettings.LastAgreeDate = DateTime.Now.AddHours(-9);
                ((IWindow)w).Resumed();
                await Until(() => w.Page.Navigation.ModalStack.Count > 0);
                DITLicencePage licence = Assert.IsType<DITLicencePage>(Showing(w));
                Assert.True(licence.OnResume);

                licence.FindByName<Button>("btnAgree").SendClicked();
                await Until(() => w.Page.Navigation.ModalStack.Count == 0);
                Assert.IsType<PhoneRootPage>(Showing(w));
                string advert = Path.Combine(Globals.GetDownloadsFolder().FullName, "advertisement.svg");
                await Until(() => File.Exists(advert) && Globals.ADVERT_READY_FOR_DISPLAY);
                Assert.Contains("for NZ", File.ReadAllText(advert));
                Assert.Equal("2026-12-01", DITSettings.AdvertVersion);
            }, NotFirstUse);
        }

        #endregion Re-agreement after eight hours idle

        #region Menus

        [Fact]
        public void DesktopMenuBarAndMenuPanelOpenTheirPages()
        {
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                FullVersionRootPage root = (FullVersionRootPage)Showing(w);
                Assert.Equal(new[] { "New Houses Project", "Open Houses Project", "New Commercial Project", "Open Commercial Project", "Exit" },
                    root.MenuBarItems[0].OfType<MenuFlyoutItem>().Where(i => i is not MenuFlyoutSeparator).Select(i => i.Text));

                Click(MenuItem(root, "Open Houses Project"));
                await Until(() => Showing(w) is OpenProjectFilePage);
                Assert.IsType<OpenProjectFilePage>(Showing(w));
                await w.Page.Navigation.PopAsync();

                Click(MenuItem(root, "Simple Holes"));
                await Until(() => Showing(w) is SimpleContentPage);
                Assert.IsType<SimpleContentPage>(Showing(w));
                await w.Page.Navigation.PopAsync();

                Click(MenuItem(root, "Slope Calculator"));
                await Until(() => PlatformStandIn.OpenPopups.Count > 0);
                await Assert.IsType<SlopePopup>(PlatformStandIn.OpenPopups.Single()).CloseAsync();

                Tap(root.FindByName<Label>("lblSettings"));
                await Until(() => Showing(w) is FullScreenSettingsPage);
                Assert.True(Showing(w) is FullScreenSettingsPage, string.Join("\n", PlatformStandIn.Asked) + Showing(w));
                Assert.Equal("Settings", Showing(w).Title);
                await w.Page.Navigation.PopAsync();

                Tap(root.FindByName<Label>("lblNewDITHouses"));
                await Until(() => Showing(w) is NewDesktopProjectPage);
                Assert.Equal(solsaFen.calsavikEnumSystem.HOUSES, Globals.CurrentJobElement.CurrentJob.WhichSystem);
                Assert.Single(PlatformStandIn.Asked); // the certification check's, at the start
            }, NotFirstUse);
        }

        [Fact]
        public void ExitClosesTheWindow()
        {
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                Click(MenuItem(Showing(w), "Exit"));
                await Until(() => w.Handler == null);
                Assert.Null(w.Handler);
                Assert.False(string.IsNullOrEmpty(Preferences.Get("sizesettings", "")));
            }, NotFirstUse);
        }

        [Fact]
        public void PhoneMenuShowsTheScreenDataMenusWhoseSubMenusOpenEachCalculatorScreen()
        {
            Drive(true, async w =>
            {
                Showing(w).FindByName<Button>("btnAgree").SendClicked();
                await Until(() => Showing(w) is PhoneRootPage);
                PhoneRootPage menu = (PhoneRootPage)Showing(w);
                Layout(menu);
                List<galriTia.calsavikSCRColl_Menu> menus = Globals.Menus.SubMenu.SelectMany(t => t.SubMenu).ToList();
                Assert.Equal(menus.Select(m => m.MenuText).Concat(new[] { "Open Project", "Installation Details", "Literature", "Health and Safety", "Storage and Handling", "Environmental Statement", "Settings" }),
                    menu.FindByName<StackLayout>("StackMenu").GetVisualTreeDescendants().OfType<Button>().Select(b => b.Text));

                List<string> opened = new List<string>();
                foreach (galriTia.calsavikSCRColl_Menu sub in menus)
                {
                    Button(menu, sub.MenuText).SendClicked();
                    await Until(() => Showing(w) != menu);
                    if (Showing(w) is SubMenuPage subMenu)
                    {
                        Layout(subMenu);
                        foreach (designIT7.CustomControls.calsavikLabel item in subMenu.GetVisualTreeDescendants().OfType<designIT7.CustomControls.calsavikLabel>().ToList())
                        {
                            Tap(item);
                            await Until(() => Showing(w) is SimpleContentPage);
                            opened.Add(Assert.IsType<SimpleContentPage>(Showing(w)).ViewModel.ScreenObj.ID);
                            await w.Page.Navigation.PopAsync();
                        }
                    }
                    else
                    {
                        opened.Add(Assert.IsType<SimpleContentPage>(Showing(w)).ViewModel.ScreenObj.ID);
                    }
                    await w.Page.Navigation.PopToRootAsync();
                }
                Assert.Equal(menus.SelectMany(m => m.MenuItems).Select(i => i.ScreenID).Where(id => !id.StartsWith("ENG_")).Distinct().OrderBy(s => s),
                    opened.Distinct().OrderBy(s => s));
                Assert.Empty(PlatformStandIn.Asked);
            }, NotFirstUse);
        }

        [Theory]
        [InlineData("New Houses Project")]
        [InlineData("New Commercial Project")]
        public void ProjectWorkspaceMenusAndSearchOpenEachCalculator(string newProject)
        {
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                Click(MenuItem(Showing(w), newProject));
                await Until(() => PlatformStandIn.OpenPopups.Count > 0 || Showing(w) is NewDesktopProjectPage);
                PlatformStandIn.OpenPopups.SingleOrDefault()?.FindByName<Button>("btnAgree").SendClicked();
                await Until(() => Showing(w) is NewDesktopProjectPage);
                NewDesktopProjectPage project = Assert.IsType<NewDesktopProjectPage>(Showing(w));

                async Task<string> Opened(Action pick)
                {
                    pick();
                    await Until(() => Showing(w) != project);
                    Page page = Showing(w);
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
                        opened.Add(await Opened(() => list.SelectedItem = item));
                    }
                }
                Assert.Equal(items.Select(i => i.ScreenID.StartsWith("ENG_") ? nameof(CalculatorContentPage) : i.ScreenID), opened);

                CheckBox quickMenu = Find<CheckBox>(Find<MemberListView>(project), c => c.Parent is StackLayout);
                Assert.True(((View)quickMenu.Parent).IsVisible);
                quickMenu.IsChecked = true;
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
                Assert.Equal(items.Where(i => i.SearchText.ToLower().Contains("bearer")), found);
                Assert.Contains(await Opened(() => results.SelectedItem = found[0]), opened);
                Label noResults = Find<Label>(project, l => l.Text == "No calculators found");
                Assert.False(noResults.IsVisible);
                search.Text = "zzz";
                Assert.True(noResults.IsVisible);
                Assert.Single(PlatformStandIn.Asked); // the certification check's, at the start
            }, NotFirstUse);
        }

        [Fact]
        public void ToolbarShortcutsFollowTheOpenProject()
        {
            Drive(true, async w =>
            {
                Showing(w).FindByName<Button>("btnAgree").SendClicked();
                await Until(() => Showing(w) is PhoneRootPage);
                Page root = Showing(w);
                IEnumerable<string> Icons(Page page) => page.ToolbarItems.Select(t => ((FileImageSource)t.IconImageSource).File);
                async Task<Page> Press(Page page, string icon)
                {
                    page.ToolbarItems.First(t => ((FileImageSource)t.IconImageSource).File == icon).Command.Execute(null);
                    await Until(() => Showing(w) != page);
                    return Showing(w);
                }
                Assert.Equal(new[] { "about.png" }, Icons(root));
                Assert.IsType<AboutPage>(await Press(root, "about.png"));
                await w.Page.Navigation.PopAsync();

                Layout(root);
                Button(root, "Open Project").SendClicked();
                await Until(() => Showing(w) is PhoneProjectNew);
                Page project = Showing(w);
                Button(project, "New Project").SendClicked();
                await Until(() => Globals.CurrentJobElement.CurrentJob != null);
                Assert.Equal(new[] { "newzealand.png", "about.png", "house.png" }, Icons(project));

                Page menu = Assert.IsType<PhoneRootPage>(await Press(project, "house.png"));
                Assert.Equal(new[] { "newzealand.png", "projects.png", "about.png" }, Icons(menu));
                Assert.IsType<PhoneProjectNew>(await Press(menu, "projects.png"));
                Assert.NotNull(Globals.CurrentJobElement.CurrentJob);
            }, NotFirstUse);
        }

        [Fact]
        public void QuitAsksToSaveAChangedProject()
        {
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                Click(MenuItem(Showing(w), "New Houses Project"));
                await Until(() => Showing(w) is NewDesktopProjectPage);
                Page project = Showing(w);
                Globals.CurrentJobElement.CurrentJob.ProjectName = "Deck";

                Click(MenuItem(project, "Quit"));
                await Until(() => PlatformStandIn.OpenPopups.Count > 0);
                Button(Assert.IsType<CheckChangeJob>(PlatformStandIn.OpenPopups.Single()), "Cancel").SendClicked();
                await Until(() => PlatformStandIn.OpenPopups.Count == 0);
                Assert.NotNull(w.Handler);

                Click(MenuItem(project, "Quit"));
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
