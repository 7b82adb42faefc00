/*
 * Drives the app through its pages, builds projects and hole calculations, then reads each report
 * back and asserts on what it contains. Run starts the desktop with a stored country, agrees to
 * the terms and closes What's New, runs the test's own steps, then closes every popup still open,
 * so no test leaves a report behind. NewProjectWithFloorJoist and FindHolePositions are step
 * sequences that several tests share. PdfText turns a PDF into one string of words so that
 * assertions can search for phrases. OpenCertificate takes the newest CertificatePage, because
 * popups stack and the last one is the report that was just opened.
 */
using designIT7.Helpers;
using designIT7.Host;
using designIT7.Views;
using designIT7.Views.ProjectPages;
using Microsoft.Maui.Controls;
using Stubs;
using UglyToad.PdfPig;
using Xunit;
using static designIT7.Tests.Jobs.StartMenuTests;
using static designIT7.Tests.Jobs.UserDrives;

namespace designIT7.Tests.Jobs
{
    /// <summary>
    /// The reports, from the host start: a project built through the pages, its
    /// reports read back as PDF text.
    /// </summary>
    [Collection("App")]
    public class ReportTests
    {
        /// <summary>
        /// Joins every word of every page with single spaces, so a phrase that wraps across lines
        /// or pages still matches; original spacing and line breaks are lost, so an expected phrase
        /// such as "SPAN_M: 3.6" has to appear as consecutive words.
        /// </summary>
        static string PdfText(string path)
        {
            using PdfDocument pdf = PdfDocument.Open(path);
            return string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
        }

        /// <summary>
        /// A row of a list, as the list builds it.
        /// </summary>
        static View Row(Syncfusion.Maui.ListView.SfListView list, int index)
        {
            // Builds a new row from the item template instead of looking for one the list has
            // realized, so it works before the list lays out its items; the cast throws if the
            // template does not yield a ViewCell.
            ViewCell row = (ViewCell)list.ItemTemplate.CreateContent();
            // The item at index becomes the row's binding context; an index past the end of the
            // source throws from ElementAt.
            row.View.BindingContext = list.ItemsSource.Cast<object>().ElementAt(index);
            return row.View;
        }

        /// <summary>
        /// Last is used because a report opened after another popup sits on top of it; the call
        /// throws if no CertificatePage is open.
        /// </summary>
        static CertificatePage OpenCertificate() => PlatformStandIn.OpenPopups.OfType<CertificatePage>().Last();

        /// <summary>
        /// Starts the desktop as the host does (a country stored: not the first use), agrees and
        /// closes What's New; then runs the steps and closes the reports left open.
        /// </summary>
        void Run(Func<Task> steps, string data = null)
        {
            // false picks the desktop (the phone test passes true); the setup lambda stores the
            // country before the host starts, and data lets two runs share one data folder.
            Drive(false, async w =>
            {
                Showing.FindByName<Button>("btnAgree").SendClicked();
                // What's New appears only after the agreement, so the test waits for a popup
                // first; Single then throws unless exactly one WhatsNew is open.
                await Until(() => PlatformStandIn.OpenPopups.Count > 0);
                await PlatformStandIn.OpenPopups.OfType<WhatsNew>().Single().CloseAsync();
                await steps();
                // ToList copies the list first, because closing a popup removes it from OpenPopups
                // and the loop would otherwise enumerate a changing collection.
                foreach (CommunityToolkit.Maui.Views.Popup popup in PlatformStandIn.OpenPopups.ToList())
                {
                    await popup.CloseAsync();
                }
            }, () => DITSettings.Country = "New Zealand", data);
        }

        /// <summary>
        /// New houses project named in its Options page, with a floor joist of the span given
        /// added from the project's menu (or a member of another screen, its first result of the plies given).
        /// </summary>
        async Task NewProjectWithFloorJoist(string name, string span, bool printEnvironment = false, string screen = "FLOORJOISTNOLOAD", int plies = 1)
        {
            Tap(Showing.FindByName<View>("lblNewDITHouses"));
            PlatformStandIn.DoEvents();
            Button(Showing, "Options").SendClicked();
            PlatformStandIn.DoEvents();
            // The project name is typed on the Options page; the certificate later shows it as
            // "Project: <name>".
            Find<ProjectDetailsView>(Showing).FindByName<Entry>("txtProjectName").Text = name;
            if (printEnvironment)
            {
                // The print-environment box is located by its grid row, 8, so moving it within the
                // ProjectDefaultsView layout breaks this lookup.
                Find<CheckBox>(Find<ProjectDefaultsView>(Showing), c => Grid.GetRow(c) == 8).IsChecked = true;
            }
            // Popping Options returns to the project page, where the screen menus are.
            await Showing.Navigation.PopAsync();
            foreach (ListView menu in Find<ScreenMenuView>(Showing).GetVisualTreeDescendants().OfType<ListView>().ToList())
            {
                // Each menu list gets the item whose ScreenID matches; a list without that item
                // keeps its current selection through ??, so only the menu that offers the screen
                // changes.
                menu.SelectedItem = menu.ItemsSource.Cast<galriTia.calsavikSCR_MenuItem>().FirstOrDefault(i => i.ScreenID == screen) ?? menu.SelectedItem;
            }
            PlatformStandIn.DoEvents();
            // The span is taken to be the second Entry in visual-tree order, so adding or
            // reordering entries above it changes which field receives the span.
            Entry spanEntry = ((IVisualTreeElement)Showing).GetVisualTreeDescendants().OfType<Entry>().ElementAt(1);
            spanEntry.Text = span;
            spanEntry.Unfocus();
            if (screen == "BEARERNOLOAD")
            {
                // Only the bearer screen gets FLW set to 1.8 before Calculate; other screens are
                // calculated with the span alone.
                Type(Showing, "FLW", "1.8");
            }
            Button(Showing, "Calculate").SendClicked();
            PlatformStandIn.DoEvents();
            CollectionView results = Find<CollectionView>(Showing);
            // Picks the first result whose section count equals plies, for example 2 for the
            // two-ply bearer; First throws if no result has that count.
            results.SelectedItem = results.ItemsSource.Cast<solsaFen.Engineering_Simple.calsavikCS_SimpleCalcResults>().First(r => r.ProductAndSection.NumSections == plies);
            // The answer is queued before the button is pressed, so a question asked during Add to
            // project receives "Back".
            PlatformStandIn.Answer("Back");
            Button(Showing, "Add to project").SendClicked();
            PlatformStandIn.DoEvents();
        }

        /// <summary>
        /// A 100 mm round hole in an HJ300 45 of 4.2 m span, on the simple web-hole screen.
        /// </summary>
        async Task FindHolePositions()
        {
            // The list holds the screen's entries in visual-tree order: index 0 takes the span and
            // index 2 takes the hole size.
            List<Entry> entries = ((IVisualTreeElement)Showing).GetVisualTreeDescendants().OfType<Entry>().ToList();
            entries[0].Text = "4.2";
            // Index 3 of the product picker is the product that the hole report is expected to
            // name as hyJOIST HJ300 45.
            Find<CustomControls.calsavikPicker>(Showing).SelectedIndex = 3;
            entries[2].Text = "100";
            // The current page is kept so the wait below ends only once the calculation has
            // navigated to another page.
            Page screen = Showing;
            Button(screen, "Find hole positions").SendClicked();
            await Until(() => Showing != screen);
        }

        [Fact]
        public void DesignCertificateOfTheProjectIsShownSavedAndSent()
        {
            Run(async () =>
            {
                await NewProjectWithFloorJoist("Kauri Street", "3.6");
                // The test expects the project to hold exactly one member, the joist just added,
                // and reads its results to compare against the certificate.
                solsaFen.Members.calsavikCS_MemberBase joist = Globals.CurrentJobElement.CurrentJob.Members.Single();
                double ratio = ((solsaFen.Engineering_Simple.calsavikCS_SimpleCalcResults)joist.ResultsBase()).CapacityRatio;

                Menu(Showing, "Design Certificate");
                CertificatePage certificate = OpenCertificate();
                string text = PdfText(certificate.PDFPath);
                Assert.Contains("Project: Kauri Street", text);
                Assert.Contains("Member 1: FJ", text);
                Assert.Contains("Member: " + joist.ProductAndSection().ToStringPretty(), text);
                Assert.Contains("SPAN_M: 3.6", text);
                // The ratio is formatted to two decimals in the invariant culture, so 0.8734
                // becomes "0.87" with a point whatever the machine's culture.
                Assert.Contains("Capacity ratio: " + ratio.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), text);

                Button(certificate, "Save").SendClicked();
                Button(certificate, "Send").SendClicked();
                // The short delay gives Save and Send time to write their files before the
                // assertions read them.
                await Task.Delay(100);
                // Save is expected to write a copy named after the project into AppDataDirectory
                // that is byte for byte the PDF shown.
                Assert.Equal(File.ReadAllBytes(certificate.PDFPath), File.ReadAllBytes(Path.Combine(Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory, "Kauri Street.pdf")));
                // Send must leave exactly one message folder in Outbox; Single fails if there are
                // none or several.
                string outbox = Directory.GetDirectories(Path.Combine(PlatformStandIn.DataFolder, "Outbox")).Single();
                Assert.Contains("Design certificate: Kauri Street", File.ReadAllText(Path.Combine(outbox, "message.txt")));
                Assert.Single(Directory.GetFiles(outbox, "*.pdf"));
                // Counts the open popups first so the assertion checks that closing the
                // certificate removes exactly one.
                int open = PlatformStandIn.OpenPopups.Count;
                await certificate.CloseAsync();
                PlatformStandIn.DoEvents();
                Assert.Equal(open - 1, PlatformStandIn.OpenPopups.Count);
            });
        }

        [Fact]
        public void ProducerStatementListsTheProjectAndItsMembers()
        {
            Run(async () =>
            {
                await NewProjectWithFloorJoist("Rimu Lane", "4.2");
                Menu(Showing, "Producer Statement");
                string text = PdfText(OpenCertificate().PDFPath);
                Assert.Contains("Producer statement - design (PS1).", text);
                Assert.Contains("Project Rimu Lane", text);
                // The member line joins the FJ description with the product and section of the
                // project's only member.
                Assert.Contains("FJ Floor joist supporting floor loads only: " + Globals.CurrentJobElement.CurrentJob.Members.Single().ProductAndSection().ToStringPretty(), text);
            });
        }

        [Fact]
        public void EnvironmentalStatementFollowsTheCertificateWhenTheProjectAsksForIt()
        {
            Run(async () =>
            {
                // Asks for the environmental statement on Options and adds a two-ply bearer, so
                // the statement has a ply count to multiply the length by.
                await NewProjectWithFloorJoist("Totara Road", "2.4", true, "BEARERNOLOAD", 2);
                Menu(Showing, "Design Certificate");
                // Closing the design certificate is expected to open the environmental statement,
                // which the next OpenCertificate call reads.
                await OpenCertificate().CloseAsync();
                PlatformStandIn.DoEvents();
                string text = PdfText(OpenCertificate().PDFPath);
                Assert.Contains("Environmental Impact Statement", text);
                Assert.Contains("Totara Road", text);
                solsaFen.Members.calsavikCS_MemberBase bearer = Globals.CurrentJobElement.CurrentJob.Members.Single();
                Assert.Contains(bearer.ProductAndSection().Section.Id + " " + bearer.ProductAndSection().Product.ProductDescription, text);
                // Two plies of the bearer's length.
                Assert.Contains("Untreated " + (2 * bearer.Quantities.Single().Length).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture), text);
            });
        }

        [Fact]
        public void HoleDistanceReportHoldsTheSpanHoleAndDistance()
        {
            Run(async () =>
            {
                Tap(Showing.FindByName<View>("lblNewDITHouses"));
                PlatformStandIn.DoEvents();
                Menu(Showing, "Web Hole Calculator");
                await FindHolePositions();
                Button(Showing, "PDF").SendClicked();
                PlatformStandIn.DoEvents();
                string text = PdfText(OpenCertificate().PDFPath);
                Assert.Contains("Product: hyJOIST HJ300 45", text);
                Assert.Contains("Span: 4.20 m single span", text);
                Assert.Contains("Hole: 100 mm diameter round hole", text);
                // The pattern accepts only a positive whole number of millimetres with no leading
                // zero.
                Assert.Matches("Minimum distance: [1-9][0-9]* mm from the face of each support", text);
            });
        }

        [Fact]
        public void DesignCertificateFromTheRecentFilesListAfterARestart()
        {
            // Both runs use one data folder, so the second start sees the project the first run
            // saved, as after a restart.
            string data = NewDataFolder();
            Run(async () =>
            {
                await NewProjectWithFloorJoist("Matai Place", "3.3");
                Menu(Showing, "Save");
                Menu(Showing, "Close Project");
            }, data);
            Run(async () =>
            {
                Tap(Showing.FindByName<View>("lblOpenDITHouses"));
                PlatformStandIn.DoEvents();
                // The image button on the first row of the recent-files list is expected to open
                // the design certificate of that project.
                Find<ImageButton>(Row(Showing.FindByName<Syncfusion.Maui.ListView.SfListView>("lstView"), 0)).SendClicked();
                PlatformStandIn.DoEvents();
                string text = PdfText(OpenCertificate().PDFPath);
                Assert.Contains("Project: Matai Place", text);
                Assert.Contains("SPAN_M: 3.3", text);
                await Task.CompletedTask;
            }, data);
        }

        [Fact]
        public void MemberCertificateShowsTheMembersOwnRatios()
        {
            Run(async () =>
            {
                await NewProjectWithFloorJoist("Kowhai Drive", "2.4");
                solsaFen.Members.calsavikCS_MemberBase joist = Globals.CurrentJobElement.CurrentJob.Members.Single();
                Syncfusion.Maui.ListView.SfListView members = Find<Syncfusion.Maui.ListView.SfListView>(Showing);
                // Of the row's image buttons, the one whose source contains "notemagnify" opens
                // the member's report.
                Find<ImageButton>(Row(members, 0), b => b.Source.ToString().Contains("notemagnify")).SendClicked();
                PlatformStandIn.DoEvents();
                // The member popup shows its report as HTML in a WebView, so the assertions search
                // the HTML string instead of a PDF.
                string html = ((HtmlWebViewSource)Find<WebView>(PlatformStandIn.OpenPopups.OfType<Views.Popups.MemberPopView>().Single()).Source).Html;
                Assert.Contains("Member 1: FJ", html);
                Assert.Contains(((solsaFen.Engineering_Simple.calsavikCS_SimpleCalcResults)joist.ResultsBase()).CapacityRatio.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), html);
            });
        }

        [Fact]
        public void InstallationDetailIsExportedAsPdfAndAsImages()
        {
            Run(async () =>
            {
                Tap(Showing.FindByName<View>("lblInstallDetails"));
                PlatformStandIn.DoEvents();
                Views.InstallationNotes.DetailsMasterView master = Find<Views.InstallationNotes.DetailsMasterView>(Showing);
                CollectionView details = master.FindByName<CollectionView>("ItemsListView");
                // A row is built from the template and bound to the first note, and its box is
                // ticked, which marks that note for export.
                View row = (View)details.ItemTemplate.CreateContent();
                solsaFen.Results.calsavikCS_InstallationNote note = details.ItemsSource.Cast<solsaFen.Results.calsavikCS_InstallationNote>().First();
                row.BindingContext = note;
                Find<CheckBox>(row).IsChecked = true;

                Button(master, "PDF").SendClicked();
                PlatformStandIn.DoEvents();
                using (PdfDocument pdf = PdfDocument.Open(OpenCertificate().PDFPath))
                {
                    // The PDF of the chosen detail must hold three images in total, counted across
                    // all of its pages.
                    Assert.Equal(3, pdf.GetPages().Sum(p => p.GetImages().Count()));
                }

                Button(master, "Save PNG").SendClicked();
                Button(master, "Save SVG").SendClicked();
                await Task.Delay(100);
                // The PNG and SVG files are named after the note's image name without its
                // extension and are saved in AppDataDirectory.
                string saved = Path.Combine(Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory, Path.GetFileNameWithoutExtension(note.ImageName));
                // The first four bytes must match the PNG file signature's opening bytes.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(saved + ".png").Take(4));
                Assert.Contains("<svg", File.ReadAllText(saved + ".svg"));
            });
        }

        [Fact]
        public void PhoneHoleReportOpensInThePdfViewerPage()
        {
            // true starts the phone layout; unlike Run, this test waits for pages instead of
            // popups, since the phone shows reports as pages.
            Drive(true, async w =>
            {
                Showing.FindByName<Button>("btnAgree").SendClicked();
                await Until(() => Showing is Views.MenuPagesPhone.PhoneRootPage);
                Page menu = Showing;
                // The menu is laid out so its buttons are built before one is pressed.
                Layout(menu);
                Button(menu, "Joist holes").SendClicked();
                await Until(() => Showing is Views.MenuPagesPhone.SubMenuPage);
                Layout(Showing);
                Tap(Find<CustomControls.calsavikLabel>(Showing));
                await Until(() => Showing is SimpleContentPage);
                await FindHolePositions();
                Button(Showing, "PDF").SendClicked();
                await Until(() => Showing is Views.PDFViews.AndroidCertificatePage);
                Page viewer = Showing;
                // The viewer keeps the PDF's path in its private field mPDFStream, read here by
                // reflection; renaming that field breaks the test.
                Assert.Contains("Span: 4.20 m single span", PdfText((string)viewer.GetType().GetField("mPDFStream", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(viewer)));

                Button(viewer, "Save").SendClicked();
                Button(viewer, "Send").SendClicked();
                // Waits for the Outbox folder to appear and then briefly for Save and Send to
                // finish writing before the files are checked.
                await Until(() => Directory.Exists(Path.Combine(PlatformStandIn.DataFolder, "Outbox")));
                await Task.Delay(100);
                Assert.True(File.Exists(Path.Combine(Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory, "Hole distance.pdf")));
                Assert.Single(Directory.GetFiles(Directory.GetDirectories(Path.Combine(PlatformStandIn.DataFolder, "Outbox")).Single(), "*.pdf"));
            }, () => DITSettings.Country = "New Zealand");
        }
    }
}
