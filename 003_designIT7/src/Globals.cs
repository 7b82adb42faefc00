/*
 * A static, app-wide set of mutable fields and helper methods that views and models reach without
 * holding references to each other. Errors, messages and questions all go through CurrentPage.
 * HandleException writes to the log file through AddToLog and then shows a MessageBox that it does
 * not await. Resource strings pass through ServerUrl, so an address written "~/..." in
 * AppResources comes back rooted at the configured server, and CALSAVIKSoftwareAvailable probes
 * the server that way. The folder helpers create their folder on first use, so callers can write
 * into it straight away.
 */
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using designIT7.Helpers;
using designIT7.Models;
using designIT7.Views;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using solsaFen;
using solsaFen.Members;
using Syncfusion.Maui.Buttons;

namespace designIT7
{
    /// <summary>
    /// The app's shared state and services: the open project, the device, messages and
    /// questions through the page alerts, folders, resources and the licence flags.
    /// </summary>
    public static partial class Globals
    {
        public const string CRLF = "\r\n";

        public static App TheApp;

        /// <summary>
        /// Starts as an empty JobElement, so readers see a non-null project before any is loaded,
        /// although the setter can still store null.
        /// </summary>
        public static JobElement CurrentJobElement { get; set; } = new JobElement();

        public static string FileToOpen;

        public static UserInfo CurrentUser { get; set; } = new UserInfo();

        /// <summary>
        /// A static field initializer, so the setting is read once when Globals is first touched,
        /// and later changes to DITSettings are not seen here.
        /// </summary>
        public static DateTime CERTIFICATION_DATE = DITSettings.LastCertificationDate;
        /// <summary>
        /// Plain mutable flags shared across the app; nothing in this class reads or changes them
        /// after they start.
        /// </summary>
        public static bool DESIGNIT_EXPIRED = false;
        public static eExpiryReason DESIGNIT_EXPIRY_REASON;
        public static bool CHECK_FOR_EXPIRY = true;
        public static bool ADVERT_READY_FOR_DISPLAY = false;
        public static bool SHOW_COMMERCIAL_LICENCE = true;
        public static bool COMMERCIAL_LICENCE_ACCEPTED = false;
        /// <summary>
        /// Backing field for HOME_WEB_PAGE; assigning null brings back the ServerAddress fallback.
        /// </summary>
        static string mHomeWebPage;
        /// <summary>
        /// The browser's home page: the root of the server the setting ServerAddress names, unless
        /// the version check gave another.
        /// </summary>
        public static string HOME_WEB_PAGE { get => mHomeWebPage ?? DITSettings.ServerAddress; set => mHomeWebPage = value; }
        public static bool PICKER_IS_SHOWING = false;
        public static int DATA_ENTRY_WIDTH = 450;

        /// <summary>
        /// Strings are looked up by key in the compiled AppResources table of this assembly, using
        /// the current UI culture.
        /// </summary>
        static readonly ResourceManager mAppResources = new ResourceManager("designIT7.Resources.Strings.AppResources", typeof(Globals).Assembly);

        #region Device

        public static DevicePlatform DevicePlatform => DeviceInfo.Current.Platform;

        /// <summary>
        /// Phone maps to SmallDisplay and Tablet to MediumDisplay; any other idiom, such as Desktop
        /// or an unknown one, falls through to LargeDisplay.
        /// </summary>
        public static eDeviceType DeviceDisplayType
        {
            get
            {
                if (DeviceInfo.Current.Idiom == DeviceIdiom.Phone)
                {
                    return eDeviceType.SmallDisplay;
                }
                if (DeviceInfo.Current.Idiom == DeviceIdiom.Tablet)
                {
                    return eDeviceType.MediumDisplay;
                }
                return eDeviceType.LargeDisplay;
            }
        }

        public static eDeviceType DeviceDisplayDetail
        {
            get
            {
                // Mac Catalyst and macOS report Mac whatever their idiom, and every other platform
                // gets the size class from DeviceDisplayType.
                if (DevicePlatform == DevicePlatform.MacCatalyst || DevicePlatform == DevicePlatform.macOS)
                {
                    return eDeviceType.Mac;
                }
                return DeviceDisplayType;
            }
        }

        #endregion Device

        #region Messages

        public static void AddToLog(string source, string message)
        {
            try
            {
                // The "s" format gives a sortable local timestamp such as 2000-01-31T13:05:00,
                // followed by the source and the message.
                string line = DateTime.Now.ToString("s") + " " + source + ": " + message;
                Debug.WriteLine(line);
                // The line is appended to designIT7.log in the app data folder, and any failure to
                // write is ignored, so logging never interrupts the caller.
                File.AppendAllText(Path.Combine(FileSystem.Current.AppDataDirectory, "designIT7.log"), line + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Logs the error and tells the user; never throws.
        /// </summary>
        public static void HandleException(this Exception ex, string where)
        {
            try
            {
                AddToLog(where, ex.ToString());
                // The alert task is discarded, so this returns before the user dismisses the
                // message.
                _ = MessageBox(ex.Message, "Error in " + where);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The page of the first window is used, falling back to MainPage; this is null when no
        /// application or page exists, and every alert helper then does nothing.
        /// </summary>
        static Page CurrentPage => Application.Current?.Windows.FirstOrDefault()?.Page ?? Application.Current?.MainPage;

        public static async Task MessageBox(string message, string title = "")
        {
            Page page = CurrentPage;
            if (page != null)
            {
                // The alert always has a single "OK" button, and the returned task finishes when
                // it is dismissed.
                await page.DisplayAlert(title, message, "OK");
            }
        }

        /// <summary>
        /// Returns the text of the button pressed; an empty second button is not shown.
        /// </summary>
        public static async Task<string> AskQuestion(string question, string button1, string button2, string image = "")
        {
            Page page = CurrentPage;
            if (page == null)
            {
                // With no page to show on, the answer is "", which matches neither button text.
                return "";
            }
            if (string.IsNullOrEmpty(button2))
            {
                await page.DisplayAlert("", question, button1);
                // With only one button the user has no choice, so its text is returned once the
                // alert closes.
                return button1;
            }
            // DisplayAlert returns true for the accept button, so true maps to button1 and false
            // to button2.
            return await page.DisplayAlert("", question, button1, button2) ? button1 : button2;
        }

        /// <summary>
        /// The full licence text, to read.
        /// </summary>
        public static void ShowLicence()
        {
            if (CurrentPage != null)
            {
                ContentPage page = new ContentPage()
                {
                    Title = "Licence agreement",
                    Content = new WebView() { Source = new HtmlWebViewSource() { Html = galriTia.calsavikStaticProcedures.designITLicenceAgreement(false) } }
                };
                // Over a modal page (the agreement asked again) the text goes on top of it.
                INavigation navigation = CurrentPage.Navigation;
                // The task is discarded, so the method returns before the page is shown.
                _ = navigation.ModalStack.Count > 0 ? navigation.PushModalAsync(new NavigationPage(page)) : navigation.PushAsync(page);
            }
        }

        #endregion Messages

        #region Styles and resources

        public static void SetStyle(VisualElement element, string styleKey = null)
        {
            if (styleKey == null)
            {
                // Without a key, a Label uses "Label", a Grid uses "DataEntryGrid" and any other
                // element uses its type name, so a Button looks for "Button".
                styleKey = element is Label ? "Label" : element is Grid ? "DataEntryGrid" : element.GetType().Name;
            }
            // If there is no such key, or the resource is not a Style, the element keeps its
            // current style.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(styleKey, out object style) && style is Style)
            {
                element.Style = (Style)style;
            }
        }

        /// <summary>An address written "~/..." is on the server the ServerAddress setting names.</summary>
        public static string ServerUrl(string value)
        {
            // Only the leading "~/" is dropped and the rest is appended directly: a ServerAddress
            // ending in "/" turns "~/a.pdf" into that address followed by "a.pdf". No separator is
            // added, and other values, including null, are returned unchanged.
            return value != null && value.StartsWith("~/") ? DITSettings.ServerAddress + value.Substring(2) : value;
        }

        public static string GetResourceString(string key)
        {
            try
            {
                // An unknown key gives null, which becomes ""; a missing resource table also gives
                // "", while other exceptions reach the caller.
                return ServerUrl(mAppResources.GetString(key) ?? "");
            }
            catch (MissingManifestResourceException)
            {
                return "";
            }
        }

        public static Stream GetResourceStream(object caller, string name)
        {
            Assembly assembly = caller.GetType().Assembly;
            // Matches by suffix, ignoring case, in the caller's assembly, so "logo.png" finds a
            // name like "designIT7.Resources.logo.png". The first match in manifest order wins,
            // and null is returned when none ends that way.
            string resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(name, StringComparison.OrdinalIgnoreCase));
            return resource == null ? null : assembly.GetManifestResourceStream(resource);
        }

        public static SfSegmentedControl CreateButtonGroup(int width = -1)
        {
            SfSegmentedControl segments = new SfSegmentedControl();
            // The default -1, or any width of zero or less, leaves the control's width to the
            // layout.
            if (width > 0)
            {
                segments.WidthRequest = width;
            }
            return segments;
        }

        public static FormattedString GetFormattedString(string line)
        {
            // Text between ** is bold: "a **b** c".
            FormattedString formatted = new FormattedString();
            // Splitting on "**" puts bold text at odd indexes: "a **b** c" gives "a ", "b" and "
            // c", with "b" bold. Empty pieces such as those from "**b**" are skipped, but they
            // still count in the index, so the bold and plain order is kept.
            string[] parts = line.Split("**");
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length > 0)
                {
                    formatted.Spans.Add(new Span() { Text = parts[i], FontAttributes = i % 2 == 1 ? FontAttributes.Bold : FontAttributes.None });
                }
            }
            return formatted;
        }

        #endregion Styles and resources

        #region Values

        /// <summary>
        /// Equal to three decimal places.
        /// </summary>
        public static bool Equals3DigitPrecision(this double value, double other)
        {
            // Compares the absolute difference with 0.001: 2.0005 and 2.0 are equal, while 2.002
            // and 2.0 are not.
            return Math.Abs(value - other) < 0.001;
        }

        public static bool Equals3DigitPrecision(this float value, float other)
        {
            return Math.Abs(value - other) < 0.001;
        }

        public static bool IsNumeric(string s)
        {
            // Parsing uses the current culture, so whether "1,5" counts as a number depends on the
            // device settings.
            return double.TryParse(s, out _);
        }

        public static bool ValidateValue(string value, double min, double max, ref string message)
        {
            if (!double.TryParse(value, out double number))
            {
                message = "Please enter a number";
                return false;
            }
            // Both bounds are inclusive: with min 0 and max 10, "10" passes and "10.5" sets
            // "Please enter a value between 0 and 10".
            if (number < min || number > max)
            {
                message = "Please enter a value between " + min + " and " + max;
                return false;
            }
            message = "";
            return true;
        }

        public static string GetMajorMinorRevisionVersion()
        {
            Version version = AppInfo.Current.Version;
            // An unset build number is -1 in System.Version, so it is clamped to 0: version 7.2
            // gives "7.2.0".
            return version.Major + "." + version.Minor + "." + Math.Max(version.Build, 0);
        }

        #endregion Values

        #region Folders

        static DirectoryInfo AppFolder(string name)
        {
            // The folder lies under the app data directory and is created if it is missing, so
            // every caller gets a folder that exists.
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(FileSystem.Current.AppDataDirectory, name));
            if (!dir.Exists)
            {
                dir.Create();
            }
            return dir;
        }

        public static DirectoryInfo GetProjectFolder() => AppFolder("Projects");

        public static DirectoryInfo GetDownloadsFolder() => AppFolder("Downloads");

        public static DirectoryInfo GetTemporaryFolder()
        {
            // Temporary files go under the cache directory in their own "designIT7" subfolder,
            // which is created on demand.
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(FileSystem.Current.CacheDirectory, "designIT7"));
            if (!dir.Exists)
            {
                dir.Create();
            }
            return dir;
        }

        public static string GetTempPDFName()
        {
            // A GUID in "N" format (32 hex digits, no hyphens) gives a new name on each call; only
            // the name is made, not the file.
            return Path.Combine(GetTemporaryFolder().FullName, Guid.NewGuid().ToString("N") + ".pdf");
        }

        #endregion Folders

        /// <summary>
        /// Whether the software's server (the app resource ADVERTURI) answers at all.
        /// </summary>
        public static async Task<bool> CALSAVIKSoftwareAvailable(bool showMessage)
        {
            bool available = false;
            try
            {
                // An empty or missing ADVERTURI makes no request and leaves the result false.
                string server = GetResourceString("ADVERTURI");
                if (!string.IsNullOrEmpty(server))
                {
                    using HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) };
                    using HttpResponseMessage response = await client.GetAsync(server);
                    // GetAsync throws only when it gets no response at all, for example on a
                    // timeout after 5 seconds or a failed lookup; any HTTP response, even an error
                    // status, counts as available.
                    available = true;
                }
            }
            catch (Exception ex)
            {
                AddToLog("CALSAVIKSoftwareAvailable", ex.Message);
            }
            // The user is told only when the caller asks for it; the failure has already been
            // logged.
            if (!available && showMessage)
            {
                await MessageBox("The designIT server cannot be reached. Please check your internet connection.", "No connection");
            }
            return available;
        }
    }
}
