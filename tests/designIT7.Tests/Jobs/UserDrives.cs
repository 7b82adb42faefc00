using System.Reflection;
using designIT7.CustomControls;
using designIT7.Helpers;
using designIT7.Host;
using designIT7.Views;
using designIT7.Views.MenuPagesPhone;
using Microsoft.Maui.Controls;
using Stubs;

namespace designIT7.Tests.Jobs
{
    /// <summary>
    /// The user's side of the app for the job tests: the app started as the host starts it, then
    /// driven through its own controls as a user drives them.
    /// </summary>
    internal static class UserDrives
    {
        /// <summary>The window of the latest launch (StartMenuTests.Launch).</summary>
        public static Window App;

        public static Page Showing => AppHost.ShowingPage(App);

        public static string NewDataFolder()
        {
            return Path.Combine(Path.GetTempPath(), "designIT7-tests", Guid.NewGuid().ToString("N"));
        }

        /// <summary>Runs the steps on the UI thread of a freshly started desktop or phone (New Zealand), the licence agreed.</summary>
        public static void Run(bool phone, Func<Task> steps)
        {
            StartMenuTests.Drive(phone, async window =>
            {
                Press(Showing.FindByName<Button>("btnAgree"));
                foreach (var popup in PlatformStandIn.OpenPopups.ToList())
                {
                    await popup.CloseAsync();
                }
                await steps();
            }, () =>
            {
                StartMenuTests.NotFirstUse();
                DITSettings.UseFastMenu = true;
            });
        }

        /// <summary>Desktop: File, New Houses (or Commercial) Project, then the fast menu's screen.</summary>
        public static Page OpenDesktopScreen(string screen, string project = "New Houses Project")
        {
            if (project != null)
            {
                Menu(Showing, project);
            }
            Tap(All<calsavikExtendedButton>(Showing).First(b => b.Tag == screen));
            return Shown();
        }

        /// <summary>Phone: a main-menu button (the handler it runs), then the sub-menu's entry for the screen.</summary>
        public static Page OpenPhoneScreen(string menuHandler, string screen)
        {
            PhoneMenu(menuHandler);
            Tap(All<calsavikLabel>(Shown()).First(l => l.Tag == screen));
            return Shown();
        }

        public static void PhoneMenu(string handler)
        {
            typeof(PhoneRootPage).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Showing, new object[] { null, EventArgs.Empty });
            Settle();
        }

        /// <summary>The page's menu bar item of that text, clicked.</summary>
        public static void Menu(Page page, string item)
        {
            ((IMenuItemController)page.MenuBarItems.SelectMany(m => m).OfType<MenuFlyoutItem>().First(m => m.Text == item)).Activate();
            Settle();
        }

        /// <summary>What the platform does when it shows a page: it gives the page the display's size.</summary>
        public static void Layout(Page page)
        {
            DisplayInfo display = DeviceDisplay.Current.MainDisplayInfo;
            Rect bounds = new Rect(0, 0, display.Width / display.Density, display.Height / display.Density);
            ((IView)page).Measure(bounds.Width, bounds.Height);
            ((IView)page).Arrange(bounds);
        }

        /// <summary>
        /// The page on top, laid out on the display as the platform does when it shows it, in its
        /// plainest form: every view as wide as the page and as high as asked (else the page).
        /// </summary>
        public static Page Shown()
        {
            Settle();
            Page page = Showing;
            Rect display = Globals.DeviceDisplayType == eDeviceType.SmallDisplay ? new Rect(0, 0, 392, 800) : new Rect(0, 0, 1920, 1000);
#pragma warning disable CS0618
            page.Layout(display);
            foreach (VisualElement view in All<VisualElement>(page).Where(v => v != page).ToList())
            {
                VisualElement sized = view;
                while (sized.HeightRequest <= 0 && sized.Parent is VisualElement parent && parent != page)
                {
                    sized = parent;
                }
                view.Layout(new Rect(0, 0, display.Width, sized.HeightRequest > 0 ? sized.HeightRequest : display.Height));
            }
#pragma warning restore CS0618
            Settle();
            return page;
        }

        public static IEnumerable<T> All<T>(IVisualTreeElement root)
        {
            return root.GetVisualTreeDescendants().OfType<T>();
        }

        public static T Find<T>(IVisualTreeElement root, Func<T, bool> match = null)
        {
            return All<T>(root).FirstOrDefault(x => match == null || match(x));
        }

        public static Button Button(IVisualTreeElement root, string text)
        {
            return Find<Button>(root, b => b.Text == text);
        }

        /// <summary>Visible with every container it sits in.</summary>
        public static bool IsShown(Element element)
        {
            for (; element != null; element = element.Parent)
            {
                if (element is VisualElement view && !view.IsVisible)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>What the UI loop does meanwhile: what was dispatched, and what the work it sent off brings back.</summary>
        public static void Settle()
        {
            for (int i = 0; i < 10; i++)
            {
                PlatformStandIn.DoEvents();
                Thread.Sleep(2);
            }
        }

        public static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 500 && !done(); i++)
            {
                Settle();
            }
        }

        public static async Task Until(Func<bool> done)
        {
            for (int i = 0; i < 400 && !done(); i++)
            {
                await Task.Delay(5);
            }
        }

        public static void Tap(View view)
        {
            MethodInfo send = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (TapGestureRecognizer tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            {
                send.Invoke(tap, new object[] { view, null });
            }
            Settle();
        }

        public static void Press(Button button)
        {
            button.SendClicked();
            Settle();
        }

        public static void Press(ImageButton button)
        {
            ((IButtonController)button).SendClicked();
            Settle();
        }

        /// <summary>The last button shown with that text.</summary>
        public static void Press(IVisualTreeElement root, string text)
        {
            Press(All<Button>(root).Last(b => b.Text?.Trim() == text && b.IsVisible));
        }

        /// <summary>Focus, type, leave: what a user does in an entry.</summary>
        public static void Type(InputView entry, string text)
        {
            ((IView)entry).IsFocused = true;
            entry.Text = text;
            ((IView)entry).IsFocused = false;
            Settle();
        }

        public static void Type(Page page, string field, string text)
        {
            Type(All<calsavikEntry>(page).First(e => e.calsavikInputFld?.ID == field), text);
        }

        public static void Choose(Page page, string field, string caption)
        {
            All<calsavikPicker>(page).First(p => p.calsavikInputFld?.ID == field).SelectedItem = caption;
            Settle();
        }

        public static Button CalculateButton(Page page)
        {
            return All<DataEntryContentView>(page).First().FindByName<Button>("btnCalc");
        }
    }
}
