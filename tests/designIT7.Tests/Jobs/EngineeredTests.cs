/*
 * Drives the engineered calculator screens through the app's own views as a user would, and checks
 * both what the screens show and the engine objects behind them. OpenScreen starts the desktop
 * app, agrees, begins a new houses or commercial project and picks a screen from the search
 * results. The other helpers fill the span entries, set the product pickers, rebuild result rows
 * from the list template and read strength ratios. Each test body runs in PlatformStandIn.Run with
 * a 60 second limit, and popups and alerts are read back from its open popup and asked lists.
 */
using designIT7.CustomControls;
using designIT7.Host;
using designIT7.ViewModels;
using designIT7.Views;
using designIT7.Views.MenuPages;
using galriTia;
using Microsoft.Maui.Controls;
using Stubs;
using Xunit;
using static designIT7.Tests.Jobs.UserDrives;

namespace designIT7.Tests.Jobs
{
    /// <summary>
    /// Shares the App collection with the start tests, so xUnit runs them one after another rather
    /// than in parallel.
    /// </summary>
    [Collection("App")]
    public class EngineeredTests
    {
        // Starts as the host does, agrees, opens a new project and the calculator from the project's menu.
        static async Task<CalculatorContentPage> OpenCalculator(bool commercial, string search, string screenId)
        {
            // Only for screens that open a calculator page; the cast fails for any other page.
            return (CalculatorContentPage)await OpenScreen(commercial, search, screenId);
        }

        static async Task<Page> OpenScreen(bool commercial, string search, string screenId)
        {
            // The root page's agree button is pressed before anything else is touched.
            StartMenuTests.Launch(false, StartMenuTests.NotFirstUse);
            FullVersionRootPage root = (FullVersionRootPage)Showing;
            root.FindByName<Button>("btnAgree").SendClicked();
            // Popups are copied to a list first, so closing them does not change the sequence
            // being walked; anything open at start is closed before the menu is used.
            foreach (var p in PlatformStandIn.OpenPopups.ToList()) await p.CloseAsync();
            Menu(root, commercial ? "New Commercial Project" : "New Houses Project");
            // Each popup the new project opens is agreed to through its own agree button.
            foreach (var p in PlatformStandIn.OpenPopups.ToList()) { Press(p.FindByName<Button>("btnAgree")); }
            All<SearchBar>(Showing).First().Text = search;
            // The search results are the first collection view whose items are menu items and
            // which has at least one; selecting the item with the wanted screen id is what brings
            // the screen up for Shown.
            CollectionView found = All<CollectionView>(Showing).First(c => c.ItemsSource is IEnumerable<calsavikSCR_MenuItem> e && e.Any());
            found.SelectedItem = ((IEnumerable<calsavikSCR_MenuItem>)found.ItemsSource).First(m => m.ScreenID == screenId);
            return Shown();
        }

        // A new houses project's joist calculator: one span on 90 mm supports, the hyJOIST section chosen, calculated.
        static async Task<CalculatorContentPage> DesignedJoist(string span, string section)
        {
            // One clear span between two 90 mm supports; the product and section are picked on the
            // calculate view between the page's Calculate and the calculate view's own Calculate.
            CalculatorContentPage pg = await OpenCalculator(false, "joist calculator", "ENG_JOIST");
            await Spans(pg, "90", span, "90");
            Press(pg, "Calculate");
            await Choose(pg.CalculateView, "hyJOIST", section);
            Press(pg.CalculateView, "Calculate");
            return pg;
        }

        // The span entries of the calculator, in order: left overhang, support, span, support..., right overhang.
        static async Task Spans(CalculatorContentPage pg, params string[] supportsAndSpans)
        {
            // Only visible entries count; entry 0, the left overhang, is skipped, so the values
            // fill entries 1 onward before Accept is pressed.
            List<Entry> entries = All<Entry>(pg.FindByName<ScrollView>("scrollSpanSupportContainer")).Where(e => e.IsVisible).ToList();
            for (int i = 0; i < supportsAndSpans.Length; i++)
            {
                Type(entries[i + 1], supportsAndSpans[i]);
            }
            Press(pg, "Accept");
        }

        static async Task Choose(IVisualTreeElement view, params string[] items)
        {
            // Pickers are set in the order the view lists them, with Settle after each so anything
            // a choice sets off has run before the next picker is set.
            List<calsavikPicker> pickers = All<calsavikPicker>(view).ToList();
            for (int i = 0; i < items.Length; i++)
            {
                pickers[i].SelectedItem = items[i];
                Settle();
            }
        }

        // The rows of the results list as the list shows them.
        static List<View> Rows(CalculatorContentPage pg)
        {
            CollectionView list = All<CollectionView>(pg.CalculateView.ResultsView).First();
            // Each item goes through the list's item template and is bound to its item, so tests
            // read labels and buttons as a row shows them; new views are made on every call.
            return ((IEnumerable<object>)list.ItemsSource).Select(m => { View v = (View)list.ItemTemplate.CreateContent(); v.BindingContext = m; return v; }).ToList();
        }

        /// <summary>
        /// The last label text containing ratio in the last row; tests check whether it ends in
        /// passes or fails.
        /// </summary>
        static string Ratios(CalculatorContentPage pg) => All<Label>(Rows(pg).Last()).Select(l => l.Text).Last(t => t != null && t.Contains("ratio"));

        static void Run(Func<Task> work) => PlatformStandIn.Run(work, TimeSpan.FromSeconds(60));

        [Fact]
        public void JoistCalculatorShowsALongerSpanFailing()
        {
            Run(async () =>
            {
                CalculatorContentPage pg = await DesignedJoist("3000", "HJ200 45");
                Assert.EndsWith("passes", Ratios(pg));

                Press(pg.CalculateView, "Spans and Loads");
                Press(pg, "Edit");
                // Back in the span editor through Edit, the span is raised to 6000, and the same
                // section now fails.
                await Spans(pg, "90", "6000", "90");
                Press(pg, "Calculate");
                Press(pg.CalculateView, "Calculate");
                Assert.EndsWith("fails", Ratios(pg));
            });
        }

        static async Task FloorLoadWidth(CalculatorContentPage pg, string flw)
        {
            // The floor load width is the last entry in the data stack; Add stores it.
            Type(All<Entry>(pg.FindByName<VerticalStackLayout>("stckData")).Last(), flw);
            Press(pg, "Add");
        }

        /// <summary>
        /// Each case leaves one bad value: text that is not a number, a 20 mm end support below the
        /// 30 mm least, or a 50 mm span below 70 mm. The message shows in the span editor and
        /// Accept stays disabled.
        /// </summary>
        [Theory]
        [InlineData("90", "4000", "9x", "Enter a valid number")]
        [InlineData("20", "4000", "90", "End support lengths must be >= 30 mm")]
        [InlineData("90", "50", "90", "Span lengths must be >= 70 mm")]
        public void SpansOutOfRangeTakeTheCalculatorsMessage(string support1, string span, string support2, string message)
        {
            Run(async () =>
            {
                CalculatorContentPage pg = await OpenCalculator(false, "joist calculator", "ENG_JOIST");
                await Spans(pg, support1, span, support2);
                ScrollView spans = pg.FindByName<ScrollView>("scrollSpanSupportContainer");
                Assert.Contains(All<Label>(spans), l => l.IsVisible && l.Text == message);
                Assert.False(All<Button>(pg).First(b => b.Text == "Accept").IsEnabled);
            });
        }

        [Fact]
        public void BearerCalculatorAsksForTheFloorLoadWidthAndAWiderOneFails()
        {
            Run(async () =>
            {
                CalculatorContentPage pg = await OpenCalculator(false, "bearer calculator", "ENG_BEARER");
                await Spans(pg, "90", "3000", "90");
                VerticalStackLayout data = pg.FindByName<VerticalStackLayout>("stckData");
                // With no floor load width yet, this message shows and Calculate stays disabled
                // until a width above zero is added.
                Assert.Contains(All<Label>(data), l => l.IsVisible && l.Text == "To continue, at least one Floor Load Width (FLW) entry must be greater than zero.");
                Assert.False(All<Button>(pg).First(b => b.Text == "Calculate").IsEnabled);

                await FloorLoadWidth(pg, "1");
                Press(pg, "Calculate");
                await Choose(pg.CalculateView, "hySPAN", "240 x 45");
                Press(pg.CalculateView, "Calculate");
                Assert.EndsWith("passes", Ratios(pg));

                Press(pg.CalculateView, "Spans and Loads");
                Press(pg, "Floor load width");
                // A width of 3 goes in through the same editor, and with the same section the
                // bearer now fails.
                await FloorLoadWidth(pg, "3");
                Press(pg, "Calculate");
                Press(pg.CalculateView, "Calculate");
                Assert.EndsWith("fails", Ratios(pg));
            });
        }

        [Fact]
        public void BearerOnShortSupportsIsRefusedForItsBearing()
        {
            Run(async () =>
            {
                CalculatorContentPage pg = await OpenCalculator(false, "bearer calculator", "ENG_BEARER");
                // 30 mm end supports on a 2400 span with load width 4; the alert names supports A
                // and B and no result row is added.
                await Spans(pg, "30", "2400", "30");
                await FloorLoadWidth(pg, "4");
                Press(pg, "Calculate");
                await Choose(pg.CalculateView, "hySPAN", "300 x 45");
                Press(pg.CalculateView, "Calculate");
                Assert.Contains(PlatformStandIn.Asked, a => a.Contains("The bearing at support/s A, B is not adequate"));
                Assert.Empty(Rows(pg));
            });
        }

        [Fact]
        public void LintelCalculatorPassesWithMoreSections()
        {
            Run(async () =>
            {
                CalculatorContentPage pg = await OpenCalculator(false, "lintel", "ENG_LINTEL");
                Assert.Equal("Lintels in lower storey calculator", pg.Title);
                await Spans(pg, "90", "2400", "90");
                await FloorLoadWidth(pg, "3");
                Press(pg, "Calculate");
                // The third picker is 1 here and 3 below; the same 200 x 45 section fails with 1
                // and passes with 3.
                await Choose(pg.CalculateView, "hySPAN", "200 x 45", "1");
                Press(pg.CalculateView, "Calculate");
                Assert.EndsWith("fails", Ratios(pg));

                await Choose(pg.CalculateView, "hySPAN", "200 x 45", "3");
                Press(pg.CalculateView, "Calculate");
                Assert.EndsWith("passes", Ratios(pg));
            });
        }

        [Fact]
        public void CommercialJoistCalculatorNeedsTheFlooring()
        {
            Run(async () =>
            {
                CalculatorContentPage pg = await OpenCalculator(true, "joist", "ENG_JOIST");
                await Spans(pg, "90", "3000", "90");
                Press(pg, "Live loads");
                // Entries 0 and 3180 cover the whole length, a 3000 span plus two 90 mm supports.
                List<Entry> ll = All<Entry>(Editor(pg)).ToList();
                Type(ll[0], "0");
                Type(ll[1], "3180");
                // The first visible button other than Add opens the live load popup.
                Press(Editor(pg), All<Button>(Editor(pg)).First(b => b.IsVisible && b.Text != "Add").Text);
                Views.Popups.FLLpopup liveLoad = (Views.Popups.FLLpopup)PlatformStandIn.OpenPopups.Last();
                // The first picker is set to 5.0 and the last to 4.5; the stored live load keeps
                // 4.5 as its point load.
                All<Picker>(liveLoad).First().SelectedItem = "5.0";
                All<Picker>(liveLoad).Last().SelectedItem = "4.5";
                Press(liveLoad, "Accept");
                Press(pg, "Add");
                Assert.Equal(4.5, ((CalculatorViewModel)pg.BindingContext).AllLoads.LiveLoadUDLColl.Single().Value.PointLoad);
                Press(pg, "Calculate");
                await Choose(pg.CalculateView, "hySPAN", "240 x 45");
                Button calculate = All<Button>(pg.CalculateView).Last(b => b.Text == "Calculate");
                // In a commercial project Calculate stays off until a flooring is chosen.
                Assert.False(calculate.IsEnabled);

                // The first label button on the calculate view opens the flooring popup, whose
                // live load text carries the 5 chosen before.
                All<Button>(All<calsavikLabelButton>(pg.CalculateView).First()).First().SendClicked();
                Settle();
                Views.Popups.flooringPopup flooring = (Views.Popups.flooringPopup)PlatformStandIn.OpenPopups.Last();
                CommercialFlooringViewModel choices = (CommercialFlooringViewModel)flooring.BindingContext;
                Assert.Contains("5", choices.LiveLoad);
                // Choosing the 17 mm flooring and accepting turns Calculate on, and the result's
                // flooring specification starts with 17 mm.
                All<CollectionView>(flooring).First().SelectedItem = choices.FlooringItems.First(f => f.Thickness == 17);
                Press(flooring, "Accept");
                Assert.True(calculate.IsEnabled);

                Press(pg.CalculateView, "Calculate");
                Assert.EndsWith("passes", Ratios(pg));
                Assert.StartsWith("17 mm", ((solsaFen.Members.calsavikCS_MemberCalculator)Rows(pg).Last().BindingContext).FlooringSpecification);
            });
        }

        // Calculates with the product chosen before and returns to the loads with the member found.
        static async Task<solsaFen.Members.calsavikCS_MemberCalculator> Calculate(CalculatorContentPage pg)
        {
            // Runs the design with the pickers as they stand, reads the member from the last row,
            // then returns to Spans and Loads so the next load can be added.
            Press(pg, "Calculate");
            Press(pg.CalculateView, "Calculate");
            var member = (solsaFen.Members.calsavikCS_MemberCalculator)Rows(pg).Last().BindingContext;
            Press(pg.CalculateView, "Spans and Loads");
            return member;
        }

        /// <summary>
        /// Lowest strength ratio of the member's results; tests expect it to fall with each load
        /// added.
        /// </summary>
        static double Strength(solsaFen.Members.calsavikCS_MemberCalculator m) => ((solsaFen.calsavikCS_Results)m.ResultsBase()).LowestStrengthRatio;

        static VerticalStackLayout Editor(CalculatorContentPage pg) => pg.FindByName<VerticalStackLayout>("stckData");

        /// <summary>
        /// The first child of the data stack is the editor the last load button showed; its fields
        /// are found by name.
        /// </summary>
        static Element EditorView(CalculatorContentPage pg) => (Element)Editor(pg).Children[0];

        [Fact]
        public void JoistLoadEditorsEachAddTheirLoad()
        {
            Run(async () =>
            {
                CalculatorContentPage pg = await OpenCalculator(false, "joist calculator", "ENG_JOIST");
                CalculatorViewModel vm = (CalculatorViewModel)pg.BindingContext;
                await Spans(pg, "90", "4000", "90");
                Press(pg, "Calculate");
                await Choose(pg.CalculateView, "hyJOIST", "HJ240 45");
                Press(pg.CalculateView, "Spans and Loads");
                // The ratio before any load is added, the baseline the later ratios are compared
                // with.
                double before = Strength(await Calculate(pg));

                Press(pg, "Dead loads");
                List<Entry> dl = All<Entry>(Editor(pg)).ToList();
                Type(dl[0], "0");
                // Entries 0 and 4180 cover the 4000 span and both 90 mm supports; the picker sets
                // the dead load to 100.
                Type(dl[1], "4180");
                All<Picker>(Editor(pg)).First().SelectedItem = "100";
                Press(pg, "Add");
                Assert.Equal(100, vm.AllLoads.DeadLoadUDLColl.Single().Value);
                double dead = Strength(await Calculate(pg));
                Assert.True(dead < before);

                Press(pg, "Live loads");
                List<Entry> ll = All<Entry>(Editor(pg)).ToList();
                Type(ll[0], "0");
                Type(ll[1], "4180");
                Picker liveLoads = All<Picker>(Editor(pg)).First();
                // The picker holds engine live load objects; the one with UDL 3.0 is chosen.
                liveLoads.SelectedItem = ((IEnumerable<solsaFen.Parameters.calsavikCS_LiveLoad>)liveLoads.ItemsSource).First(l => l.UDL == 3.0);
                Press(pg, "Add");
                Assert.Equal(3.0, vm.AllLoads.LiveLoadUDLColl.Single().Value.UDL);
                double live = Strength(await Calculate(pg));
                Assert.True(live < dead);

                Press(pg, "Joists support perpendicular load bearing walls");
                Type(EditorView(pg).FindByName<Entry>("txtPosition"), "2000");
                Type(EditorView(pg).FindByName<Entry>("txtRLW"), "3");
                // The wall load button opens the wall load popup, where a wall mass of 60 is
                // entered and accepted before Add.
                EditorView(pg).FindByName<Button>("txtWallLoad").SendClicked();
                WallLoadView wallLoad = (WallLoadView)PlatformStandIn.OpenPopups.Last();
                Type(wallLoad.FindByName<Entry>("lblWMass"), "60");
                Press(wallLoad, "Accept");
                Press(pg, "Add");
                Assert.Equal(60, vm.AllLoads.PointLoadWallColl.Single().TheWall.WallMass);
                Assert.True(Strength(await Calculate(pg)) < live);
                // None of the steps raised an alert starting with Error.
                Assert.DoesNotContain(PlatformStandIn.Asked, a => a.StartsWith("Alert 'Error"));
            });
        }

        [Fact]
        public void BearerRoofAndFloorLoadEditorsEachAddTheirLoad()
        {
            Run(async () =>
            {
                CalculatorContentPage pg = await OpenCalculator(false, "bearer calculator", "ENG_BEARER");
                CalculatorViewModel vm = (CalculatorViewModel)pg.BindingContext;
                await Spans(pg, "90", "3000", "90");
                await FloorLoadWidth(pg, "1");
                Press(pg, "Calculate");
                await Choose(pg.CalculateView, "hySPAN", "300 x 63", "2");
                Press(pg.CalculateView, "Spans and Loads");
                double before = Strength(await Calculate(pg));

                Press(pg, "Roof uniform loads");
                Type(All<Entry>(Editor(pg)).Last(), "2");
                // The roof editor's last entry takes 2 and its last picker No; the roof load
                // collection then holds one load of 2.
                All<Picker>(Editor(pg)).Last().SelectedItem = "No";
                Press(pg, "Add");
                Assert.Equal(2, vm.AllLoads.RLWLoadUDLColl.Single().Value);
                double roof = Strength(await Calculate(pg));
                Assert.True(roof < before);

                Press(pg, "Roof concentrated loads");
                Type(EditorView(pg).FindByName<Entry>("txtPosition"), "1500");
                // The ... button opens the area popup; its three visible entries of 8, 1.2 and 1.2
                // give 4.8, which Use this area writes into the editor as the popup closes.
                Press(Editor(pg), "...");
                DataEntryPopup area = (DataEntryPopup)PlatformStandIn.OpenPopups.Last();
                List<Entry> truss = All<Entry>(area).Where(e => e.IsVisible).ToList();
                Type(truss[0], "8");
                Type(truss[1], "1.2");
                Type(truss[2], "1.2");
                Press(area, "Use this area");
                Assert.DoesNotContain(area, PlatformStandIn.OpenPopups);
                Assert.Equal("4.8", EditorView(pg).FindByName<Entry>("txtRoofArea").Text);
                Press(pg, "Add");
                Assert.Single(vm.AllLoads.PointLoadRoofConcentratedColl);
                double point = Strength(await Calculate(pg));
                Assert.True(point < roof);

                Press(pg, "Floor concentrated loads");
                Type(EditorView(pg).FindByName<Entry>("txtPosition"), "1000");
                // A floor concentrated load at 1000 over an area of 4.
                Type(EditorView(pg).FindByName<Entry>("txtFloorArea"), "4");
                Press(pg, "Add");
                Assert.Single(vm.AllLoads.PointLoadFloorConcentratedColl);
                double floor = Strength(await Calculate(pg));
                Assert.True(floor < point);

                Press(pg, "Bearer supports perpendicular load bearing walls");
                Type(EditorView(pg).FindByName<Entry>("txtPosition"), "2000");
                Type(EditorView(pg).FindByName<Entry>("txtRLW"), "3");
                // The bearer's wall editor also takes a load width, here 1, besides position and
                // RLW.
                Type(EditorView(pg).FindByName<Entry>("txtLoadWidth"), "1");
                Press(pg, "Add");
                Assert.Single(vm.AllLoads.PointLoadWallColl);
                Assert.True(Strength(await Calculate(pg)) < floor);
                Assert.DoesNotContain(PlatformStandIn.Asked, a => a.StartsWith("Alert 'Error"));
            });
        }

        [Fact]
        public void CantileverChoiceGivesTheJoistAnOutrigger()
        {
            Run(async () =>
            {
                CalculatorContentPage pg = await OpenCalculator(false, "joist calculator", "ENG_JOIST");
                List<Entry> entries = All<Entry>(pg.FindByName<ScrollView>("scrollSpanSupportContainer")).Where(e => e.IsVisible).ToList();
                // Entry 0, the left overhang, is set to 900 before Spans fills the rest, so the
                // joist has a cantilever.
                Type(entries[0], "900");
                await Spans(pg, "90", "3600", "90");
                Press(pg, "Calculate");
                await Choose(pg.CalculateView, "hyJOIST", "HJ240 45");
                Press(pg.CalculateView, "Calculate");

                // Calculating the cantilevered joist brings up the cantilever choice popup.
                CantileverChoicePopup choice = (CantileverChoicePopup)PlatformStandIn.OpenPopups.Last();
                // Both outrigger options are checked and the adjacent member takes the first
                // product and the last size its lists offer; Settle runs before Apply.
                choice.FindByName<RadioButton>("radOR").IsChecked = true;
                choice.FindByName<RadioButton>("radAdjacentOR").IsChecked = true;
                var product = choice.FindByName<Syncfusion.Maui.Inputs.SfComboBox>("cmbAdjacentProduct");
                product.SelectedItem = ((System.Collections.IEnumerable)product.ItemsSource).Cast<object>().First();
                var size = choice.FindByName<Syncfusion.Maui.Inputs.SfComboBox>("cmbAdjacentSize");
                size.SelectedItem = ((System.Collections.IEnumerable)size.ItemsSource).Cast<object>().Last();
                Settle();
                Press(choice, "Apply");

                var member = (solsaFen.Members.calsavikCS_MemberCalculator)Rows(pg).Last().BindingContext;
                // After Apply the last row's member has a left cantilever outrigger and note
                // DETAILF11 in its results.
                Assert.NotNull(member.ScenarioDesign.CantileverAOutrigger());
                Assert.Contains(member.ResultsBase().Notes, n => n.NoteID == "DETAILF11");
            });
        }

        [Fact]
        public void JoistAddedToTheProjectShowsItsDetailsAndIsUpdatedFromTheMemberList()
        {
            Run(async () =>
            {
                CalculatorContentPage pg = await DesignedJoist("3000", "HJ200 45");
                View row = Rows(pg).Last();
                // View opens the member details popup, whose web view shows an HTML report naming
                // the section; Reactions swaps in a report with bearing lengths.
                Press(row, "View");
                Views.Popups.MemberPopView details = (Views.Popups.MemberPopView)PlatformStandIn.OpenPopups.Last();
                WebView report = All<WebView>(details).First();
                Assert.Contains("HJ200", ((HtmlWebViewSource)report.Source).Html);
                Press(details, "Reactions");
                Assert.Contains("Bearing (mm)", ((HtmlWebViewSource)report.Source).Html);
                Press(details, "Close");

                All<CollectionView>(pg.CalculateView.ResultsView).First().SelectedItem = row.BindingContext;
                // Back is set as the answer before the press, for the prompt that Add to current
                // project brings up.
                PlatformStandIn.Answer("Back");
                Press(pg.CalculateView, "Add to current project");
                var job = Globals.CurrentJobElement.CurrentJob;
                // The job holds the very member object the row was bound to, and the desktop
                // project page is showing.
                Assert.Same(row.BindingContext, job.Members.Single());
                Views.ProjectPages.NewDesktopProjectPage project = Assert.IsType<Views.ProjectPages.NewDesktopProjectPage>(Showing);

                MemberListView list = All<MemberListView>(project).First();
                var memberList = list.FindByName<Syncfusion.Maui.ListView.SfListView>("ItemsListView");
                // The member list row is built from the template's view cell and bound to the
                // job's member; its button with the ditfile.png image opens the member in a
                // calculator page.
                View memberRow = ((ViewCell)memberList.ItemTemplate.CreateContent()).View;
                memberRow.BindingContext = job.Members[0];
                All<ImageButton>(memberRow).First(b => ((FileImageSource)b.Source).File == "ditfile.png").SendClicked();
                Settle();
                CalculatorContentPage update = Assert.IsType<CalculatorContentPage>(Showing);
                Press(update, "Calculate");
                await Choose(update.CalculateView, "hyJOIST", "HJ300 45");
                Press(update.CalculateView, "Calculate");
                All<CollectionView>(update.CalculateView.ResultsView).First().SelectedItem = Rows(update).Last().BindingContext;
                PlatformStandIn.Answer("Back");
                // After recalculating with HJ300 45 and selecting that row, Update Member leaves
                // the job with one member, now of that section.
                Press(update.CalculateView, "Update Member");
                Assert.Equal("HJ300 45", job.Members.Single().ProductAndSection().Section.Id);
            });
        }

        // A joist under a load bearing wall, calculated, with its row in the results.
        static async Task<CalculatorContentPage> JoistUnderAWall(string section)
        {
            CalculatorContentPage pg = await OpenCalculator(false, "joist calculator", "ENG_JOIST");
            await Spans(pg, "90", "4000", "90");
            // A wall at 2000 with RLW 3 is added before calculating, so the row's member has the
            // wall load the concentrated load and opening editors work on.
            Press(pg, "Joists support perpendicular load bearing walls");
            Type(EditorView(pg).FindByName<Entry>("txtPosition"), "2000");
            Type(EditorView(pg).FindByName<Entry>("txtRLW"), "3");
            Press(pg, "Add");
            Press(pg, "Calculate");
            await Choose(pg.CalculateView, "hyJOIST", section);
            Press(pg.CalculateView, "Calculate");
            return pg;
        }

        [Fact]
        public void ConcentratedLoadsAddTheMembersUnderTheStuds()
        {
            Run(async () =>
            {
                CalculatorContentPage pg = await JoistUnderAWall("HJ360 63");
                View row = Rows(pg).Last();
                Press(row, "Concentrated loads");
                ConcentratedLoadsPopup concentrated = (ConcentratedLoadsPopup)PlatformStandIn.OpenPopups.Last();
                // A small roof area on the girder truss is absorbed by the common joist.
                // The entries in screen order: truss span, TG setback, lintel span, TG offset, roof area...
                List<Entry> entries = All<Entry>(concentrated).ToList();
                // The girder truss wall option with roof area 0.5 in entry 4 must calculate with
                // no null reference alert and no For wall line.
                All<calsavikRadioButton>(concentrated).Single(r => r.Text == "A load bearing wall under a girder truss").IsChecked = true;
                Type(entries[4], "0.5");
                Press(concentrated, "Calculate");
                Assert.DoesNotContain(PlatformStandIn.Asked, a => a.Contains("Object reference"));
                Assert.DoesNotContain("For wall", concentrated.FindByName<Label>("lblOutput").Text);

                // The first option with truss span 8 and setback 1500 gives a For wall line, and
                // Accept adds sub members to the member.
                All<calsavikRadioButton>(concentrated).First().IsChecked = true;
                Type(entries[0], "8");
                Type(entries[1], "1500");
                Press(concentrated, "Calculate");
                Assert.Contains("For wall", concentrated.FindByName<Label>("lblOutput").Text);
                Press(concentrated, "Accept");

                var member = (solsaFen.Members.calsavikCS_MemberCalculator)row.BindingContext;
                Assert.NotEmpty(member.TransitorySubMembers);
                Press(Rows(pg).Last(), "View");
                Views.Calculators.ViewSubMembersPage subMembers = (Views.Calculators.ViewSubMembersPage)PlatformStandIn.OpenPopups.Last();
                // The sub members page lists the member itself plus each sub member.
                Assert.Equal(1 + member.TransitorySubMembers.Count, ((CalculatorViewModel)subMembers.BindingContext).CalculatorMembers.Count);
            });
        }

        [Fact]
        public void OpeningsInTheWallAreCheckedOnTheJoist()
        {
            Run(async () =>
            {
                CalculatorContentPage pg = await JoistUnderAWall("HJ360 63");
                View row = Rows(pg).Last();
                Press(row, "Openings and brackets");
                Press(PlatformStandIn.OpenPopups.Last(), "Openings");
                Views.Calculators.LBLWallOpeningsNew openings = (Views.Calculators.LBLWallOpeningsNew)PlatformStandIn.OpenPopups.Last();
                // The openings popup has one numeric entry; 1800 goes onto the member's wall load
                // on Accept, which also sets perpendicular walls.
                Type(All<Entry>(All<calsavikLabelNumericEntry>(openings).Single()).Single(), "1800");
                Press(openings, "Calculate");
                Assert.Contains("1800", openings.FindByName<Label>("lblOutput").Text);
                Press(openings, "Accept");

                var member = (solsaFen.Members.calsavikCS_MemberCalculator)row.BindingContext;
                Assert.True(member.PerpendicularWalls);
                Assert.Equal(1800, member.ScenarioDesign.AllLoads.PointLoadWallColl.Single().Opening);
            });
        }

        [Fact]
        public void BracketForASupportIsDesigned()
        {
            Run(async () =>
            {
                CalculatorContentPage pg = await JoistUnderAWall("HJ240 45");
                Press(Rows(pg).Last(), "Openings and brackets");
                Press(PlatformStandIn.OpenPopups.Last(), "Bracket for Support A");
                Views.Calculators.BracketSelectionPage brackets = (Views.Calculators.BracketSelectionPage)PlatformStandIn.OpenPopups.Last();
                // The first tappable bracket label with text; nails are picked when enabled,
                // screws otherwise.
                calsavikLabel bracket = All<calsavikLabel>(brackets.FindByName<Grid>("grdJstBrackets")).First(l => l.GestureRecognizers.Count > 0 && l.Text != "");
                Tap(bracket);
                RadioButton nails = brackets.FindByName<RadioButton>("radNails");
                (nails.IsEnabled ? nails : brackets.FindByName<RadioButton>("radScrews")).IsChecked = true;
                Press(brackets, "Design");
                Assert.DoesNotContain(brackets, PlatformStandIn.OpenPopups);
                // Design closes the popup and raises an alert titled Bracket design that names the
                // tapped bracket.
                Assert.Contains(PlatformStandIn.Asked, a => a.StartsWith("Alert 'Bracket design': ") && a.Contains(bracket.Text));
            });
        }

        [Fact]
        public void WebHoleIsCheckedAndKeptOnTheJoist()
        {
            Run(async () =>
            {
                CalculatorContentPage pg = await DesignedJoist("4000", "HJ300 45");
                var member = (solsaFen.Members.calsavikCS_MemberCalculator)Rows(pg).Last().BindingContext;
                Press(Rows(pg).Last(), "Web holes");
                WebHoleFullPopUp popup = (WebHoleFullPopUp)PlatformStandIn.OpenPopups.Last();
                WebHoleFull holes = All<WebHoleFull>(popup).Single();
                Type(holes.FindByName<Entry>("txtPosition"), "1500");
                // A hole height of 400 gives an error and keeps Add disabled.
                Type(holes.FindByName<Entry>("txtHgt"), "400");
                Assert.NotEqual("", holes.FindByName<Label>("lblError").Text);
                Assert.False(holes.FindByName<Button>("btnAdd").IsEnabled);

                Type(holes.FindByName<Entry>("txtHgt"), "100");
                // Height is set back to 100 first, so the error left is the position's: 60 is
                // within 200 mm of a support.
                Type(holes.FindByName<Entry>("txtPosition"), "60");
                Assert.Equal("Hole A is within 200 mm of a support", holes.FindByName<Label>("lblError").Text);
                Assert.False(holes.FindByName<Button>("btnAdd").IsEnabled);

                Type(holes.FindByName<Entry>("txtPosition"), "1500");
                Press(holes, "Add hole");
                Press(holes, "Update member");
                Assert.DoesNotContain(popup, PlatformStandIn.OpenPopups);
                // Update member closes the popup and leaves one penetration case holding the
                // single 100 hole.
                Assert.Equal(100, member.WebPenetrationCases.Single().Holes.Single().HeightDiameter);
            });
        }

        [Fact]
        public void SpecialJoistIsDesignedBesideTheCommonJoist()
        {
            Run(async () =>
            {
                CalculatorContentPage pg = await DesignedJoist("4000", "HJ300 45");
                var common = (solsaFen.Members.calsavikCS_MemberCalculator)Rows(pg).Last().BindingContext;
                Press(Rows(pg).Last(), "Special loads");

                // Special loads opens a second calculator page; its result, added with Add to
                // common joist, becomes the common joist's only sub member, carrying the floor
                // load at 2000.
                CalculatorContentPage special = Assert.IsType<CalculatorContentPage>(Showing);
                Assert.NotSame(pg, special);
                Press(special, "Floor concentrated loads");
                Type(EditorView(special).FindByName<Entry>("txtPosition"), "2000");
                Type(EditorView(special).FindByName<Entry>("txtFloorArea"), "6");
                Press(special, "Add");
                Press(special, "Calculate");
                Press(special.CalculateView, "Calculate");
                All<CollectionView>(special.CalculateView.ResultsView).First().SelectedItem = Rows(special).Last().BindingContext;
                Press(special.CalculateView, "Add to common joist");
                Assert.Single(common.TransitorySubMembers);
                Assert.Single(common.TransitorySubMembers[0].ScenarioDesign.AllLoads.PointLoadFloorConcentratedColl);
            });
        }

        // Starts as a phone with the country chosen, agrees, and opens the screen from the Floor
        // Joists sub-menu (the handler the phone menu's Floor Joists entry runs).
        static SimpleContentPage OpenPhoneScreen(string screenId)
        {
            StartMenuTests.Launch(true, StartMenuTests.NotFirstUse);
            Press(Showing.FindByName<Button>("btnAgree"));
            // The handler name of the phone menu's Floor Joists entry and the screen id pick the
            // screen, which opens as a simple content page.
            return (SimpleContentPage)UserDrives.OpenPhoneScreen("FloorJoistClicked", screenId);
        }

        // Presses the "..." of the screen's n-th command field (spans, dead loads, live loads).
        static async Task<Page> Command(Page screen, int n)
        {
            // The n-th label button's first button is that field's ...; Showing is returned for
            // commands that open a page, while popups are read from the open popup list.
            All<Button>(All<calsavikLabelButton>(screen).ElementAt(n)).First().SendClicked();
            Settle();
            return Showing;
        }

        [Theory]
        [InlineData("hyJOIST", "HJ240 45", typeof(Views.Calculators.PhoneWebHolesPage))]
        [InlineData("hySPAN", "240 x 45", typeof(Views.Calculators.SolidHolePage))]
        public void PhoneJoistTakesSpansLoadsAndWebHoles(string product, string section, Type holesPage)
        {
            Run(async () =>
            {
                SimpleContentPage screen = OpenPhoneScreen("FLOORJOIST_HOLES");
                ScreenViewModel vm = (ScreenViewModel)screen.BindingContext;
                await Choose(screen, product, section);

                Page spans = await Command(screen, 0);
                List<Entry> entries = All<Entry>(spans).Where(e => e.IsVisible).ToList();
                // Entries 1 and 3 are the supports; with the span still empty Accept stays
                // disabled, and once 4000 is typed the total is 90 + 4000 + 90 = 4180.
                Type(entries[1], "90");
                Type(entries[3], "90");
                Assert.False(All<Button>(spans).Single(b => b.Text == "Accept").IsEnabled);
                Type(entries[2], "4000");
                Press(spans, "Accept");
                Assert.Equal(4180, vm.SpanSuppColl.TotalLengthSpansAndSupports);

                Page dead = await Command(screen, 1);
                List<Entry> dl = All<Entry>(dead).ToList();
                Type(dl[0], "0");
                Type(dl[1], "4180");
                All<Picker>(dead).First().SelectedItem = "100";
                Press(dead, "Add");
                // Add stores the load and Accept returns to the screen, whose view model then
                // holds it.
                Press(dead, "Accept");
                Assert.Equal(100, vm.AllLoads.DeadLoadUDLColl.Single().Value);

                Page live = await Command(screen, 2);
                List<Entry> ll = All<Entry>(live).ToList();
                Type(ll[0], "0");
                Type(ll[1], "4180");
                Picker liveLoads = All<Picker>(live).First();
                liveLoads.SelectedItem = ((IEnumerable<solsaFen.Parameters.calsavikCS_LiveLoad>)liveLoads.ItemsSource).First(l => l.UDL == 3.0);
                Press(live, "Add");
                Press(live, "Accept");
                Assert.Equal(3.0, vm.AllLoads.LiveLoadUDLColl.Single().Value.UDL);

                Press(screen, "Calculate");
                Page results = Showing;
                Press(results, "Web holes");
                Page holes = Showing;
                // The holes page depends on the product: the I-beam case gets the web holes page,
                // the solid case the solid hole page.
                Assert.IsType(holesPage, holes);
                Type(All<Entry>(holes).First(), "1500");
                // The first entry takes the position 1500, the second the hole size 50.
                Type(All<Entry>(holes).ElementAt(1), "50");
                Press(holes, "Add hole");
                Assert.Single(vm.HoleItems);
                // The prompt's answer is set before the add button is clicked, and the hole then
                // sits on the last calculated member.
                PlatformStandIn.Answer("Add hole to existing member");
                All<Button>(holes).Single(b => b.StyleId == "btnAddToProject").SendClicked();
                Settle();
                Assert.Equal(50, vm.CalculatorMembers.Last().WebPenetrationCases.Single().Holes.Single().HeightDiameter);
            });
        }

        [Fact]
        public void CommercialFlooringTakesTheFloorLoadsAndTheMinimumFlooring()
        {
            Run(async () =>
            {
                // Calculate starts disabled and is enabled only once dead load, live load and
                // flooring are all set.
                Page screen = await OpenScreen(true, "flooring", "FLOORINGCOMMERCIAL");
                Button calculate = All<Button>(screen).Last(b => b.Text == "Calculate");
                Assert.False(calculate.IsEnabled);

                await Command(screen, 0);
                Views.Popups.FLWpopup deadLoad = (Views.Popups.FLWpopup)PlatformStandIn.OpenPopups.Last();
                // The image button named fdlhundred sets the dead load the flooring popup then
                // reports as 100 kg/m².
                deadLoad.FindByName<ImageButton>("fdlhundred").SendClicked();
                Settle();
                await Command(screen, 1);
                Views.Popups.FLLpopup liveLoad = (Views.Popups.FLLpopup)PlatformStandIn.OpenPopups.Last();
                All<Picker>(liveLoad).First().SelectedItem = "3.0";
                All<Picker>(liveLoad).Last().SelectedItem = "2.7";
                Press(liveLoad, "Accept");
                await Command(screen, 2);
                Views.Popups.flooringPopup flooring = (Views.Popups.flooringPopup)PlatformStandIn.OpenPopups.Last();
                CommercialFlooringViewModel choices = (CommercialFlooringViewModel)flooring.BindingContext;
                Assert.Equal("Dead load: 100 kg/m²", choices.DeadLoad);
                // The first flooring item is taken; the three label buttons then read the dead
                // load, the live load pair and that item's product section.
                var thinnest = choices.FlooringItems.First();
                All<CollectionView>(flooring).First().SelectedItem = thinnest;
                Press(flooring, "Accept");

                Assert.Equal(new[] { "100", "3.0 kPa/2.7 kN", thinnest.ProductSection }, All<calsavikLabelButton>(screen).Select(b => b.TheLabel.Text));
                Assert.True(calculate.IsEnabled);
            });
        }
    }
}
