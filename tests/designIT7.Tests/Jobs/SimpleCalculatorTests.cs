/*
 * Drives the calculator screens the way a user would, on desktop or on phone depending on the flag
 * given to UserDrives.Run, and checks what they show. Most tests open a screen, type into fields
 * found by input ID, press Calculate and read the ResultsSummaryViewModel behind the results. They
 * then change one input and compare the two runs: a longer span, a heavier load or a bigger hole.
 * This keeps the checks about direction, not about exact sizes. Questions and popups go through
 * PlatformStandIn: answers are queued with Answer before the press that asks, popups are read from
 * OpenPopups, and DoEvents is pumped after controls are changed directly. The "App" collection
 * keeps these tests from running in parallel with other tests in that collection.
 */
using System.Reflection;
using designIT7.CustomControls;
using designIT7.Helpers;
using designIT7.Host;
using designIT7.Views;
using designIT7.Views.MenuPages;
using designIT7.Views.MenuPagesPhone;
using designIT7.ViewModels;
using Microsoft.Maui.Controls;
using Stubs;
using Xunit;

namespace designIT7.Tests.Jobs
{
    /// <summary>
    /// The simple screens and hole calculators from their menus to
    /// their results, the results and their details, adding and updating members, temporary
    /// settings, the slope and carbon calculators; desktop and phone.
    /// </summary>
    [Collection("App")]
    public class SimpleCalculatorTests
    {
        /// <summary>
        /// Reduces a whole result list to one number, the shallowest section depth in whole
        /// millimetres, so that two calculations can be compared.
        /// </summary>
        private static int SmallestDepth(ResultsSummaryViewModel results)
        {
            // Math.Round rounds halves to even, so 239.5 and 240.5 both give 240. Min throws if
            // the list is empty, so a calculation with no results fails the test here.
            return results.ResultsItems.Min(r => (int)Math.Round(r.ProductAndSection.Section.DepthDisplay));
        }

        /// <summary>
        /// Runs once for each listed desktop screen ID.
        /// </summary>
        [Theory]
        [InlineData("FLOORJOISTNOLOAD")]
        [InlineData("FLOORJOISTPARALLELLB")]
        [InlineData("DECKJOIST")]
        [InlineData("DECK_EDGE_JOISTS")]
        [InlineData("BEARERNOLOAD")]
        [InlineData("BEARERSINGLEUPPER")]
        [InlineData("LINTEL")]
        [InlineData("LINTELLOADBEARING")]
        [InlineData("RAFTER")]
        public void DesktopScreenSizesDeeperMembersForALongerSpan(string screen)
        {
            // false selects desktop. The body does all its work before it returns
            // Task.CompletedTask.
            UserDrives.Run(false, () =>
            {
                Page page = UserDrives.OpenDesktopScreen(screen);
                // Fills only the empty fields that have an input field, so the screen can
                // calculate, and leaves prefilled values alone. ToList takes a snapshot first, so
                // typing can't disturb the enumeration.
                foreach (calsavikEntry entry in UserDrives.All<calsavikEntry>(page).Where(e => e.calsavikInputFld != null && string.IsNullOrEmpty(e.Text)).ToList())
                {
                    UserDrives.Type(entry, entry.calsavikInputFld.ID == "ROOF_PITCH" ? "20" : "2");
                }
                // Typed after the loop, so the span is 2 whatever the loop entered.
                UserDrives.Type(page, "SPAN_M", "2");
                UserDrives.Press(UserDrives.CalculateButton(page));
                // The results view stays inside the desktop page. The same view model is read
                // again after the second Calculate, so the comparison depends on it being
                // refreshed in place.
                ResultsSummaryViewModel results = UserDrives.All<ResultsSummaryDesktopView>(page).Single().viewModel;
                int shortSpan = SmallestDepth(results);
                UserDrives.Type(page, "SPAN_M", "4.5");
                UserDrives.Press(UserDrives.CalculateButton(page));

                // Strictly deeper. For example, a shallowest depth of 140 at 2 m must be more than
                // 140 at 4.5 m.
                Assert.True(SmallestDepth(results) > shortSpan);
                // Every row listed after the longer span has Passed set.
                Assert.All(results.ResultsItems, r => Assert.True(r.Passed));
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void PhoneResultsFilterByDepth()
        {
            // true selects phone.
            UserDrives.Run(true, () =>
            {
                // The first argument is the phone menu handler name and the second is the screen
                // ID.
                Page page = UserDrives.OpenPhoneScreen("BearerClicked", "BEARERNOLOAD");
                UserDrives.Type(page, "SPAN_M", "2.4");
                UserDrives.Type(page, "FLW", "3");
                UserDrives.Press(UserDrives.CalculateButton(page));
                // On phone the results open as a new page, which Shown returns.
                Page results = UserDrives.Shown();
                // The results page has exactly one Picker, the depth filter. Its BindingContext is
                // the summary model.
                Picker depth = UserDrives.All<Picker>(results).Single();
                ResultsSummaryViewModel model = (ResultsSummaryViewModel)depth.BindingContext;
                // The count under the default filter, before it is narrowed.
                int all = model.ResultsItems.Count;
                // The picker is set directly, so DoEvents is pumped to let the filter apply.
                depth.SelectedItem = "240";
                PlatformStandIn.DoEvents();

                Assert.IsType<ResultsPhonePage>(results);
                Assert.Equal("Optimised", depth.Items[0]);
                // The filter must keep some rows but drop at least one. So the list must hold
                // sections 240 deep as well as other depths.
                Assert.InRange(model.ResultsItems.Count, 1, all - 1);
                // The cast truncates, so a depth of 240.9 would also pass as 240.
                Assert.All(model.ResultsItems, r => Assert.Equal(240, (int)r.ProductAndSection.Section.DepthDisplay));
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void EmptyOrOutOfRangeSpanTakesTheScreensMessageAndBlocksCalculate()
        {
            UserDrives.Run(false, () =>
            {
                Page page = UserDrives.OpenDesktopScreen("FLOORJOISTNOLOAD");
                Button calculate = UserDrives.CalculateButton(page);
                // The enabled state is read while the span is still empty.
                bool emptyBlocks = !calculate.IsEnabled;
                // 40 is out of range. The check below matches only the message prefix, so it
                // doesn't depend on the screen's actual bounds.
                UserDrives.Type(page, "SPAN_M", "40");

                Assert.True(emptyBlocks);
                Assert.False(calculate.IsEnabled);
                // Text ?? "" lets labels without text be skipped rather than throw.
                Assert.Contains(UserDrives.All<Label>(page), l => l.IsVisible && (l.Text ?? "").StartsWith("Input must be >= "));
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Sets both commercial loads through their popups. The first Button inside the label
        /// button for each field opens the popup, and the newest popup is OpenPopups.Last(). The
        /// live load popup's first picker takes udl and its second takes point, so the values must
        /// be strings that appear exactly among the items.
        /// </summary>
        private static void CommercialLoads(Page page, string udl, string point)
        {
            // calsavikInputFld?. skips label buttons that have no input field.
            UserDrives.Press(UserDrives.All<Button>(UserDrives.All<calsavikLabelButton>(page).First(b => b.calsavikInputFld?.ID == "COMM_DEAD_LOAD")).First());
            ((IButtonController)PlatformStandIn.OpenPopups.Last().FindByName<ImageButton>("fdlfifty")).SendClicked();
            PlatformStandIn.DoEvents();
            UserDrives.Press(UserDrives.All<Button>(UserDrives.All<calsavikLabelButton>(page).First(b => b.calsavikInputFld?.ID == "COMM_LIVE_LOAD")).First());
            List<Picker> pickers = UserDrives.All<Picker>(PlatformStandIn.OpenPopups.Last()).ToList();
            pickers[0].SelectedItem = udl;
            pickers[1].SelectedItem = point;
            UserDrives.Press(PlatformStandIn.OpenPopups.Last(), "Accept");
        }

        /// <summary>
        /// Commercial screens, which need a commercial project to be open first.
        /// </summary>
        [Theory]
        [InlineData("FLOORJOISTNOLOAD_COMM")]
        [InlineData("BEARERNOLOAD_COMM")]
        public void CommercialScreenSizesDeeperMembersForAHeavierLiveLoad(string screen)
        {
            UserDrives.Run(false, () =>
            {
                // Opening a commercial project shows licence popups. Each is agreed in turn.
                // ToList snapshots the list because agreeing can change OpenPopups during the
                // loop.
                UserDrives.Menu(UserDrives.Showing, "New Commercial Project");
                foreach (var licence in PlatformStandIn.OpenPopups.ToList())
                {
                    UserDrives.Press(licence.FindByName<Button>("btnAgree"));
                }
                Page page = UserDrives.OpenDesktopScreen(screen, null);
                UserDrives.Type(page, "SPAN_M", "3.6");
                // Only bearer screens get FLW.
                if (screen.StartsWith("BEARER"))
                {
                    UserDrives.Type(page, "FLW", "2");
                }
                // First run with the lighter loads. The second run triples the first value (2.5 to
                // 7.5) and raises the second from 2.7 to 9.0.
                CommercialLoads(page, "2.5", "2.7");
                UserDrives.Press(UserDrives.CalculateButton(page));
                ResultsSummaryViewModel results = UserDrives.All<ResultsSummaryDesktopView>(page).Single().viewModel;
                int light = SmallestDepth(results);
                CommercialLoads(page, "7.5", "9.0");
                UserDrives.Press(UserDrives.CalculateButton(page));

                // The same view model is read after the heavier run. Its shallowest depth must be
                // strictly greater.
                Assert.True(SmallestDepth(results) > light);
                return Task.CompletedTask;
            });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TappingAFieldCaptionShowsItsHelpDrawing(bool phone)
        {
            UserDrives.Run(phone, () =>
            {
                // The phone screen opens from the floor joist menu handler, the desktop screen by
                // its ID.
                Page page = phone ? UserDrives.OpenPhoneScreen("FloorJoistClicked", "FLOORJOISTNOLOAD") : UserDrives.OpenDesktopScreen("FLOORJOISTNOLOAD");
                // The caption is found by its exact text.
                UserDrives.Tap(UserDrives.All<calsavikLabel>(page).First(l => l.Text == "Spacing (mm)"));
                // On phone the help opens as a new page. On desktop it appears in the single
                // ImageContentView embedded in the screen.
                Element help = phone ? UserDrives.Shown() : UserDrives.All<ImageContentView>(page).Single();
                SkiaSharp.Views.Maui.Controls.SKCanvasView drawing = UserDrives.All<SkiaSharp.Views.Maui.Controls.SKCanvasView>(help).Single();

                // help is an ImagesPage exactly when running on phone.
                Assert.Equal(phone, help is ImagesPage);
                // On phone the ImageContentView sits inside the help page. On desktop help is that
                // view itself.
                Assert.Equal("Spacing", ((ImageContentView)(phone ? UserDrives.All<ImageContentView>(help).Single() : help)).lblComment.Text);
                // A non-null snapshot shows that the canvas produced an image.
                Assert.NotNull(drawing.Snapshot());
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Calculates with the given hole size and returns the minimum distance in millimetres read
        /// from the report's HTML. It closes the report first, so the calculator is showing again
        /// for the next call. If the HTML lacks the exact "Minimum distance:&lt;/b&gt; N mm"
        /// markup, the group is empty and int.Parse throws a FormatException.
        /// </summary>
        private static int HoleDistance(Page page, string diameter)
        {
            UserDrives.Type(page, "HOLE_HEIGHT", diameter);
            UserDrives.Press(UserDrives.CalculateButton(page));
            Page report = UserDrives.Shown();
            string html = ((HtmlWebViewSource)UserDrives.All<WebView>(report).Single().Source).Html;
            // Checked before closing, so a wrong page fails here rather than in the parse.
            Assert.Equal("Hole distance", report.Title);
            UserDrives.Press(report, "Close");
            return int.Parse(System.Text.RegularExpressions.Regex.Match(html, @"Minimum distance:</b> (\d+) mm").Groups[1].Value);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SimpleHoleCalculatorPlacesABiggerHoleFurtherFromTheSupports(bool phone)
        {
            UserDrives.Run(phone, () =>
            {
                Page page;
                if (phone)
                {
                    page = UserDrives.OpenPhoneScreen("WebHoleCalculator", "FLOORJOIST_SIMPLEHOLES");
                }
                else
                {
                    // On desktop the calculator comes from the "Simple Holes" menu item and opens
                    // as a new page.
                    UserDrives.Menu(UserDrives.Showing, "Simple Holes");
                    page = UserDrives.Shown();
                }
                UserDrives.Type(page, "SPAN_M", "4.2");
                // The section is chosen by its display text.
                UserDrives.Choose(page, "SECTION_CMB", "hyJOIST HJ300 45");

                // C# evaluates left to right, so the 150 mm hole runs first and the 40 mm hole
                // second on the same page. The larger hole must give the larger distance.
                Assert.True(HoleDistance(page, "150") > HoleDistance(page, "40"));
                return Task.CompletedTask;
            });
        }

        /// <summary>The joist-and-hole calculator's result for an HJ200 joist over one span (mm).</summary>
        private static Page JoistAndHoleResults(string span)
        {
            // Always opens the phone screen, so callers must be inside a phone Run.
            Page page = UserDrives.OpenPhoneScreen("FloorJoistClicked", "FLOORJOIST_HOLES");
            UserDrives.Choose(page, "PRODUCT_CMB", "hyJOIST");
            UserDrives.Choose(page, "SECTION_CMB", "HJ200 45");
            // Single requires exactly one Button in the spans-and-supports label button. Pressing
            // it opens the spans page.
            UserDrives.Press(UserDrives.All<Button>(UserDrives.All<calsavikLabelButton>(page).First(b => b.calsavikInputFld?.ID == "SPANS_AND_SUPPORTS_CMD")).Single());
            // The entries are used by position: index 1 gets 90 and index 2 gets the span, while
            // index 0 is left as it is.
            List<Entry> spans = UserDrives.All<Entry>(UserDrives.Shown()).ToList();
            UserDrives.Type(spans[1], "90");
            UserDrives.Type(spans[2], span);
            // Accept returns to the calculator before Calculate is pressed.
            UserDrives.Press(UserDrives.Showing, "Accept");
            UserDrives.Press(UserDrives.CalculateButton(page));
            return UserDrives.Shown();
        }

        /// <summary>
        /// The 3000 span is expected to pass and the 6000 span to fail.
        /// </summary>
        [Theory]
        [InlineData("3000", false)]
        [InlineData("6000", true)]
        public void PhoneJoistAndHoleCalculatorShowsItsRatiosAndDrawsTheJoist(string span, bool fails)
        {
            UserDrives.Run(true, () =>
            {
                Page results = JoistAndHoleResults(span);
                // SkipWhile leaves the "Spans" label at index 0, so ElementAt(1) is the label
                // right after it, which holds the ratio.
                Label rigidity = UserDrives.All<Label>(results).SkipWhile(l => l.Text != "Spans").ElementAt(1);
                SkiaSharp.SKImage drawing = UserDrives.All<SkiaSharp.Views.Maui.Controls.SKCanvasView>(results).Single().Snapshot();
                using SkiaSharp.SKBitmap pixels = SkiaSharp.SKBitmap.FromImage(drawing);

                Assert.IsType<Views.Calculators.CalcResultsPage>(results);
                // A ratio below 1 marks a failure. For example, "0.85" must come with fails true.
                // The parse uses the current culture.
                Assert.Equal(fails, double.Parse(rigidity.Text) < 1);
                // The text is red exactly when the member fails.
                Assert.Equal(fails, rigidity.TextColor == Colors.Red);
                // Scans the middle row of pixels. One non-white pixel is enough to show that the
                // joist was drawn across it.
                Assert.Contains(Enumerable.Range(0, pixels.Width), x => pixels.GetPixel(x, pixels.Height / 2) != SkiaSharp.SKColors.White);
                return Task.CompletedTask;
            });
        }

        /// <summary>Presses View on a result row, as the platform shows the row from the list's template.</summary>
        private static void ViewResult(ItemsView<Cell> phoneList, ItemsView desktopList, int index, object result)
        {
            // On phone the ListView's realised cell at index is used. On desktop a fresh row is
            // built from the CollectionView's ItemTemplate. Exactly one of the two lists must be
            // non-null.
            View row = phoneList != null ? ((ViewCell)phoneList.TemplatedItems[index]).View : (View)desktopList.ItemTemplate.CreateContent();
            // Binds the row to the given result before its single ImageButton is clicked.
            row.BindingContext = result;
            ((IButtonController)UserDrives.All<ImageButton>(row).Single()).SendClicked();
            // Pumped so the details can open before the caller looks for them.
            PlatformStandIn.DoEvents();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ResultDetailsShowTheMemberServiceabilityReactionsAndInstallation(bool phone)
        {
            UserDrives.Run(phone, () =>
            {
                Page page = phone ? UserDrives.OpenPhoneScreen("BearerClicked", "BEARERNOLOAD") : UserDrives.OpenDesktopScreen("BEARERNOLOAD");
                UserDrives.Type(page, "SPAN_M", "3.6");
                UserDrives.Type(page, "FLW", "3");
                UserDrives.Press(UserDrives.CalculateButton(page));
                Element results = phone ? UserDrives.Shown() : UserDrives.All<ResultsSummaryDesktopView>(page).Single();
                // The first picker is the depth filter. "All" lists every result, not just the
                // default set.
                Picker depth = UserDrives.All<Picker>(results).First();
                depth.SelectedItem = "All";
                PlatformStandIn.DoEvents();
                ResultsSummaryViewModel model = (ResultsSummaryViewModel)depth.BindingContext;
                // The test needs at least one row made of two sections. FindIndex returns -1 when
                // there is none.
                int index = model.ResultsItems.ToList().FindIndex(r => r.ProductAndSection.NumSections == 2);
                // The phone page holds a ListView and the desktop view a CollectionView.
                // SingleOrDefault gives null for the one that is absent, which is how ViewResult
                // tells them apart.
                ViewResult(UserDrives.All<ListView>(results).SingleOrDefault(), UserDrives.All<CollectionView>(results).SingleOrDefault(), index, model.ResultsItems[index]);
                // On phone the details open as a new page. On desktop they open in the only open
                // popup.
                Element details = phone ? UserDrives.Shown() : UserDrives.All<ResultDetailsDesktopView>(PlatformStandIn.OpenPopups.Single()).Single();
                Syncfusion.Maui.Buttons.SfSegmentedControl tabs = UserDrives.All<Syncfusion.Maui.Buttons.SfSegmentedControl>(details).Single();
                List<string> shown = new List<string>();
                // For tabs 0 to 2, the HTML of every visible web view is joined into one string
                // per tab.
                for (int tab = 0; tab < 3; tab++)
                {
                    tabs.SelectedIndex = tab;
                    if (phone)
                    {
                        UserDrives.Shown();
                    }
                    shown.Add(string.Concat(UserDrives.All<WebView>(details).Where(w => w.IsVisible).Select(w => ((HtmlWebViewSource)w.Source).Html)));
                }
                // The fourth tab is set directly, so DoEvents follows before the combo box is
                // checked.
                tabs.SelectedIndex = 3;
                PlatformStandIn.DoEvents();

                // The tabs are checked in order: member name, then deflection, then bearing.
                Assert.Contains(model.ResultsItems[index].ProductAndSectionPretty, shown[0]);
                Assert.Contains("Deflection (mm)", shown[1]);
                Assert.Contains("Bearing (mm)", shown[2]);
                Syncfusion.Maui.Inputs.SfComboBox installation = UserDrives.All<Syncfusion.Maui.Inputs.SfComboBox>(details).Single();
                Assert.True(UserDrives.IsShown(installation));
                // ItemsSource is cast to strings. At least one item must start with "Detail H1".
                Assert.Contains((IEnumerable<string>)installation.ItemsSource, n => n.StartsWith("Detail H1"));
                return Task.CompletedTask;
            });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TappingARatioHeadingExplainsTheRatio(bool phone)
        {
            UserDrives.Run(phone, () =>
            {
                Page page = phone ? UserDrives.OpenPhoneScreen("LintelClicked", "LINTEL") : UserDrives.OpenDesktopScreen("LINTEL");
                UserDrives.Type(page, "SPAN_M", "1.8");
                UserDrives.Type(page, "RLW", "3");
                UserDrives.Press(UserDrives.CalculateButton(page));
                // The heading is matched without regard to case.
                UserDrives.Tap(UserDrives.All<Label>(UserDrives.Shown()).First(l => "Capacity ratio".Equals(l.Text, StringComparison.OrdinalIgnoreCase)));
                // On phone the explanation is a new page. On desktop it is the only open popup.
                Element explanation = phone ? UserDrives.Shown() : PlatformStandIn.OpenPopups.Single();

                Assert.Contains("capacity ratio is the member strength divided by", ((HtmlWebViewSource)UserDrives.All<WebView>(explanation).Single().Source).Html);
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Desktop adds to the project already open. Phone adds to a new one, and the confirmation
        /// message must name that.
        /// </summary>
        [Theory]
        [InlineData(false, "the current project")]
        [InlineData(true, "a new project")]
        public void ASelectedResultIsAddedToTheProject(bool phone, string where)
        {
            UserDrives.Run(phone, () =>
            {
                Page page = phone ? UserDrives.OpenPhoneScreen("DeckJoistClicked", "DECKJOIST") : UserDrives.OpenDesktopScreen("DECKJOIST");
                UserDrives.Type(page, "SPAN_M", "3");
                UserDrives.Press(UserDrives.CalculateButton(page));
                Element results = phone ? UserDrives.Shown() : UserDrives.All<ResultsSummaryDesktopView>(page).Single();
                ResultsSummaryViewModel model = (ResultsSummaryViewModel)UserDrives.All<Picker>(results).First().BindingContext;
                // The second row is chosen, so the calculation must return at least two results.
                var chosen = model.ResultsItems[1];
                if (phone)
                {
                    // Phone selects the row by tapping the SfListView. Desktop sets the
                    // CollectionView's SelectedItem.
                    UserDrives.All<Syncfusion.Maui.ListView.SfListView>(results).Single().Tap(chosen);
                }
                else
                {
                    UserDrives.All<CollectionView>(results).Single().SelectedItem = chosen;
                }
                // The answer is queued before the press that asks the question.
                PlatformStandIn.Answer("Stay in results");
                UserDrives.Press(results, "Add to project");

                // Exactly one member is in the job.
                var member = Assert.Single(Globals.CurrentJobElement.CurrentJob.Members);
                Assert.Equal(chosen.ProductAndSectionPretty, member.ProductAndSection().ToStringPretty());
                // Asked records each question put to the user.
                Assert.Contains(PlatformStandIn.Asked, q => q.Contains("has been added to " + where));
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void PhoneJoistAndHoleMemberStartsAProjectThatABearerJoins()
        {
            UserDrives.Run(true, () =>
            {
                Page results = JoistAndHoleResults("3600");
                // Answering "Back" leaves the results. The check below expects the phone root page
                // to be showing afterwards.
                PlatformStandIn.Answer("Back");
                UserDrives.Press(results, "Add to new project");

                var member = Assert.Single(Globals.CurrentJobElement.CurrentJob.Members);
                Assert.Equal("HJ200 45 hyJOIST", member.ProductAndSection().ToStringPretty());
                Assert.IsType<PhoneRootPage>(UserDrives.Showing);

                // A second member from a sub-menu screen, opened with the project open.
                Page bearer = UserDrives.OpenPhoneScreen("BearerClicked", "BEARERNOLOAD");
                UserDrives.Type(bearer, "SPAN_M", "2.4");
                UserDrives.Type(bearer, "FLW", "3");
                UserDrives.Press(UserDrives.CalculateButton(bearer));
                Page results2 = UserDrives.Shown();
                // Taps the first result in the bearer's list.
                UserDrives.All<Syncfusion.Maui.ListView.SfListView>(results2).Single().Tap(((ResultsSummaryViewModel)UserDrives.All<Picker>(results2).First().BindingContext).ResultsItems[0]);
                PlatformStandIn.Answer("Back");
                UserDrives.Press(results2, "Add to project");
                // Opens the project from the toolbar item whose icon file is projects.png by
                // running its Command directly.
                UserDrives.Showing.ToolbarItems.First(t => ((FileImageSource)t.IconImageSource).File == "projects.png").Command.Execute(null);
                // The third segment shows the project's members.
                UserDrives.All<Syncfusion.Maui.Buttons.SfSegmentedControl>(UserDrives.Shown()).First().SelectedIndex = 2;
                ListView rows = UserDrives.All<Views.ProjectPages.ProjectMembersView>(UserDrives.Shown()).Single().FindByName<ListView>("ItemsListView");

                // Members are listed in the order they were added: the joist's code first, then
                // "B" for the bearer.
                Assert.Equal(new[] { member.MemberCode, "B" }, rows.ItemsSource.Cast<object>().Select(m => ((solsaFen.Members.calsavikCS_MemberBase)m).MemberCode));
                // Every question asked during the test was an "added" confirmation.
                Assert.All(PlatformStandIn.Asked, q => Assert.Contains("has been added to", q));
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Calculates from screen and maps each result's pretty name to its capacity ratio. It then
        /// pops the results page, and DoEvents lets that navigation finish, so the caller is back
        /// on the screen. ToDictionary throws if two results share a pretty name.
        /// </summary>
        private static Dictionary<string, double> CapacityRatios(Page screen)
        {
            UserDrives.Press(UserDrives.CalculateButton(screen));
            Page results = UserDrives.Shown();
            Dictionary<string, double> ratios = ((ResultsSummaryViewModel)UserDrives.All<Picker>(results).First().BindingContext).ResultsItems.ToDictionary(r => r.ProductAndSectionPretty, r => r.CapacityRatio);
            results.Navigation.PopAsync();
            PlatformStandIn.DoEvents();
            return ratios;
        }

        [Fact]
        public void PhoneTemporaryWindClassIsUsedForTheNextCalculation()
        {
            UserDrives.Run(true, () =>
            {
                UserDrives.PhoneMenu("RafterClicked");
                Page screen = UserDrives.Shown();
                UserDrives.Type(screen, "SPAN_M", "6");
                UserDrives.Type(screen, "ROOF_PITCH", "20");
                // Baseline ratios under the screen's current wind class.
                Dictionary<string, double> medium = CapacityRatios(screen);
                UserDrives.Press(screen, "Settings");
                // The only settings picker that offers "Extra High".
                Picker wind = UserDrives.All<Picker>(UserDrives.Shown()).Single(p => p.Items.Contains("Extra High"));
                wind.SelectedIndex = wind.Items.IndexOf("Extra High");
                UserDrives.Press(UserDrives.Showing, "Accept");
                // Re-read after Accept, because the screen is found again through Shown.
                screen = UserDrives.Shown();
                Dictionary<string, double> extraHigh = CapacityRatios(screen);

                // The span typed before the settings change is still there afterwards.
                Assert.Equal("6", UserDrives.All<calsavikEntry>(screen).Single(e => e.calsavikInputFld?.ID == "SPAN_M").Text);
                // At least one ratio drops and none rises. medium[r.Key] throws
                // KeyNotFoundException if the second run lists a section that the first did not.
                Assert.Contains(extraHigh, r => r.Value < medium[r.Key]);
                Assert.DoesNotContain(extraHigh, r => r.Value > medium[r.Key]);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void SlopeCalculatorGivesTheHorizontalLengthOfASlopingOne()
        {
            UserDrives.Run(false, () =>
            {
                UserDrives.Menu(UserDrives.Showing, "Slope Calculator");
                // The slope calculator is the only open popup.
                var popup = (SlopePopup)PlatformStandIn.OpenPopups.Single();
                UserDrives.Type(popup.FindByName<Entry>("txtBoxTheta"), "30");
                UserDrives.Type(popup.FindByName<Entry>("txtBoxL1"), "5000");

                // No button is pressed, because the result updates as values are typed. 5000 × cos
                // 30° = 4330.127, shown to one decimal as 4330.1.
                Assert.Equal("4330.1", popup.FindByName<Entry>("txtBoxL2").Text);
                return Task.CompletedTask;
            });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CarbonCalculatorGivesTheVolumeAndGlobalWarmingPotential(bool phone)
        {
            UserDrives.Run(phone, () =>
            {
                if (phone)
                {
                    UserDrives.PhoneMenu("EnvironmentStmt");
                }
                else
                {
                    // On desktop the calculator opens by tapping the lblCarbon label on the page
                    // that is showing.
                    UserDrives.Tap(UserDrives.Showing.FindByName<Label>("lblCarbon"));
                }
                // On phone it is a new page. On desktop it is the only open popup.
                CarbonView carbon = UserDrives.All<CarbonView>(phone ? UserDrives.Shown() : PlatformStandIn.OpenPopups.Single()).Single();
                List<Picker> pickers = UserDrives.All<Picker>(carbon).ToList();
                // The pickers are used by position. The first picker's items are products, chosen
                // by ProductDescription.
                pickers[0].SelectedItem = pickers[0].ItemsSource.Cast<solsaFen.calsavikCS_Product>().Single(p => p.ProductDescription == "hySPAN");
                // Chooses the first size whose text starts with "240 x 45".
                pickers[1].SelectedIndex = pickers[1].Items.IndexOf(pickers[1].Items.First(s => s.StartsWith("240 x 45")));
                pickers[2].SelectedIndex = 0;
                UserDrives.Type(UserDrives.All<Entry>(carbon).Single(), "5");
                // The model is read after 5 has been typed, to get the first GWPt.
                var model = (CarbonViewModel)carbon.BindingContext;
                double gwp5 = double.Parse(model.GWPt);
                UserDrives.Type(UserDrives.All<Entry>(carbon).Single(), "10");

                // 0.108 equals 0.24 × 0.045 × 10.
                Assert.Equal("0.108", model.Volume);
                // Doubling the typed value doubles GWPt. The precision argument 1 compares the
                // values rounded to one decimal place.
                Assert.Equal(2 * gwp5, double.Parse(model.GWPt), 1);
                Assert.NotEqual(model.GWPt, model.GWPf);
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Desktop only. Calculates, selects the result at index result in the CollectionView,
        /// queues "Back" for the question that follows, then presses button. The index must exist
        /// in the result list.
        /// </summary>
        private static void AddOrUpdate(Page page, string button, int result)
        {
            UserDrives.Press(UserDrives.CalculateButton(page));
            ResultsSummaryDesktopView results = UserDrives.All<ResultsSummaryDesktopView>(page).Single();
            UserDrives.All<CollectionView>(results).Single().SelectedItem = results.viewModel.ResultsItems[result];
            PlatformStandIn.Answer("Back");
            UserDrives.Press(results, button);
        }

        [Fact]
        public void AMemberOpenedFromTheProjectIsUpdatedFromItsNewResults()
        {
            UserDrives.Run(false, () =>
            {
                Page page = UserDrives.OpenDesktopScreen("BEARERNOLOAD");
                UserDrives.Type(page, "SPAN_M", "2.4");
                UserDrives.Type(page, "FLW", "3");
                AddOrUpdate(page, "Add to project", 0);
                // After the add, the project page is showing.
                Page project = UserDrives.Shown();
                var list = UserDrives.All<MemberListView>(project).Single();
                // The first member's row is taken from the realised ListView cell. One of its
                // image buttons, chosen by icon file, is clicked to reopen the member.
                View row = ((ViewCell)UserDrives.All<ListView>(list).Single().TemplatedItems[0]).View;
                ((IButtonController)UserDrives.All<ImageButton>(row).Single(b => ((FileImageSource)b.Source).File == "ditfile.png")).SendClicked();
                page = UserDrives.Shown();
                // Read before the span is changed, to show that reopening restored the saved
                // inputs.
                string reopenedSpan = UserDrives.All<calsavikEntry>(page).Single(e => e.calsavikInputFld?.ID == "SPAN_M").Text;
                UserDrives.Type(page, "SPAN_M", "4.8");
                // Updating the member replaces the values of the member that was reopened.
                AddOrUpdate(page, "Update member", 0);

                // Still a single member, so the update did not add a duplicate.
                var member = Assert.Single(Globals.CurrentJobElement.CurrentJob.Members);
                Assert.Equal("2.4", reopenedSpan);
                Assert.Contains(member.DesignInputs, i => i.FieldName == "SPAN_M" && i.FieldValue == "4.8");
                // The same project page instance is showing afterwards.
                Assert.Same(project, UserDrives.Showing);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void PhoneJoistAndHoleDetailsCarryTheDrawnJoist()
        {
            UserDrives.Run(true, () =>
            {
                UserDrives.Press(JoistAndHoleResults("3600"), "View");
                string html = ((HtmlWebViewSource)UserDrives.All<WebView>(UserDrives.Shown()).First(w => w.IsVisible).Source).Html;
                // Takes the base64 data of the first embedded PNG data URI. The group stops at the
                // next double quote.
                string png = System.Text.RegularExpressions.Regex.Match(html, "data:image/png;base64,([^\"]+)").Groups[1].Value;
                using SkiaSharp.SKBitmap drawing = SkiaSharp.SKBitmap.Decode(Convert.FromBase64String(png));

                Assert.IsType<Views.ResultDetails.ResultDetailsPhonePage>(UserDrives.Showing);
                // Scans the middle row of the decoded image. One non-white pixel shows that the
                // joist was drawn into the details.
                Assert.Contains(Enumerable.Range(0, drawing.Width), x => drawing.GetPixel(x, drawing.Height / 2) != SkiaSharp.SKColors.White);
                return Task.CompletedTask;
            });
        }
    }
}
