/*
 * Custom entry point for the WinUI app. It checks the XAML process requirements and sets up COM
 * wrappers for WinRT interop. It then starts XAML with a dispatcher-queue synchronization context
 * and creates App on the UI thread.
 */
namespace designIT7.WinUI;
using global::System;
using global::System.Runtime.InteropServices;
using global::Microsoft.UI.Xaml;

/// <summary>
/// Program class
/// </summary>
public static class Program
{
    // Needs to be called before starting the application.
    [DllImport("Microsoft.ui.xaml.dll")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.SafeDirectories)]
    private static extern void XamlCheckProcessRequirements();

    /// <summary>
    /// Main method
    /// </summary>
    /// <param name="args"></param>
    [STAThread]
    static void Main(string[] args)
    {
        XamlCheckProcessRequirements();

        WinRT.ComWrappersSupport.InitializeComWrappers();
        Microsoft.UI.Xaml.Application.Start((p) =>
        {
            var context = new Microsoft.UI.Dispatching.DispatcherQueueSynchronizationContext(Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread());
            // With this context installed, awaits in App code resume on the UI thread.
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            new App();
        });
    }
}
