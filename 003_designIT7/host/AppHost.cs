using designIT7.Helpers;
using FileServer;
using Stubs;

namespace designIT7.Host
{
    /// <summary>
    /// What the Windows head does at start, on this machine: the platform's part, the MAUI app,
    /// its window; and which page the user sees.
    /// </summary>
    public static class AppHost
    {
        /// <summary>
        /// Starts the app as a desktop (or as a phone) with its settings and files under the data
        /// folder, and the local file server at the address the app's setting names; a project
        /// file given is opened after the licence is agreed, as on Windows.
        /// Call it on the UI thread (inside PlatformStandIn.Run).
        /// </summary>
        public static Window Start(string dataFolder, bool phone = false, string fileToOpen = null)
        {
            PlatformStandIn.Install(dataFolder, phone);
            LocalFileServer.Start(DITSettings.ServerAddress);
            Globals.FileToOpen = fileToOpen;
            MauiApp mauiApp = MauiProgram.CreateMauiApp();
            DependencyService.RegisterSingleton<Services.IPrintService>(new Printer());
            return PlatformStandIn.OpenWindow(mauiApp);
        }

        /// <summary>
        /// The page on top: the last modal page, else the current page of the navigation page.
        /// </summary>
        public static Page ShowingPage(Window window)
        {
            Page page = window.Page;
            if (page?.Navigation.ModalStack.Count > 0)
            {
                page = page.Navigation.ModalStack[page.Navigation.ModalStack.Count - 1];
            }
            return page is NavigationPage navigation ? navigation.CurrentPage : page;
        }
    }

    /// <summary>
    /// The head's printing service: what the app prints goes to the platform's printer.
    /// </summary>
    class Printer : Services.IPrintService
    {
        public void PrintToPrinter(string html)
        {
            PlatformStandIn.Print(html);
        }
    }
}
