/*
 * Exercises settings, user products, About, literature, installation details, documents and the
 * browser pane against the local file server, which listens on a free loopback port. Desktop and
 * Phone start the app with the test's data folder, mark it as not the first use and point
 * ServerAddress at sServer, then hand the root page to the test's work. Served repeats the wait
 * for steps that depend on the server. Tests check the results through DITSettings, the files in
 * the data folder, and the Browsed and Asked lists of PlatformStandIn.
 */
using designIT7.Helpers;
using designIT7.Views;
using designIT7.Views.MenuPages;
using designIT7.Views.MenuPagesPhone;
using designIT7.Views.ProjectPages;
using designIT7.Views.Settings;
using designIT7.Views.Settings.Phone;
using Microsoft.Maui.Controls;
using Stubs;
using Syncfusion.Maui.PdfViewer;
using Xunit;
using static designIT7.Tests.Jobs.StartMenuTests;
using static designIT7.Tests.Jobs.UserDrives;

namespace designIT7.Tests.Jobs
{
    /// <summary>
    /// Settings, user products, About, literature, installation details, documents and
    /// web pages, from the host's start (which starts the local file server) as a user would.
    /// </summary>
    [Collection("App")]
    public class SettingsAndInformationTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test gets its own data
        /// folder, which both Desktop and Phone pass to Drive.
        /// </summary>
        readonly string mData = NewDataFolder();

        // A port of this test run's own, so another run on the machine does not answer for it.
        static readonly string sServer = "http://127.0.0.1:" + FreePort() + "/";

        /// <summary>
        /// Binding to port 0 makes the operating system choose a free port; the listener is stopped
        /// again at once so the file server can bind that port.
        /// </summary>
        static int FreePort()
        {
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // The desktop after the agreement, on its menu page.
        void Desktop(Func<Window, FullVersionRootPage, Task> work, string country = "New Zealand")
        {
            Drive(false, async w =>
            {
                await AgreeOnDesktop(w);
                await work(w, (FullVersionRootPage)Showing);
            }, () =>
            {
                NotFirstUse();
                DITSettings.ServerAddress = sServer;
                DITSettings.Country = country;
                // Australia is given the region VIC; any other country stores an empty region.
                DITSettings.ProjectRegion = country == "Australia" ? "VIC" : "";
            }, mData);
        }

        // The phone after the agreement, on its main menu (laid out, so its buttons are built).
        void Phone(Func<Window, PhoneRootPage, Task> work)
        {
            Drive(true, async w =>
            {
                Showing.FindByName<Button>("btnAgree").SendClicked();
                await Until(() => Showing is PhoneRootPage);
                Layout(Showing);
                await work(w, (PhoneRootPage)Showing);
            }, () =>
            {
                NotFirstUse();
                DITSettings.ServerAddress = sServer;
            }, mData);
        }

        // Waits on work with the file server (the code's own time-outs are seconds long).
        static async Task Served(Func<bool> done)
        {
            // Calls Until up to ten times and stops as soon as done is true; if it is still false
            // after ten waits, it returns without failing and the assertion that follows reports
            // the failure.
            for (int i = 0; i < 10 && !done(); i++)
            {
                await Until(done);
            }
        }

        static void PressIcon(Page page, string icon)
        {
            // Runs the command of the first toolbar item whose icon file matches; the cast throws
            // for an icon that is not a FileImageSource.
            page.ToolbarItems.First(t => ((FileImageSource)t.IconImageSource).File == icon).Command.Execute(null);
        }

        // The specifier's name, business and e-mail, which the settings require.
        static void EnterSpecifier(Page settings)
        {
            // Fills the three specifier fields that the settings need before they can be saved.
            SpecifierView specifier = Find<SpecifierView>(settings);
            specifier.FindByName<Entry>("txtSpecifier").Text = "Ann Lee";
            specifier.FindByName<Entry>("txtSpecifierBusiness").Text = "Lee Framing";
            specifier.FindByName<Entry>("txtSpecifierEmail").Text = "ann@lee.example";
        }

        [Fact]
        public void DesktopSettingsAreStoredAndTheNextProjectIsDesignedWithThem()
        {
            Desktop(async (w, root) =>
            {
                Tap(root.FindByName<Label>("lblSettings"));
                await Until(() => Showing is FullScreenSettingsPage);
                Page settings = Showing;
                EnterSpecifier(settings);
                // The wind-class picker is found by the type of its items, and its last class is
                // chosen so that the choice differs from the first entry.
                Picker wind = Find<Picker>(settings, p => p.ItemsSource is IEnumerable<solsaFen.calsavikCS_WindClass>);
                wind.SelectedIndex = wind.Items.Count - 1;
                string chosen = ((solsaFen.calsavikCS_WindClass)wind.SelectedItem).Id;
                Press(settings, "Save");
                await Until(() => Showing == root);

                Assert.Same(root, Showing);
                Assert.Equal(chosen, DITSettings.ProjectWindClassNZ);
                // The settings are stored in preferences.json inside this test's data folder,
                // which the test reads to confirm the save.
                Assert.Contains("Ann Lee", File.ReadAllText(Path.Combine(mData, "preferences.json")));
                Tap(root.FindByName<Label>("lblNewDITHouses"));
                await Until(() => Showing is NewDesktopProjectPage);
                // A new project is expected to take its wind class and specifier name from the
                // stored settings.
                Assert.Equal(chosen, Globals.CurrentJobElement.CurrentJob.ProjectWindClass.Id);
                Assert.Equal("Ann Lee", Globals.CurrentJobElement.CurrentJob.SpecifierName);
            });
        }

        [Fact]
        public void PhoneRoofPitchSettingIsTheNextRafterCalculationsPitch()
        {
            Phone(async (w, menu) =>
            {
                Press(menu, "Settings");
                await Until(() => Showing is PhoneSettingsPage);
                Page settings = Showing;
                EnterSpecifier(settings);
                Press(settings, "Next");
                // The first Entry of GeneralSettingsView is the roof pitch, which is given as the
                // text "35".
                Find<Entry>(Find<GeneralSettingsView>(settings)).Text = "35";
                Press(settings, "Save");
                await Until(() => Showing == menu);

                Assert.Equal("35", DITSettings.RoofPitch);
                Press(menu, "Rafters");
                await Until(() => Showing is SimpleContentPage);
                // The entry is found through the ID of its input field; ?. skips entries that have
                // no field.
                Assert.Equal("35", Find<CustomControls.calsavikEntry>(Showing, e => e.calsavikInputFld?.ID == "ROOF_PITCH").Text);
            });
        }

        [Fact]
        public void DesktopUserProductSwitchedOffIsNoLongerOfferedToTheCalculators()
        {
            Desktop(async (w, root) =>
            {
                Tap(root.FindByName<Label>("lblSettings"));
                await Until(() => Showing is FullScreenSettingsPage);
                Page settings = Showing;
                EnterSpecifier(settings);
                Press(settings, "Product selection");
                await Until(() => Showing is TabbedUserProductPage);
                // SwitchOff runs while TabbedUserProductPage is showing and returns to settings,
                // so Save is pressed on the settings page.
                await SwitchOff(w, "MEYSPAN13");
                Press(settings, "Save");
                await Until(() => Showing == root);

                // A product switched off is stored in the list as its ID followed by "|False".
                Assert.Contains("MEYSPAN13|False", DITSettings.AvailProdsAus);
                AssertNotOffered("MEYSPAN13");
            }, "Australia");
        }

        [Fact]
        public void PhoneUserProductSwitchedOffIsNoLongerOfferedToTheCalculators()
        {
            Phone(async (w, menu) =>
            {
                Press(menu, "Settings");
                await Until(() => Showing is PhoneSettingsPage);
                Page settings = Showing;
                EnterSpecifier(settings);
                Press(settings, "Next");
                Press(settings, "Products");
                await Until(() => Showing is UserProductPageSingle);
                // On the phone, the product is chosen in cmbProduct first, so that its panel is
                // the one shown.
                Showing.FindByName<Picker>("cmbProduct").SelectedItem = "hySPAN";
                await SwitchOff(w, "hySPAN");
                Press(settings, "Save");
                await Until(() => Showing == menu);

                Assert.Contains("HYSPAN|False", DITSettings.AvailProdsNZ);
                AssertNotOffered("hySPAN");
            });
        }

        // Unticks "Use" on the product's panel and goes back, which stores the product list.
        static async Task SwitchOff(Window w, string product)
        {
            Page products = Showing;
            // The panel is matched by its product description, and its "Use" box is unticked;
            // popping the page stores the list.
            UserProductView panel = Find<UserProductView>(products, v => v.ViewModel.ProductDescription == product);
            Find<CheckBox>(Find<CustomControls.CustomCheckBox>(panel, c => c.DefaultText == "Use")).IsChecked = false;
            await products.Navigation.PopAsync();
        }

        // The calculators' products: hidden, and still listed on the product pages to switch on again.
        static void AssertNotOffered(string product)
        {
            solsaFen.calsavikColl_Products products = Globals.CurrentJobElement.CurrentAnalysis.ProductCollection;
            // The product has to be hidden from the calculators and still be listed by
            // ProductsForPreferences, so it can be switched on again.
            Assert.False(products.ItemByIDorDescription(product, true, false).Visible);
            Assert.Contains(products.ProductsForPreferences(), p => p.ProductDescription == product);
        }

        [Fact]
        public void AboutLinksOpenTheLocalServerPagesAndTheMailer()
        {
            Phone(async (w, menu) =>
            {
                PressIcon(menu, "about.png");
                await Until(() => Showing is AboutPage);
                Page about = Showing;
                // Clears Browsed so that the counts below start at zero for this page.
                PlatformStandIn.Browsed.Clear();
                Tap(about.FindByName<Label>("lblWeb"));
                await Served(() => PlatformStandIn.Browsed.Count == 1);
                await about.Navigation.PopAsync();
                Press(about, "Register");
                await Served(() => PlatformStandIn.Browsed.Count == 2);
                await about.Navigation.PopAsync();
                Tap(about.FindByName<Label>("lblEmail"));

                Assert.StartsWith("http://127.0.0.1:", DITSettings.ServerAddress);
                // Each browse is logged as the address followed by " Success", first the home page
                // and then register.html.
                Assert.Equal(new[] { DITSettings.ServerAddress + " Success", DITSettings.ServerAddress + "register.html Success" }, PlatformStandIn.Browsed);
                // The mail link writes a message file somewhere under Outbox; Single requires
                // exactly one.
                string mail = Directory.GetFiles(Path.Combine(mData, "Outbox"), "message.txt", SearchOption.AllDirectories).Single();
                Assert.Contains("To: support@home.example", File.ReadAllLines(mail));
            });
        }

        [Fact]
        public void ResetClearsTheSettingsAndAsksForTheAgreementAgain()
        {
            Desktop(async (w, root) =>
            {
                ((IMenuElement)root.MenuBarItems.SelectMany(m => m).OfType<MenuFlyoutItem>().First(i => i.Text == "Web Holes")).Clicked();
                await Until(() => Showing is SimpleContentPage);
                PressIcon(Showing, "about.png");
                await Until(() => Showing is AboutPage);
                // "Yes" is queued before Reset is pressed, so it answers the confirmation asked
                // before the restart.
                PlatformStandIn.Answer("Yes");
                Press(Showing, "Reset");
                // The restart shows a new FullVersionRootPage, so the wait needs a root page that
                // is not the original one.
                await Until(() => Showing != root && Showing is FullVersionRootPage);

                // The first asked entry is skipped; exactly one more must follow, and it is the
                // restart confirmation.
                Assert.Contains("Are you sure? This will re-start the app.", Assert.Single(PlatformStandIn.Asked.Skip(1)));
                // After the reset the licence panel is visible again, the specifier name is empty
                // and the agreement date is cleared.
                Assert.True(Showing.FindByName<View>("absLicence").IsVisible);
                Assert.Equal("", DITSettings.SpecifierName);
                Assert.Equal(DateTime.MinValue, DITSettings.LastAgreeDate);
            });
        }

        [Fact]
        public void LiteratureIsDownloadedFromTheServerViewedAndRemoved()
        {
            Desktop(async (w, root) =>
            {
                Tap(root.FindByName<Label>("lblLiterature"));
                await Until(() => Showing is Views.Literature.NewLiteraturePage);
                Page literature = Showing;
                Views.Literature.DownloadsView downloads = literature.FindByName<Views.Literature.DownloadsView>("mDownloads");
                PlatformStandIn.Answer("Yes");
                Press(downloads, "Download all");
                // The button's text changes to "None to download" once every item has been
                // fetched, which ends the wait.
                await Served(() => downloads.FindByName<Button>("btnDownload").Text == "None to download");

                string folder = Globals.GetDownloadsFolder().FullName;
                // The server is expected to offer three PDFs, and each of them must be in the
                // downloads folder and marked as downloaded.
                Assert.Equal(3, Directory.GetFiles(folder, "*.pdf").Length);
                Assert.All(((ViewModels.DownLoadsViewModel)downloads.BindingContext).Items, item => Assert.True(item.DownLoaded));
                ListView library = Find<ListView>(literature, l => l.IsGroupingEnabled);
                // Selecting the first item of the first group opens it in the PDF viewer on the
                // same page.
                library.SelectedItem = ((IEnumerable<Models.LiteratureItemSubGroup>)library.ItemsSource).First().First();
                Assert.True(Find<SfPdfViewer>(literature).PageCount > 0);

                PlatformStandIn.Answer("Yes");
                Press(downloads, "Remove all");
                // After "Remove all" the button offers "Download all" again and the folder holds
                // no PDFs.
                await Served(() => downloads.FindByName<Button>("btnDownload").Text == "Download all");
                Assert.Empty(Directory.GetFiles(folder, "*.pdf"));
            });
        }

        [Fact]
        public void DownloadWithTheServerDownTakesTheCodesMessage()
        {
            Desktop(async (w, root) =>
            {
                // The server is stopped before the download, so the code's own time-out and
                // message are tested.
                FileServer.LocalFileServer.Stop();
                Tap(root.FindByName<Label>("lblLiterature"));
                await Until(() => Showing is Views.Literature.NewLiteraturePage);
                PlatformStandIn.Answer("Yes");
                Press(Showing.FindByName<Views.Literature.DownloadsView>("mDownloads"), "Download all");
                // The message that the server cannot be reached is expected as the third asked
                // entry.
                await Served(() => PlatformStandIn.Asked.Count == 3);

                Assert.Contains("The designIT server cannot be reached", PlatformStandIn.Asked[2]);
                Assert.Empty(Directory.GetFiles(Globals.GetDownloadsFolder().FullName));
            });
        }

        [Fact]
        public void InstallationDetailIsDrawnAndTheProductInformationShown()
        {
            Desktop(async (w, root) =>
            {
                Tap(root.FindByName<Label>("lblInstallDetails"));
                await Until(() => Showing is Views.InstallationNotes.DetailsPage);
                Page details = Showing;
                Layout(details);
                CollectionView list = Find<CollectionView>(details);
                // The first installation note is selected, so its drawing is loaded into the
                // InteractiveSvg.
                solsaFen.Results.calsavikCS_InstallationNote note = ((IEnumerable<solsaFen.Results.calsavikCS_InstallationNote>)list.ItemsSource).First();
                list.SelectedItem = note;
                CustomControls.InteractiveSvg drawing = Find<CustomControls.InteractiveSvg>(details);

                Assert.EndsWith(Path.GetFileNameWithoutExtension(note.ImageName) + ".svg", drawing.ResourceId);
                // A snapshot of the canvas must exist, which shows the SVG was drawn after layout.
                Assert.NotNull(Find<SkiaSharp.Views.Maui.Controls.SKCanvasView>(drawing).Snapshot());
                // The i-joist info icon opens ProductInfoPage, which must show an "I-joists"
                // label.
                PressIcon(details, "ijoistinfo.png");
                await Until(() => Showing is Views.InstallationNotes.ProductInfoPage);
                Assert.NotNull(Find<Label>(Showing, l => l.Text == "I-joists"));
            });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void HealthAndSafetyDocumentOpensFromTheServer(bool phone)
        {
            // Shared by the phone and desktop cases: it waits for the information page, taps the
            // border of its GradientButton and waits for the viewer to load a page from the
            // server.
            async Task OpenDocument(Window w, Func<Page, bool> opened)
            {
                await Until(() => opened(Showing));
                Tap(Find<Border>(Find<GradientButton>(Showing)));
                await Until(() => Showing is Views.PDFViews.SyncPDFNavPage);
                SfPdfViewer viewer = Find<SfPdfViewer>(Showing);
                await Served(() => viewer.PageCount > 0);
                Assert.True(viewer.PageCount > 0);
            }
            if (phone)
            {
                Phone(async (w, menu) =>
                {
                    Press(menu, "Health and Safety");
                    await OpenDocument(w, p => p is OHSPage);
                });
            }
            else
            {
                Desktop(async (w, root) =>
                {
                    Tap(root.FindByName<Label>("lblInformation"));
                    await OpenDocument(w, p => p is NewInformationView);
                });
            }
        }

        [Fact]
        public void DocumentMissingOnTheServerTakesTheCodesMessage()
        {
            Desktop(async (w, root) =>
            {
                Tap(root.FindByName<Label>("lblInformation"));
                await Until(() => Showing is NewInformationView);
                // Appending "missing/" to the server address makes the document request fail with
                // a 404, which the view model reports as an alert.
                DITSettings.ServerAddress += "missing/";
                Press(Showing, "Storage And Handling View");
                await Served(() => PlatformStandIn.Asked.Count > 1);

                Assert.StartsWith("Alert 'Error in PdfViewerViewModel': Response status code does not indicate success: 404", PlatformStandIn.Asked[1]);
                // The failed download leaves the viewer with no pages.
                Assert.Equal(0, Find<SfPdfViewer>(Showing).PageCount);
            });
        }

        [Fact]
        public void BrowserPaneGoesToTheAddressTypedAndHome()
        {
            Desktop(async (w, root) =>
            {
                string home = DITSettings.ServerAddress;
                Entry address = root.FindByName<Entry>("txtAddressBar");
                // Waits until the address bar shows the home address before typing, so the browse
                // counts below start from a settled page.
                await Served(() => address.Text == home);
                PlatformStandIn.Browsed.Clear();
                address.Text = home + "register.html";
                // SendCompleted makes the pane go to the address typed; Home then goes back to the
                // server's home address.
                address.SendCompleted();
                await Served(() => PlatformStandIn.Browsed.Count == 1);
                Press(root, "Home");
                await Served(() => PlatformStandIn.Browsed.Count == 2);

                Assert.Equal(new[] { home + "register.html", home }.Select(u => u + " Success"), PlatformStandIn.Browsed);
            });
        }
    }
}
