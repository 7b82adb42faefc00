using System.Reflection;
using designIT7.Helpers;
using designIT7.Host;
using designIT7.Views;
using designIT7.Views.MenuPages;
using designIT7.Views.MenuPagesPhone;
using Microsoft.Maui.Controls;
using Stubs;
using Syncfusion.Maui.PdfViewer;
using Xunit;

namespace designIT7.Tests.Jobs
{
    /// <summary>
    /// Settings, user products, About, literature, installation details, documents and web pages,
    /// driven from the start as a user would, with the local file server the host starts.
    /// </summary>
    [Collection("App")]
    public class SettingsAndInformationTests
    {
        readonly string mData = Path.Combine(Path.GetTempPath(), "designIT7-tests", Guid.NewGuid().ToString("N"));
        Window mWindow;

        Page Showing => AppHost.ShowingPage(mWindow);

        // The desktop start: agree to the licence and close What's New.
        async Task<FullVersionRootPage> StartDesktop(string country = null)
        {
            PlatformStandIn.Install(mData);
            DITSettings.Country = country ?? "";
            mWindow = AppHost.Start(mData);
            FullVersionRootPage root = (FullVersionRootPage)Showing;
            root.FindByName<Button>("btnAgree").SendClicked();
            await Until(() => PlatformStandIn.OpenPopups.Count > 0);
            Press(PlatformStandIn.OpenPopups[0], "Close");
            await Until(() => !root.FindByName<View>("absLicence").IsVisible);
            return root;
        }

        // The phone start with a country stored: agree on the licence page, the phone menu follows.
        async Task<PhoneRootPage> StartPhone(string country)
        {
            PlatformStandIn.Install(mData, true);
            DITSettings.Country = country;
            mWindow = AppHost.Start(mData, true);
            Showing.FindByName<Button>("btnAgree").SendClicked();
            await Until(() => Showing is PhoneRootPage);
            return (PhoneRootPage)Showing;
        }

        static async Task Until(Func<bool> done)
        {
            for (int i = 0; i < 500 && !done(); i++)
            {
                await Task.Delay(10);
            }
            Assert.True(done(), "timed out: " + string.Join(" | ", PlatformStandIn.Asked.Concat(PlatformStandIn.Browsed)));
        }

        static T Find<T>(Element root, Func<T, bool> which = null) where T : Element
        {
            return ((IVisualTreeElement)root).GetVisualTreeDescendants().OfType<T>().First(which ?? (_ => true));
        }

        static void Press(Element root, string text)
        {
            Find<Button>(root, b => b.Text == text).SendClicked();
        }

        static void Tap(View view)
        {
            MethodInfo sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic);
            sendTapped.Invoke(view.GestureRecognizers.OfType<TapGestureRecognizer>().First(), new object[] { view, null });
        }

        // The specifier's name, business and e-mail, which the settings require.
        static void EnterSpecifier(Page settings)
        {
            string[] values = { "Ann Lee", "Lee Framing", "ann@lee.example" };
            List<Entry> mandatory = ((IVisualTreeElement)settings).GetVisualTreeDescendants().OfType<Entry>().Where(e => e.Placeholder == "Mandatory Field").ToList();
            for (int i = 0; i < values.Length; i++)
            {
                mandatory[i].Text = values[i];
            }
        }

        // The calculator's entry of an input field.
        static CustomControls.calsavikEntry InputOf(Page screen, string id)
        {
            return Find<CustomControls.calsavikEntry>(screen, e => e.calsavikInputFld?.ID == id);
        }

        // What the window does with the page showing: lays it out at the window's size.
        static void LayOut(Page page, double width = 1920, double height = 1080)
        {
            page.Layout(new Rect(0, 0, width, height));
        }

        // A handler the menu wires to its button, as the button's Clicked runs it.
        static void Click(object page, string handler)
        {
            page.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { page, EventArgs.Empty });
        }

        [Fact]
        public void DesktopSettingsAreStoredAndTheNextProjectIsDesignedWithThem()
        {
            PlatformStandIn.Run(async () =>
            {
                FullVersionRootPage root = await StartDesktop();
                Tap(root.FindByName<Label>("lblSettings"));
                await Until(() => Showing is Views.Settings.FullScreenSettingsPage);
                Page settings = Showing;
                EnterSpecifier(settings);
                Picker wind = Find<Picker>(settings, p => p.ItemsSource is IEnumerable<solsaFen.calsavikCS_WindClass>);
                wind.SelectedIndex = wind.Items.Count - 1;
                string chosen = ((solsaFen.calsavikCS_WindClass)wind.SelectedItem).Id;
                Press(settings, "Save");
                await Until(() => Showing == root);

                Assert.Equal(chosen, DITSettings.ProjectWindClassNZ);
                Assert.Contains("Ann Lee", File.ReadAllText(Path.Combine(mData, "preferences.json")));
                Tap(root.FindByName<Label>("lblNewDITHouses"));
                Assert.Equal(chosen, Globals.CurrentJobElement.CurrentJob.ProjectWindClass.Id);
                Assert.Equal("Ann Lee", Globals.CurrentJobElement.CurrentJob.SpecifierName);
            });
        }

        [Fact]
        public void PhoneRoofPitchSettingIsTheNextRafterCalculationsPitch()
        {
            PlatformStandIn.Run(async () =>
            {
                PhoneRootPage menu = await StartPhone("New Zealand");
                Click(menu, "SettingsClicked");
                await Until(() => Showing is Views.Settings.Phone.PhoneSettingsPage);
                Page settings = Showing;
                EnterSpecifier(settings);
                Press(settings, "Next");
                Find<Entry>(Find<Views.Settings.GeneralSettingsView>(settings)).Text = "35";
                Press(settings, "Save");
                await Until(() => Showing == menu);

                Assert.Equal("35", DITSettings.RoofPitch);
                Click(menu, "RafterClicked");
                await Until(() => Showing is SimpleContentPage);
                Assert.Equal("35", InputOf(Showing, "ROOF_PITCH").Text);
            });
        }

        [Theory]
        [InlineData(false, "MEYSPAN13")]
        [InlineData(true, "hySPAN")]
        public void UserProductSwitchedOffIsNoLongerOfferedToTheCalculators(bool phone, string product)
        {
            PlatformStandIn.Run(async () =>
            {
                PlatformStandIn.Install(mData, phone);
                DITSettings.ProjectRegion = "VIC";
                Page settings;
                if (phone)
                {
                    Click(await StartPhone("New Zealand"), "SettingsClicked");
                    await Until(() => Showing is Views.Settings.Phone.PhoneSettingsPage);
                    settings = Showing;
                    EnterSpecifier(settings);
                    Press(settings, "Next");
                    Press(settings, "Products");
                    await Until(() => Showing is UserProductPageSingle);
                    Showing.FindByName<Picker>("cmbProduct").SelectedItem = product;
                }
                else
                {
                    Tap((await StartDesktop("Australia")).FindByName<Label>("lblSettings"));
                    await Until(() => Showing is Views.Settings.FullScreenSettingsPage);
                    settings = Showing;
                    EnterSpecifier(settings);
                    Press(settings, "Product selection");
                    await Until(() => Showing is TabbedUserProductPage);
                }
                Page products = Showing;
                Views.Settings.UserProductView choice = Find<Views.Settings.UserProductView>(products, v => v.ViewModel.ProductDescription == product);
                Find<CheckBox>(Find<CustomControls.CustomCheckBox>(choice, c => c.DefaultText == "Use")).IsChecked = false;
                await products.Navigation.PopAsync();
                Press(settings, "Save");
                await Until(() => Showing is not Views.Settings.FullScreenSettingsPage and not Views.Settings.Phone.PhoneSettingsPage);

                Assert.Contains(product.ToUpper() + "|False", phone ? DITSettings.AvailProdsNZ : DITSettings.AvailProdsAus);
                solsaFen.calsavikColl_Products offered = Globals.CurrentJobElement.CurrentAnalysis.ProductCollection;
                Assert.False(offered.ItemByIDorDescription(product, true, false).Visible);
                Assert.Contains(offered.ProductsForPreferences(), p => p.ProductId == product.ToUpper() || p.ProductDescription == product);
            });
        }

        [Fact]
        public void AboutLinksOpenTheLocalServerPagesAndTheMailer()
        {
            PlatformStandIn.Run(async () =>
            {
                PhoneRootPage menu = await StartPhone("New Zealand");
                menu.ToolbarItems.First(t => t.IconImageSource.ToString().Contains("about.png")).Command.Execute(null);
                await Until(() => Showing is Views.Settings.AboutPage);
                Page about = Showing;
                PlatformStandIn.Browsed.Clear();
                Tap(about.FindByName<Label>("lblWeb"));
                await Until(() => PlatformStandIn.Browsed.Count == 1);
                await about.Navigation.PopAsync();
                Press(about, "Register");
                await Until(() => PlatformStandIn.Browsed.Count == 2);
                await about.Navigation.PopAsync();
                Tap(about.FindByName<Label>("lblEmail"));

                Assert.Equal(new[] { DITSettings.ServerAddress + " Success", DITSettings.ServerAddress + "register.html Success" }, PlatformStandIn.Browsed);
                Assert.StartsWith("http://127.0.0.1:", DITSettings.ServerAddress);
                string mail = Directory.GetFiles(Path.Combine(mData, "Outbox"), "message.txt", SearchOption.AllDirectories).Single();
                Assert.Contains("To: support@home.example", File.ReadAllLines(mail));
            });
        }

        [Fact]
        public void ResetClearsTheSettingsAndAsksForTheAgreementAgain()
        {
            PlatformStandIn.Run(async () =>
            {
                FullVersionRootPage root = await StartDesktop();
                DITSettings.SpecifierName = "Ann Lee";
                MenuFlyoutItem webHoles = (MenuFlyoutItem)root.MenuBarItems.First(m => m.Text == "Tools").First(i => ((MenuFlyoutItem)i).Text == "Web Holes");
                ((IMenuItemController)webHoles).Activate();
                await Until(() => Showing is SimpleContentPage);
                Showing.ToolbarItems.First(t => t.IconImageSource.ToString().Contains("about.png")).Command.Execute(null);
                await Until(() => Showing is Views.Settings.AboutPage);
                PlatformStandIn.Answer("Yes");
                Press(Showing, "Reset");
                await Until(() => Showing != root && Showing is FullVersionRootPage);

                Assert.Contains("Are you sure? This will re-start the app.", PlatformStandIn.Asked.Single());
                Assert.True(Showing.FindByName<View>("absLicence").IsVisible);
                Assert.Equal("", DITSettings.SpecifierName);
                Assert.Equal(DateTime.MinValue, DITSettings.LastAgreeDate);
            });
        }

        [Fact]
        public void LiteratureIsDownloadedFromTheServerViewedAndRemoved()
        {
            PlatformStandIn.Run(async () =>
            {
                FullVersionRootPage root = await StartDesktop();
                Tap(root.FindByName<Label>("lblLiterature"));
                await Until(() => Showing is Views.Literature.NewLiteraturePage);
                Page literature = Showing;
                Views.Literature.DownloadsView downloads = literature.FindByName<Views.Literature.DownloadsView>("mDownloads");
                PlatformStandIn.Answer("Yes");
                Press(downloads, "Download all");
                await Until(() => downloads.FindByName<Button>("btnDownload").Text == "None to download");

                string folder = Globals.GetDownloadsFolder().FullName;
                Assert.Equal(3, Directory.GetFiles(folder, "*.pdf").Length);
                Assert.All(((ViewModels.DownLoadsViewModel)downloads.BindingContext).Items, item => Assert.True(item.DownLoaded));
                ListView library = Find<ListView>(literature, l => l.IsGroupingEnabled);
                library.SelectedItem = ((IEnumerable<Models.LiteratureItemSubGroup>)library.ItemsSource).First().First();
                Assert.True(Find<SfPdfViewer>(literature).PageCount > 0);

                PlatformStandIn.Answer("Yes");
                Press(downloads, "Remove all");
                await Until(() => downloads.FindByName<Button>("btnDownload").Text == "Download all");
                Assert.Empty(Directory.GetFiles(folder, "*.pdf"));
            });
        }

        [Fact]
        public void DownloadWithTheServerDownTakesTheCodesMessage()
        {
            PlatformStandIn.Run(async () =>
            {
                FullVersionRootPage root = await StartDesktop();
                FileServer.LocalFileServer.Stop();
                Tap(root.FindByName<Label>("lblLiterature"));
                await Until(() => Showing is Views.Literature.NewLiteraturePage);
                Views.Literature.DownloadsView downloads = Showing.FindByName<Views.Literature.DownloadsView>("mDownloads");
                PlatformStandIn.Answer("Yes");
                Press(downloads, "Download all");
                await Until(() => PlatformStandIn.Asked.Count == 2);

                Assert.Contains("The designIT server cannot be reached", PlatformStandIn.Asked[1]);
                Assert.Empty(Directory.GetFiles(Globals.GetDownloadsFolder().FullName));
            });
        }

        [Fact]
        public void InstallationDetailIsDrawnAndTheProductInformationShown()
        {
            PlatformStandIn.Run(async () =>
            {
                FullVersionRootPage root = await StartDesktop();
                Tap(root.FindByName<Label>("lblInstallDetails"));
                await Until(() => Showing is Views.InstallationNotes.DetailsPage);
                Page details = Showing;
                LayOut(details);
                CollectionView list = Find<CollectionView>(details);
                solsaFen.Results.calsavikCS_InstallationNote note = ((IEnumerable<solsaFen.Results.calsavikCS_InstallationNote>)list.ItemsSource).First();
                list.SelectedItem = note;
                CustomControls.InteractiveSvg drawing = Find<CustomControls.InteractiveSvg>(details);
                SkiaSharp.SKImage picture = Find<SkiaSharp.Views.Maui.Controls.SKCanvasView>(drawing).Snapshot();

                Assert.EndsWith(Path.GetFileNameWithoutExtension(note.ImageName) + ".svg", drawing.ResourceId);
                Assert.NotNull(picture);
                details.ToolbarItems.Single(t => t.IconImageSource.ToString().Contains("ijoistinfo.png")).Command.Execute(null);
                await Until(() => Showing is Views.InstallationNotes.ProductInfoPage);
                Assert.Contains("I-joists", ((IVisualTreeElement)Showing).GetVisualTreeDescendants().OfType<Label>().Select(l => l.Text));
            });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void HealthAndSafetyDocumentOpensFromTheServer(bool phone)
        {
            PlatformStandIn.Run(async () =>
            {
                if (phone)
                {
                    Click(await StartPhone("New Zealand"), "HealthAndSafetyClicked");
                    await Until(() => Showing is OHSPage);
                }
                else
                {
                    Tap((await StartDesktop()).FindByName<Label>("lblInformation"));
                    await Until(() => Showing is NewInformationView);
                }
                Tap(Find<Border>(Find<GradientButton>(Showing)));
                await Until(() => Showing is Views.PDFViews.SyncPDFNavPage);
                SfPdfViewer viewer = Find<SfPdfViewer>(Showing);
                await Until(() => viewer.PageCount > 0);
            });
        }

        [Fact]
        public void DocumentMissingOnTheServerTakesTheCodesMessage()
        {
            PlatformStandIn.Run(async () =>
            {
                Tap((await StartDesktop()).FindByName<Label>("lblInformation"));
                await Until(() => Showing is NewInformationView);
                DITSettings.ServerAddress += "missing/";
                Press(Showing, "Storage And Handling View");
                await Until(() => PlatformStandIn.Asked.Count > 0);

                Assert.StartsWith("Alert 'Error in PdfViewerViewModel': Response status code does not indicate success: 404", PlatformStandIn.Asked.Single());
                Assert.Equal(0, Find<SfPdfViewer>(Showing).PageCount);
            });
        }

        [Fact]
        public void BrowserPaneGoesHomeBackAndToTheAddressTyped()
        {
            PlatformStandIn.Run(async () =>
            {
                FullVersionRootPage root = await StartDesktop();
                string home = DITSettings.ServerAddress;
                Entry address = root.FindByName<Entry>("txtAddressBar");
                LayOut(root);
                LayOut(root, 1600, 900);
                await Until(() => address.Text == home);
                PlatformStandIn.Browsed.Clear();
                address.Text = home + "register.html";
                address.SendCompleted();
                await Until(() => PlatformStandIn.Browsed.Contains(home + "register.html Success"));
                Press(root, "Back");
                await Until(() => address.Text == home);
                Press(root, "Refresh");
                Press(root, "Home");
                await Until(() => PlatformStandIn.Browsed.Count == 4);

                Assert.Equal(new[] { home + "register.html", home, home, home }.Select(u => u + " Success"), PlatformStandIn.Browsed);
            });
        }

        [Fact]
        public void AgreeingAgainAfterAnIdleNightFetchesTheNewAdvert()
        {
            PlatformStandIn.Run(async () =>
            {
                await StartPhone("New Zealand");
                ((IWindow)mWindow).Stopped();
                DITSettings.LastAgreeDate = DateTime.Now.AddHours(-9);
                ((IWindow)mWindow).Resumed();
                await Until(() => Showing is DITLicencePage);
                Press(Showing, "I Agree");
                string advert = Path.Combine(Globals.GetDownloadsFolder().FullName, "advertisement.svg");
                await Until(() => File.Exists(advert) && Globals.ADVERT_READY_FOR_DISPLAY);

                Assert.Contains("for NZ", File.ReadAllText(advert));
                Assert.Equal("2026-12-01", DITSettings.AdvertVersion);
            });
        }
    }
}
