/*
 * Windows application class for the MAUI app. It hooks the window handler so that, once a window
 * is mapped, closing its native AppWindow prompts to save an unsaved job. On launch it records a
 * single file passed by file activation in Globals.FileToOpen. At construction it makes sure a
 * desktop shortcut points at the running executable.
 */
using Microsoft.UI.Windowing;
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.UI.Xaml;
using Windows.UI.Popups;
using Microsoft.Windows.AppLifecycle;
using Microsoft.UI;
using WinRT.Interop;
using System.Linq;
using CommunityToolkit.Maui.Extensions;
using designIT7.WinUI;
using IWshRuntimeLibrary;
using System.Diagnostics;
using Microsoft.Maui.Handlers;
using Windows.Storage;
using Windows.ApplicationModel.Activation;

namespace designIT7.WinUI;
using Microsoft.Maui.Platform;
/// <summary>
/// Provides application-specific behavior to supplement the default Application class.
/// </summary>

public partial class App : MauiWinUIApplication
{
    private IntPtr windowHandle;
    private Microsoft.UI.Xaml.Window nativeWindow;
    private int screenWidth;
    private int screenHeight;

    int desiredWidth = 1555;
    int desiredHeight = 972;


    /// <summary>
    /// Initializes the singleton application object.  This is the first line of authored code
    /// executed, and as such is the logical equivalent of main() or WinMain().
    /// </summary>
    public App()
    {
        this.InitializeComponent();

        // The appended mapping activates the native window, turns its handle into an AppWindow and
        // subscribes the close handler there, where a close can be cancelled.
        PropertyMapperExtensions.AppendToMapping<IWindow, IWindowHandler>(WindowHandler.Mapper, "IWindow", (handler,
        view) =>
        {
            var windowView = handler.VirtualView;
            var nativeWindow = handler.PlatformView;
            nativeWindow.Activate();
            windowHandle = WinRT.Interop.WindowNative.GetWindowHandle(nativeWindow);
            AppWindow AppWindow = AppWindow.GetFromWindowId(Win32Interop.GetWindowIdFromWindow(windowHandle));
            AppWindow.Closing += AppWindow_Closing;
        });

        CreateShortcutHelper.CreateShortcut();
    }

    void OnWindowActivated(object sender, WindowActivatedEventArgs args)
    {
        var displayInfo = DeviceDisplay.Current.MainDisplayInfo;
        screenWidth = (int)displayInfo.Width;
        screenHeight = (int)displayInfo.Height;
        nativeWindow.Activated -= OnWindowActivated;
    }

    protected override void OnLaunched(Microsoft.UI.Xaml.LaunchActivatedEventArgs args)
    {
        base.OnLaunched(args);

        AppActivationArguments activationArgs = AppInstance.GetCurrent().GetActivatedEventArgs();
        // Only file activations are handled, and only when exactly one file was passed; activating
        // with several files leaves FileToOpen unset.
        if (activationArgs != null && activationArgs.Kind == ExtendedActivationKind.File)
        {
            string[] ioArgs = (activationArgs.Data as IFileActivatedEventArgs).Files.Select(f => f.Path).ToArray();
            if (ioArgs != null && ioArgs.Length == 1)
            {
                Globals.FileToOpen = ioArgs[0];
            }
        }
    }

    async void AppWindow_Closing(AppWindow sender, AppWindowClosingEventArgs args)
    {
        try
        {
            // Closing is intercepted only when a job is open and has unsaved changes; otherwise
            // args is left alone and the window closes normally.
            if (Globals.CurrentJobElement.CurrentJob != null & Globals.CurrentJobElement.Dirty())
            {
                // The handler is async void, so AppWindow reads args.Cancel at this await; closing
                // is held here and the cases below exit explicitly when the app should close.
                args.Cancel = true;
                eCloseJob result = await Globals.CheckChangeJob();

                switch (result)
                {
                    // Cancel keeps the window open. Save exits the app only when the save reports
                    // success, so a failed save also keeps the window open. Any other answer exits
                    // without saving.
                    case eCloseJob.Cancel:
                        args.Cancel = true;
                        break;
                    case eCloseJob.Save:
                        if (await Globals.DoSaveProject(Globals.CurrentJobElement.CurrentJob.WhichSystem, Globals.CurrentJobElement.FullFileName))
                        {
                            args.Cancel = true;
                            // Exit ends the whole app rather than letting this cancelled close go
                            // on.
                            Microsoft.Maui.MauiWinUIApplication.Current.Exit();
                        }
                        break;

                    default:
                        args.Cancel = false;
                        Microsoft.Maui.MauiWinUIApplication.Current.Exit();
                        break;
                }
            }
        }
        catch (Exception ex)
        {

        }
    }

    private void CommandInvokedHandler(IUICommand command)
    {
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}

/// <summary>
/// Creates a shortcut on the desktop on application start
/// </summary>
class CreateShortcutHelper
{
    /// <summary>
    /// Fills lpExeName with the full path of the process executable; lpdwSize goes in as the buffer
    /// size in characters and comes back as the length written.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    static extern bool QueryFullProcessImageName(
        [In] IntPtr hProcess,
        [In] uint dwFlags,
        [Out, MarshalAs(UnmanagedType.LPTStr)]StringBuilder lpExeName,
        ref uint lpdwSize);

    /// <summary>
    /// Create a windows shortcut in the desktop upon application start
    /// </summary>
    public static void CreateShortcut()
    {
        try
        {
            //Dont create shortcut when debugging
            if (Debugger.IsAttached == false)
            {
                //Create the shortcut on the Desktop
                object shDesktop = (object)"Desktop";
                WshShell shell = new WshShell();
                string shortcutAddress = (string)shell.SpecialFolders.Item(ref shDesktop) + @"\designIT Series 7.lnk";

                IntPtr processHandle = Process.GetCurrentProcess().Handle;
                uint capacity = 0;
                // 260 characters is the Windows MAX_PATH length; a flags value of 0 asks for the
                // path in Win32 form rather than native device form.
                StringBuilder sbFilename = new StringBuilder(260);
                uint lpdwSize = (uint)sbFilename.Capacity;
                QueryFullProcessImageName(processHandle, capacity, sbFilename, ref lpdwSize);

                // Returns an object for the .lnk path, loading an existing shortcut if one is
                // there; nothing reaches disk until Save is called.
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutAddress);
                shortcut.Description = "designIT for houses and commercial floors";

                // The file is rewritten only when its target differs from the running executable,
                // so ordinary starts write nothing.
                if (shortcut.TargetPath != sbFilename.ToString())
                {
                    shortcut.TargetPath = sbFilename.ToString();
                    shortcut.Save();
                }
            }
        }
        catch { }
    }
}
