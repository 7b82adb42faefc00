/*
 * Keeps the open project and the data around it in the shared Globals state: the screen
 * definitions and menus for the project's country and system, the analysis built for the job, the
 * project file with its recent-files lists, and the certificates made from the job.
 * CurrentJobElement is the hub. Opening or creating a project replaces it, saving updates it, and
 * ResetAnalysis hangs a fresh analysis off it. After each save or open a JSON snapshot of the job
 * is stored in it. Screens load on first read and reload when the project's country, or whether it
 * is commercial, no longer matches. Certificates are written to temporary PDFs and shown as a page
 * on Android or as a popup elsewhere.
 */
using designIT7.Helpers;
using designIT7.Models;
using designIT7.Views;
using designIT7.Views.PDFViews;
using galriTia;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using solsaFen;
using solsaFen.Members;

namespace designIT7
{
    public static partial class Globals
    {
        /// <summary>
        /// The most entries SaveRecentFiles keeps in each list.
        /// </summary>
        const int MAX_RECENT_FILES = 10;

        static chhScrColl_Screens mAllHousesScreens;

        /// <summary>
        /// The screens of the stored country, loaded on first use or by LoadPCLs; loaded again for
        /// another country or system (houses or commercial) of the open project.
        /// </summary>
        public static chhScrColl_Screens AllHousesScreens
        {
            get
            {
                // The first read loads the houses screens for the stored country. The check below
                // can then reload at once: with Australia stored and a New Zealand commercial
                // project open, both loads run in one read.
                if (mAllHousesScreens == null)
                {
                    LoadPCLs(DITSettings.CountryEnum);
                }
                // Reloads when the country differs, or when only one of the two systems is
                // commercial. A switch between COMMERCIAL and DCF keeps the screens already
                // loaded.
                if (mScreensCountry != CurrentJobElement.CurrentCountry || IsCommercial(mScreensSystem) != IsCommercial(CurrentJobElement.CurrentSystem))
                {
                    // The country goes in as the enum's name; LoadPCLs maps it back by prefix.
                    LoadPCLs(CurrentJobElement.CurrentCountry.ToString(), CurrentJobElement.CurrentSystem);
                }
                return mAllHousesScreens;
            }
        }

        static calsavikEnumSystem mScreensSystem;
        static calsavikEnumCountry mScreensCountry;
        static calsavikSCRColl_Menu mMenus;

        /// <summary>
        /// The menus of the screens in use: those of the open project's system (houses or commercial).
        /// </summary>
        public static calsavikSCRColl_Menu Menus { get { _ = AllHousesScreens; return mMenus; } private set { mMenus = value; } }

        public static void LoadPCLs(string country, calsavikEnumSystem system)
        {
            // Commercial systems take the commercial screen set and every other system the
            // designIT7 set. The target device follows display size: small means phone, medium
            // means tablet and anything else desktop.
            calsavikEnumSystems screens = IsCommercial(system) ? calsavikEnumSystems.DESIGNIT_COMMERCIAL : calsavikEnumSystems.designIT7;
            eTargetDevice device = DeviceDisplayType == eDeviceType.SmallDisplay ? eTargetDevice.phone : DeviceDisplayType == eDeviceType.MediumDisplay ? eTargetDevice.tablet : eTargetDevice.desktop;
            mAllHousesScreens = new chhScrColl_Screens(country, screens, new Dictionary<string, string>(), device);
            mScreensSystem = system;
            // A name starting with "AUS" in any case ("Australia", "AUSTRALIA") maps to Australia,
            // and every other name to New Zealand. The menus are then rebuilt from the new
            // screens, so they match.
            mScreensCountry = country.ToUpper().StartsWith("AUS") ? calsavikEnumCountry.Australia : calsavikEnumCountry.NewZealand;
            Menus = mAllHousesScreens.GetMenus();
        }

        public static void LoadPCLs(calsavikEnumCountry country)
        {
            // Australia maps to "Australia" and every other country to "New Zealand"; the system
            // is always HOUSES.
            LoadPCLs(country == calsavikEnumCountry.Australia ? "Australia" : "New Zealand", calsavikEnumSystem.HOUSES);
        }

        #region Analysis

        public static void ResetAnalysis(calsavikCS_Job job)
        {
            // The analysis follows the job's own system; the device is left Unknown.
            CurrentJobElement.CurrentAnalysis = new calsavikCS_Analysis(job, job.WhichSystem, calsavikEnumDevice.Unknown);
            SetupProductDefaults(CurrentJobElement.CurrentAnalysis);
        }

        public static void ResetAnalysis(calsavikEnumCountry country, calsavikCS_Region region)
        {
            calsavikEnumSystem system = CurrentJobElement.CurrentSystem;
            // The system comes from the current job element, so that must be set first; a null
            // region selects the constructor without one.
            CurrentJobElement.CurrentAnalysis = region == null
                ? new calsavikCS_Analysis(country, system, calsavikEnumDevice.Unknown)
                : new calsavikCS_Analysis(country, region, system, calsavikEnumDevice.Unknown);
            SetupProductDefaults(CurrentJobElement.CurrentAnalysis);
        }

        /// <summary>
        /// Hides from the analysis the products the user switched off in the product settings.
        /// </summary>
        public static void SetupProductDefaults(calsavikCS_Analysis analysis)
        {
            // A null list counts as empty. Only listed products that the analysis holds change,
            // taking the stored Use flag as Visible; products not in the list keep their
            // visibility.
            AvailProdColl available = AvailProdColl.BuildList(analysis.Country);
            foreach (AvailProd prod in available ?? new AvailProdColl())
            {
                calsavikCS_Product product = analysis.ProductCollection.ItemByIDorDescription(prod.Id, true, false);
                if (product != null)
                {
                    product.Visible = prod.Use;
                }
            }
        }

        #endregion Analysis

        #region Projects

        /// <summary>
        /// A new job from the stored settings; needs no UI thread.
        /// </summary>
        public static Task<calsavikCS_Job> CreateNewProject()
        {
            // Built synchronously and returned as an already finished task.
            calsavikEnumCountry country = DITSettings.CountryEnum;
            calsavikCS_Region region = DITSettings.ProjectRegionObject;
            // The region's id and area come from the stored region object. Without that object,
            // the stored region id is used with no area; the wind class starts empty.
            calsavikCS_Job job = new calsavikCS_Job()
            {
                ProjectCountry = country,
                SpecifierCountry = country,
                WhichSystem = calsavikEnumSystem.HOUSES,
                ProjectRegion = new calsavikCS_Region(region?.Id ?? DITSettings.ProjectRegion, region?.Area),
                ProjectWindClass = new calsavikCS_WindClass()
            };
            DITSettings.LoadProjectAndSpecifierSettings(job);
            // The wind class is looked up by its current Id in the list for the country and
            // region; with no list or no match, the job keeps the wind class it has.
            job.ProjectWindClass = calsavikColl_Lists.GetWindClasses(country, job.ProjectRegion)?.GetItem(job.ProjectWindClass.Id) ?? job.ProjectWindClass;
            job.SupplierPreference = DITSettings.SuppPref;
            job.PrintProducerStatement = DITSettings.PrintProducer;
            job.PrintNotesInCertificate = DITSettings.PrintNotes;
            job.PrintEnvironStatement = DITSettings.PrintEnviront;
            return Task.FromResult(job);
        }

        /// <summary>
        /// No project remains open; the analysis follows the stored settings.
        /// </summary>
        public static void CreateNewJobElement()
        {
            // The new element holds no job; the analysis is rebuilt from the stored country and
            // region.
            CurrentJobElement = new JobElement();
            ResetAnalysis(DITSettings.CountryEnum, DITSettings.ProjectRegionObject);
        }

        public static void RefreshSavedJson()
        {
            // Serialised exactly as DoSaveProject writes the file, so after a save the snapshot
            // and the file text match; with no job the snapshot is null.
            CurrentJobElement.mSavedJson = CurrentJobElement.CurrentJob == null ? null : JObject.FromObject(CurrentJobElement.CurrentJob).ToString();
        }

        public static async Task<eCloseJob> CheckChangeJob()
        {
            // An unchanged job returns at once, without a popup.
            if (!CurrentJobElement.Dirty())
            {
                return eCloseJob.JobNotChanged;
            }
            CheckChangeJob popup = new CheckChangeJob();
            await CurrentPage.ShowPopupAsync(popup);
            return popup.PopupResult;
        }

        static bool IsCommercial(calsavikEnumSystem system)
        {
            // COMMERCIAL and DCF count as commercial; every other system does not.
            return system == calsavikEnumSystem.COMMERCIAL || system == calsavikEnumSystem.DCF;
        }

        /// <summary>
        /// Writes the current job to the file, or asks where when the name is empty.
        /// </summary>
        public static async Task<bool> DoSaveProject(calsavikEnumSystem system, string fullFileName)
        {
            try
            {
                // The same text is written to the file and kept as the snapshot below; a
                // serialisation failure reaches the catch before any file is touched.
                string json = JObject.FromObject(CurrentJobElement.CurrentJob).ToString();
                // Read now, so SaveRecentFiles can update this list after the write.
                List<string> recentfiles = GetRecentFiles(system);
                if (string.IsNullOrEmpty(fullFileName))
                {
                    // A project named "Smith" in houses is offered as "Smith" plus
                    // FILENAME_SUFFIX, and an unnamed one as "Tempfilename" plus the suffix.
                    string name = string.IsNullOrEmpty(CurrentJobElement.CurrentJob.ProjectName) ? "Tempfilename" : CurrentJobElement.CurrentJob.ProjectName;
                    name += IsCommercial(system) ? Constants.FILENAME_SUFFIX_COMMERCIAL : Constants.FILENAME_SUFFIX;
                    string folder = string.IsNullOrWhiteSpace(DITSettings.SaveFolder) ? GetProjectFolder().FullName : DITSettings.SaveFolder;
                    using MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(json));
                    CommunityToolkit.Maui.Storage.FileSaverResult result = await CommunityToolkit.Maui.Storage.FileSaver.Default.SaveAsync(folder, name, stream);
                    // A cancelled or failed save returns false, leaving the file name, snapshot
                    // and recent list as they were.
                    if (!result.IsSuccessful)
                    {
                        return false;
                    }
                    fullFileName = result.FilePath;
                    // Remembers the folder chosen, so the next dialog starts there.
                    DITSettings.SaveFolder = Path.GetDirectoryName(fullFileName);
                }
                else
                {
                    // With a name already known, the file is overwritten with no dialog.
                    await File.WriteAllTextAsync(fullFileName, json);
                }
                // Reached only after a successful write, so the file name, snapshot and recent
                // list all match what is on disk.
                CurrentJobElement.FullFileName = fullFileName;
                CurrentJobElement.mSavedJson = json;
                SaveRecentFiles(system, recentfiles, fullFileName);
                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex, "DoSaveProject");
                return false;
            }
        }

        public static async Task<bool> OpenProject(string fileName, calsavikEnumSystem system, List<string> recentFiles)
        {
            try
            {
                // A read or parse failure goes to the catch, where it is logged and shown; the
                // current project stays open.
                string json = await File.ReadAllTextAsync(fileName);
                JsonSerializerSettings settings = new JsonSerializerSettings();
                settings.Converters = new JsonConverter[] { new calsavikCS_ResultsConverter(), new calsavikCS_WebConverter() };
                calsavikCS_Job job = JsonConvert.DeserializeObject<calsavikCS_Job>(json, settings);
                if (job == null)
                {
                    await MessageBox("The file '" + fileName + "' is not a designIT project.", "Open Project");
                    return false;
                }
                // A commercial project needs the commercial licence however it is opened.
                if (IsCommercial(job.WhichSystem) && !await AgreeCommercialLicence())
                {
                    return false;
                }
                // The open project is replaced only after parsing and the licence check succeed,
                // so a refused or unreadable file leaves the old one in place.
                CurrentJobElement = new JobElement() { CurrentJob = job, FullFileName = fileName };
                ResetAnalysis(job);
                // The snapshot is taken from the job just loaded.
                RefreshSavedJson();
                // A null list leaves the recent files untouched.
                if (recentFiles != null)
                {
                    SaveRecentFiles(system, recentFiles, fileName);
                }
                return true;
            }
            catch (Exception ex)
            {
                AddToLog("OpenProject", ex.ToString());
                await MessageBox("The file '" + fileName + "' could not be opened: " + ex.Message, "Open Project");
                return false;
            }
        }

        /// <summary>
        /// The commercial-floors licence, asked until it is agreed in this run; true once agreed.
        /// </summary>
        public static async Task<bool> AgreeCommercialLicence()
        {
            // The popup shows only while the licence is not yet accepted and
            // SHOW_COMMERCIAL_LICENCE is still set. Agreeing flips both flags, so later calls
            // return true with no popup. A refusal changes neither, so the next call asks again;
            // with the show flag off and no acceptance, it returns false without asking.
            if (!COMMERCIAL_LICENCE_ACCEPTED && SHOW_COMMERCIAL_LICENCE && (bool)await Application.Current.MainPage.ShowPopupAsync(new Views.MenuPages.LicencePopup(true, true)))
            {
                SHOW_COMMERCIAL_LICENCE = false;
                COMMERCIAL_LICENCE_ACCEPTED = true;
            }
            return COMMERCIAL_LICENCE_ACCEPTED;
        }

        public static async Task<bool> BrowseForProject(calsavikEnumSystem system, List<string> recentFiles)
        {
            string suffix = IsCommercial(system) ? Constants.FILENAME_SUFFIX_COMMERCIAL : Constants.FILENAME_SUFFIX;
            PickOptions options = new PickOptions()
            {
                PickerTitle = "Open Project",
                FileTypes = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>()
                {
                    { DevicePlatform.WinUI, new[] { suffix, Constants.MAC_FILENAME_SUFFIX } },
                    { DevicePlatform.MacCatalyst, new[] { suffix.TrimStart('.'), Constants.MAC_FILENAME_SUFFIX.TrimStart('.') } },
                    { DevicePlatform.Android, new[] { "*/*" } },
                    { DevicePlatform.iOS, new[] { "public.data" } }
                })
            };
            FileResult result = await FilePicker.Default.PickAsync(options);
            // A cancelled pick gives null and returns false.
            if (result == null)
            {
                return false;
            }
            // With no list given, the stored one is loaded, so the opened file is still recorded.
            return await OpenProject(result.FullPath, system, recentFiles ?? GetRecentFiles(system));
        }

        public static List<string> GetRecentFiles(calsavikEnumSystem system)
        {
            string stored = IsCommercial(system) ? DITSettings.RecentCommercialFilesList : DITSettings.RecentFilesList;
            // Splits on "|" and drops empty pieces: "a|b||c" gives a, b and c.
            return stored.Split('|', StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// Puts newFile first (once) and stores the list; an empty newFile only stores it.
        /// </summary>
        public static void SaveRecentFiles(calsavikEnumSystem system, List<string> recentFiles, string newFile)
        {
            if (!string.IsNullOrEmpty(newFile))
            {
                // Removal ignores case, so "C:\P\x" and "c:\p\X" count as one entry; the list
                // passed in is changed in place.
                recentFiles.RemoveAll(f => string.Equals(f, newFile, StringComparison.OrdinalIgnoreCase));
                recentFiles.Insert(0, newFile);
            }
            // Keeps only the first ten entries, joined with "|" as GetRecentFiles splits them. An
            // eleventh entry pushed in at the front drops the oldest.
            string stored = string.Join("|", recentFiles.Take(MAX_RECENT_FILES));
            if (IsCommercial(system))
            {
                DITSettings.RecentCommercialFilesList = stored;
            }
            else
            {
                DITSettings.RecentFilesList = stored;
            }
        }

        public static Task<bool> AddMemberToProject(calsavikCS_MemberBase member, calsavikCS_MemberBase memberToReplace)
        {
            List<calsavikCS_MemberBase> members = CurrentJobElement.CurrentJob.Members;
            // Replaces the member in place, keeping its position; a null or unlisted
            // memberToReplace appends instead. It always completes with true.
            int index = memberToReplace == null ? -1 : members.IndexOf(memberToReplace);
            if (index >= 0)
            {
                members[index] = member;
            }
            else
            {
                members.Add(member);
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Tells the user where the member went; true when they want to go back.
        /// </summary>
        public static async Task<bool> AddToProjectMessage(bool newProject, string memberCode, string from)
        {
            string where = newProject ? "a new project" : "the current project";
            // True only when the answer is exactly "Back".
            return await AskQuestion("Member '" + memberCode + "' has been added to " + where + ".", "Back", "Stay in " + from) == "Back";
        }

        public static IEnumerable<string> GetBuildingAuthorities()
        {
            // The authorities come from the analysis as one "|"-separated string for the supplier
            // preference, with empty pieces dropped.
            return CurrentJobElement.CurrentAnalysis.GetString("BUILDINGAUTHORITIES", DITSettings.SupplierPreferenceEnum).Split('|', StringSplitOptions.RemoveEmptyEntries);
        }

        #endregion Projects

        #region Certificates

        public static async Task<string> CreateDesignCertificate(calsavikCS_Job job)
        {
            // Each call writes to a new temporary PDF name and returns that path.
            string pdf = GetTempPDFName();
            await new Services.PrintReport(job.DesignCertificate(false, true), pdf).WritePDF();
            return pdf;
        }

        /// <summary>
        /// The project's certificate, then its environmental impact statement when the project
        /// asks for it to be printed.
        /// </summary>
        public static async void ShowDesignCertificate(double width, double height)
        {
            // The certificate is shown and awaited before the environmental statement is written,
            // so the two appear one after the other. The statement appears only when the job asks
            // for it and the writer returns true.
            string pdf = await CreateDesignCertificate(CurrentJobElement.CurrentJob);
            await ShowCertificate(pdf, true, width, height);
            string eis = GetTempPDFName();
            if (CurrentJobElement.CurrentJob.PrintEnvironStatement && await new Environmental_PDF(eis).WriteWordFile())
            {
                await ShowCertificate(eis, true, width, height);
            }
        }

        static async Task ShowCertificate(string pdf, bool isDesignCertificate, double width, double height)
        {
            string name = CurrentJobElement.CurrentJob.ProjectName;
            // Android pushes a full page. Elsewhere a popup of the given size is shown, and only
            // the popup is told whether this is a design certificate.
            if (DevicePlatform == DevicePlatform.Android)
            {
                await CurrentPage.Navigation.PushAsync(new AndroidCertificatePage(name, pdf));
            }
            else
            {
                await CurrentPage.ShowPopupAsync(new CertificatePage(name, isDesignCertificate, pdf, width, height));
            }
        }

        /// <summary>
        /// The NZ producer statement (PS1) of the open project: its details, each member, and the
        /// specifier's signature line, in the certificate's words.
        /// </summary>
        public static async void ShowProducerStatement(double width, double height)
        {
            try
            {
                calsavikCS_Job job = CurrentJobElement.CurrentJob;
                // The statement's fixed order is header, opening text, project details and a
                // second paragraph; then one line per member, the closing text, the signature and
                // the date.
                List<calsavikCS_DCElement> elements = new List<calsavikCS_DCElement>()
                {
                    new calsavikCS_DCElementHeader(job.ProjectCountry),
                    new calsavikCS_DCElementParagraph(calsavikCS_GlobalProcedures.GetDCertString("PS1_1")),
                    new calsavikCS_DCElementTitleValuePair("Project", job.ProjectName),
                    new calsavikCS_DCElementTitleValuePair("Address", job.FullProjectAddress()),
                    new calsavikCS_DCElementTitleValuePair("Building authority", job.BuildingAuthority),
                    new calsavikCS_DCElementParagraph(calsavikCS_GlobalProcedures.GetDCertString("PS1_2"))
                };
                foreach (calsavikCS_MemberBase member in job.Members)
                {
                    // A member with no product gives "Description: ", because the null from ?.
                    // concatenates as an empty string.
                    elements.Add(new calsavikCS_DCElementTitleValuePair(member.MemberCode, member.MemberDescription + ": " + member.ProductAndSection()?.ToStringPretty()));
                }
                elements.Add(new calsavikCS_DCElementParagraph(calsavikCS_GlobalProcedures.GetDCertString("PS1_3")));
                elements.Add(new calsavikCS_DCElementTitleValuePair(calsavikCS_GlobalProcedures.GetDCertString("PS1_SIGNED"), job.SpecifierName + ", " + job.SpecifierBusiness));
                // The date is the day the PDF is made, in the device culture's short format.
                elements.Add(new calsavikCS_DCElementTitleValuePair("Date", DateTime.Now.ToShortDateString()));
                string pdf = GetTempPDFName();
                await new Services.PrintReport(elements, pdf).WritePDF();
                await ShowCertificate(pdf, false, width, height);
            }
            catch (Exception ex)
            {
                HandleException(ex, "ShowProducerStatement");
            }
        }

        /// <summary>
        /// A report as an HTML page of the width given (or the page's own width when -1), its
        /// images and logos inline.
        /// </summary>
        public static string CreateHtmlFromReportElements(List<calsavikCS_DCElement> elements, int width)
        {
            int country = CurrentJobElement.CurrentCountryNumber;
            System.Text.StringBuilder html = new System.Text.StringBuilder("<html><head><meta charset=\"utf-8\"/><style>body{font-family:sans-serif;font-size:12px;");
            // A positive width fixes the body, so 600 adds "width:600px;"; zero or less leaves the
            // width to the page.
            if (width > 0)
            {
                html.Append("width:").Append(width).Append("px;");
            }
            html.Append("}table{border-collapse:collapse}td,th{padding:2px 4px;text-align:left}");
            // Twenty classes, .w5 to .w100 in steps of 5, give percentage widths such as
            // ".w25{width:25%}" that the elements' markup can reference.
            for (int w = 5; w <= 100; w += 5)
            {
                html.Append(".w").Append(w).Append("{width:").Append(w).Append("%}");
            }
            html.Append("</style></head><body>");
            foreach (calsavikCS_DCElement element in elements)
            {
                // Headers get logo and image bytes looked up from the analysis strings "LOGO" and
                // "CHHIMAGE" for the current country; with no analysis, the name passed is null.
                if (element is calsavikCS_DCElementHeader header)
                {
                    calsavikCS_Analysis analysis = CurrentJobElement.CurrentAnalysis;
                    html.Append(header.Header(CALSAVIKImagery.GetImageBytes(analysis?.GetString("LOGO", DITSettings.SupplierPreferenceEnum), country),
                        CALSAVIKImagery.GetImageBytes(analysis?.GetString("CHHIMAGE", DITSettings.SupplierPreferenceEnum), country)));
                }
                else if (element is calsavikCS_DCElementImage image)
                {
                    // The image is scaled to the page width when one is given, else -1 is passed;
                    // null bytes add nothing.
                    byte[] bytes = CALSAVIKImagery.GetImageBytes(image.ImageName, country, false, width > 0 ? width : -1);
                    html.Append(bytes == null ? "" : "<img src=\"data:image/png;base64," + Convert.ToBase64String(bytes) + "\"/>");
                }
                else
                {
                    html.Append(element.Html());
                }
            }
            return html.Append("</body></html>").ToString();
        }

        public static async void EmailDesignCertificate(string pdfPath, bool isDesignCertificate)
        {
            try
            {
                // Subject and body follow the certificate kind; with no open job the project name
                // part is empty.
                EmailMessage message = new EmailMessage()
                {
                    Subject = (isDesignCertificate ? "Design certificate: " : "Producer statement: ") + CurrentJobElement.CurrentJob?.ProjectName,
                    Body = "Please find attached the " + (isDesignCertificate ? "design certificate." : "producer statement."),
                };
                message.Attachments.Add(new EmailAttachment(pdfPath));
                // Any failure here, including email composing being unavailable on the device,
                // goes to HandleException.
                await Email.Default.ComposeAsync(message);
            }
            catch (Exception ex)
            {
                HandleException(ex, "EmailDesignCertificate");
            }
        }

        #endregion Certificates
    }
}
