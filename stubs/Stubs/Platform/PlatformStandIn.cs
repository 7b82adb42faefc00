// Stands in for the platform's part of the host (Windows head or phone): Essentials, UI loop, window handlers, web views, animations, dialogs, e-mail, printing.
using System.Reflection;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace Stubs
{
    public static class PlatformStandIn
    {
        static readonly Queue<string> sAnswers = new Queue<string>();
        static readonly StandInDispatcher sDispatcher = new StandInDispatcher();

        public static string DataFolder { get; private set; }

        public static string DocumentsFolder => Folder("Documents");

        // Every question the user was asked, with the answer given.
        public static List<string> Asked { get; } = new List<string>();

        public static IReadOnlyList<Popup> OpenPopups => PopupExtensions.sOpen;

        // Every page the web views loaded, with the outcome ("address Success").
        public static List<string> Browsed { get; } = new List<string>();

        public static void Install(string dataFolder, bool phone = false)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            sAnswers.Clear();
            Asked.Clear();
            PopupExtensions.sOpen.Clear();
            Browsed.Clear();
            SetEssential(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(DataFolder, "preferences.json")));
            SetEssential(typeof(DeviceInfo), "SetCurrent", new StandInDeviceInfo(phone));
            SetEssential(typeof(DeviceDisplay), "SetCurrent", new StandInDeviceDisplay(phone));
            SetEssential(typeof(FileSystem), "SetCurrent", new StandInFileSystem());
            SetEssential(typeof(AppInfo), "SetCurrent", new StandInAppInfo());
            SetEssential(typeof(Email), "SetDefault", new StandInEmail());
            SetEssential(typeof(FilePicker), "SetDefault", new StandInFilePicker());
            DispatcherProvider.SetCurrent(sDispatcher);
            DependencyService.RegisterSingleton<IFontNamedSizeService>(new StandInNamedSizes());
            typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { (Func<bool>)(() => !sDispatcher.IsDispatchRequired), (Action<Action>)(a => sDispatcher.Dispatch(a)) });
        }

        // Answers for the next dialogs, in order: the button text for an alert or action sheet, the text
        // for a prompt, the path for a file dialog; null cancels.
        public static void Answer(params string[] answers)
        {
            foreach (string answer in answers)
            {
                sAnswers.Enqueue(answer);
            }
        }

        // What the Windows head does at start: the application's handler, its window, created and activated.
        public static Window OpenWindow(MauiApp mauiApp)
        {
            MauiContext context = new MauiContext(new StandInServices(mauiApp.Services));
            Application app = (Application)mauiApp.Services.GetRequiredService<IApplication>();
            if (app.Handler == null)
            {
                app.Handler = NewHandler(context, new object());
            }
            Window window = (Window)((IApplication)app).CreateWindow(new ActivationState(context));
            Attach(window, context);
            ((IWindow)window).Created();
            ((IWindow)window).Activated();
            // The window shows at the display's size: the page it opens with is laid out.
            IView shown = window.Page is NavigationPage navigation ? navigation.CurrentPage : window.Page;
            DisplayInfo display = DeviceDisplay.Current.MainDisplayInfo;
            Size size = new Size(display.Width / display.Density, display.Height / display.Density);
            shown?.Measure(size.Width, size.Height);
            shown?.Arrange(new Rect(Point.Zero, size));
            return window;
        }

        // Gives a window the platform's part: a handler, dialogs answered here, pages enabled for alerts.
        public static void Attach(Window window, IMauiContext context = null)
        {
            context ??= new MauiContext(new StandInServices(Application.Current?.Handler?.MauiContext?.Services));
            window.Handler = NewHandler(context, new MauiWinUIWindow());
            Type alertManager = typeof(Window).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManager");
            object proxy = DispatchProxy.Create(alertManager, typeof(AlertAnswerer));
            typeof(Window).GetProperty("AlertManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, proxy);
            window.DescendantAdded += (s, e) => Enable(e.Element, context);
            foreach (IVisualTreeElement element in ((IVisualTreeElement)window).GetVisualTreeDescendants())
            {
                Enable(element as Element, context);
            }
        }

        // Runs work on this thread as the UI thread, running what is dispatched to it, until the work ends.
        public static void Run(Func<Task> work, TimeSpan? timeout = null)
        {
            SynchronizationContext previousContext = SynchronizationContext.Current;
            Thread previousThread = sDispatcher.LoopThread;
            SynchronizationContext.SetSynchronizationContext(sDispatcher.Context);
            sDispatcher.LoopThread = Thread.CurrentThread;
            try
            {
                Task task = work();
                task.ContinueWith(t => sDispatcher.Dispatch(() => { }));
                DateTime end = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
                while (!task.IsCompleted)
                {
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !sDispatcher.Queue.TryTake(out Action action, left))
                    {
                        throw new TimeoutException("The UI work did not finish; open popups: " + string.Join(", ", OpenPopups.Select(p => p.GetType().Name)));
                    }
                    action();
                }
                DoEvents();
                task.GetAwaiter().GetResult();
            }
            finally
            {
                sDispatcher.LoopThread = previousThread;
                SynchronizationContext.SetSynchronizationContext(previousContext);
            }
        }

        // Runs what has been dispatched to the UI thread so far, on this thread.
        public static void DoEvents()
        {
            Thread previousThread = sDispatcher.LoopThread;
            sDispatcher.LoopThread = Thread.CurrentThread;
            try
            {
                while (sDispatcher.Queue.TryTake(out Action action))
                {
                    action();
                }
            }
            finally
            {
                sDispatcher.LoopThread = previousThread;
            }
        }

        // A tap outside the popup: it closes only when the popup allows it.
        public static Task TapOutside(Popup popup)
        {
            return popup.TapOutside();
        }

        // The printer: keeps the document it is handed under the data folder and returns its path.
        public static string Print(string document, string fileName = "document.html")
        {
            string path = Path.Combine(Folder("Printed"), DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + fileName);
            File.WriteAllText(path, document ?? "");
            return path;
        }

        internal static string Folder(string name)
        {
            string path = Path.Combine(DataFolder ?? throw new InvalidOperationException("PlatformStandIn.Install was not called."), name);
            Directory.CreateDirectory(path);
            return path;
        }

        // A dialog's answer: the next scripted one, else the cancel button's (null where there is none).
        internal static string Ask(string question, string unanswered, bool scripted = true)
        {
            string answer = scripted && sAnswers.Count > 0 ? sAnswers.Dequeue() : unanswered;
            string line = question + " -> " + (answer ?? "(cancel)");
            Asked.Add(line);
            Console.WriteLine(line);
            return answer;
        }

        static void SetEssential(Type type, string setter, object implementation)
        {
            type.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { implementation });
        }

        static StandInHandler NewHandler(IMauiContext context, object platformView)
        {
            StandInHandler handler = new StandInHandler(platformView);
            handler.SetMauiContext(context);
            return handler;
        }

        static void Enable(Element element, IMauiContext context)
        {
            if (element is Page page)
            {
                page.IsPlatformEnabled = true;
            }
            else if (element is WebView webView && webView.Handler == null)
            {
                StandInWebViewHandler handler = new StandInWebViewHandler();
                handler.SetMauiContext(context);
                webView.Handler = handler;
            }
        }

        sealed class StandInHandler : ElementHandler<IElement, object>
        {
            readonly object mPlatformView;

            // The application's CloseWindow (File > Exit) closes the window as the platform does: it is destroyed.
            static readonly CommandMapper<IElement, StandInHandler> sCommands = new CommandMapper<IElement, StandInHandler>()
            {
                [nameof(IApplication.CloseWindow)] = (handler, element, window) => (window as IWindow)?.Destroying()
            };

            public StandInHandler(object platformView) : base(new PropertyMapper<IElement, StandInHandler>(), sCommands)
            {
                mPlatformView = platformView;
            }

            protected override object CreatePlatformElement()
            {
                return mPlatformView;
            }
        }

        // The services of the MAUI app, with animations that finish at once (no screen to show them on).
        // The named font sizes (Default, Small, Large...) of a desktop, in device-independent units.
        sealed class StandInNamedSizes : IFontNamedSizeService
        {
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                return size switch
                {
                    NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Medium => 16, NamedSize.Large => 20,
                    NamedSize.Body => 14, NamedSize.Caption => 12, NamedSize.Header => 46, NamedSize.Subtitle => 20, NamedSize.Title => 24,
                    _ => 14,
                };
            }
        }

        sealed class StandInServices : IServiceProvider
        {
            readonly IServiceProvider mInner;
            readonly AnimationManager mAnimations = new AnimationManager(new StandInTicker());

            public StandInServices(IServiceProvider inner)
            {
                mInner = inner;
            }

            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IAnimationManager))
                {
                    return mAnimations;
                }
                if (serviceType == typeof(IDispatcher))
                {
                    return sDispatcher;
                }
                return mInner?.GetService(serviceType);
            }
        }

        sealed class StandInTicker : Ticker
        {
            public StandInTicker()
            {
                SystemEnabled = false;
            }
        }
    }

    // Answers the page's DisplayAlert, DisplayActionSheet and DisplayPromptAsync (the window's alert manager).
    internal class AlertAnswerer : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            if (args?.Length == 2 && args[1] is AlertArguments alert)
            {
                bool choice = alert.Accept != null;
                string answer = PlatformStandIn.Ask("Alert '" + alert.Title + "': " + alert.Message + " [" + alert.Accept + "/" + alert.Cancel + "]", alert.Cancel, choice);
                alert.SetResult(choice && answer == alert.Accept);
            }
            else if (args?.Length == 2 && args[1] is ActionSheetArguments sheet)
            {
                sheet.SetResult(PlatformStandIn.Ask("Action sheet '" + sheet.Title + "': [" + string.Join("/", (sheet.Buttons ?? Enumerable.Empty<string>()).Append(sheet.Destruction).Append(sheet.Cancel).Where(b => b != null)) + "]", sheet.Cancel));
            }
            else if (args?.Length == 2 && args[1] is PromptArguments prompt)
            {
                prompt.SetResult(PlatformStandIn.Ask("Prompt '" + prompt.Title + "': " + prompt.Message, null));
            }
            return null;
        }
    }
}
