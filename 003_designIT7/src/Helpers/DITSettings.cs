/*
 * Keeps the user's job and specifier defaults as named entries in Preferences. Each static
 * property reads its key with a default fallback and writes straight back, so there is no cached
 * copy; the one exception is the changeable SuppPrefDefault field. Flags are stored as text
 * ("true"/"false" or "Yes"/"No") and dates as slash-separated numbers.
 * SaveProjectAndSpecifierSettings copies specifier, region and per-country wind and snow values
 * out of a job, and LoadProjectAndSpecifierSettings later writes them into another job, so both
 * must agree on which keys each country uses. ClearSettings and SetupPreExistingUser overwrite
 * most keys, but not the project name and address fields, LitVersion or UseFastMenu.
 */
using solsaFen;
using solsaFen.Members;

namespace designIT7.Helpers
{
    /// <summary>
    /// Static only: every property goes to persistent storage on each get and set, so values
    /// outlive the process and every caller in the process sees the same values.
    /// </summary>
    public static class DITSettings
    {
        #region Constants and Default Key Values

        //file Lists
        private const string RecentFilesListKey = "RecentFilesList";
        /// <summary>
        /// Each recent-file list is kept as a single string. ClearSettings sets both to empty text.
        /// </summary>
        private static readonly string RecentFilesListDefault = "";
        private const string RecentCommercialFilesListKey = "RecentCommercialFilesList";

        private static readonly string RecentCommercialFilesListDefault = "";

        //file save
        private const string SaveFolderKey = "SaveFolder";
        private static readonly string SaveFolderDefault = "";

        // country of the build
        private const string CountryKey = "Country";
        /// <summary>
        /// With Country empty, CountryNumber returns 1, so a fresh install is treated as New
        /// Zealand until Country is written.
        /// </summary>
        private static readonly string CountryDefault = string.Empty;

        // specifier details
        private const string SpecifierNameKey = "SpecifierName";
        private static readonly string SpecifierNameDefault = string.Empty;

        private const string SpecifierBusinessNameKey = "SpecifierBusinessName";
        private static readonly string SpecifierBusinessNameDefault = string.Empty;

        private const string SpecifierEmailKey = "SpecifierEmail";
        private static readonly string SpecifierEmailDefault = string.Empty;

        private const string SpecifierAddress1Key = "SpecifierAddress1";
        private static readonly string SpecifierAddress1Default = string.Empty;

        private const string SpecifierAddress2Key = "SpecifierAddress2";
        private static readonly string SpecifierAddress2Default = string.Empty;

        private const string SpecifierCityKey = "SpecifierCity";
        private static readonly string SpecifierCityDefault = string.Empty;

        private const string SpecifierPostCodeKey = "SpecifierPostCode";
        private static readonly string SpecifierPostCodeDefault = string.Empty;

        private const string SpecifierPhoneKey = "SpecifierPhone";
        private static readonly string SpecifierPhoneDefault = string.Empty;

        private const string SpecifierMobileKey = "SpecifierMobile";
        private static readonly string SpecifierMobileDefault = string.Empty;

        // project settings
        private const string ProjectNameKey = "ProjectName";
        private static readonly string ProjectNameDefault = string.Empty;

        private const string ProjectAddress1Key = "ProjectAddress1";
        private static readonly string ProjectAddress1Default = string.Empty;

        private const string ProjectAddress2Key = "ProjectAddress2";
        private static readonly string ProjectAddress2Default = string.Empty;

        private const string ProjectCityKey = "ProjectCity";
        private static readonly string ProjectCityDefault = string.Empty;

        private const string ProjectRegionKey = "ProjectRegion";
        private static readonly string ProjectRegionDefault = string.Empty;

        private const string ProjectPostCodeKey = "ProjectPostCode";
        private static readonly string ProjectPostCodeDefault = string.Empty;

        private const string ProjectForKey = "ProjectFor";
        private static readonly string ProjectForDefault = string.Empty;

        private const string ProjectReferenceKey = "ProjectReference";
        private static readonly string ProjectReferenceDefault = string.Empty;

        private const string ProjectBuildingAuthorityKey = "ProjectBuildingAuthority";
        private static readonly string ProjectBuildingAuthorityDefault = string.Empty;

        private const string ProjectWindClassKey = "ProjectWindClass";
        private static readonly string ProjectWindClassDefault = string.Empty;

        private const string ProjectSnowDetailsKey = "ProjectSnowDetails";
        private static readonly string ProjectSnowDetailsDefault = string.Empty;

        private const string ProjectWindClassNZKey = "ProjectWindClassNZ";
        /// <summary>
        /// LoadProjectAndSpecifierSettings assigns this to the job's wind class Id for a
        /// non-Australian job until a New Zealand job has been saved.
        /// </summary>
        private static readonly string ProjectWindClassNZDefault = "Medium";

        private const string ProjectWindClassAUSKey = "ProjectWindClassAUS";
        /// <summary>
        /// The Australian counterpart, used as the wind class Id until an Australian job has been
        /// saved.
        /// </summary>
        private static readonly string ProjectWindClassAUSDefault = "N3";

        private const string ProjectSnowDetailsNZKey = "ProjectSnowDetailsNZ";
        /// <summary>
        /// The snow defaults are passed unchanged to calsavikCS_SnowLoad when a job is loaded.
        /// </summary>
        private static readonly string ProjectSnowDetailsNZDefault = "-|0";

        private const string ProjectSnowDetailsAUSKey = "ProjectSnowDetailsAUS";
        /// <summary>
        /// This is the same text as the New Zealand snow default and goes to the same constructor,
        /// with the Australian country value.
        /// </summary>
        private static readonly string ProjectSnowDetailsAUSDefault = "-|0";

        private const string ProjectGlulamCriteriaKey = "ProjectGlulamCriteria";
        /// <summary>
        /// SaveProjectAndSpecifierSettings fills this with an enum member name; it stays empty
        /// until then.
        /// </summary>
        private static readonly string ProjectGlulamCriteriaDefault = string.Empty;

        private const string ProjectGlulamClassKey = "ProjectGlulamClass";
        private static readonly string ProjectGlulamClassDefault = string.Empty;

        // AS1684 String LitVersion (determines date in designIT for whether to use new Lit)
        private const string LitVersionKey = "LitVersion";
        private static readonly string LitVersionDefault = "-1";

        private const string RegisteredKey = "Registered";
        /// <summary>
        /// Held as the text "false" rather than a bool; the Registered setter stores whatever
        /// string it is given.
        /// </summary>
        private static readonly string RegisteredDefault = "false";

        private const string AdvertVersionKey = "AdvertVersion";
        private static readonly string AdvertVersionDefault = "-1";

        private const string ShowAdvertKey = "ShowAdvert";
        private static readonly string ShowAdvertDefault = "yes";

        // The web server every address of the app is on (a reset keeps it)
        private const string ServerAddressKey = "ServerAddress";
        private static readonly string ServerAddressDefault = "http://127.0.0.1:8089/";

        //Supplier Preference
        private const string SuppPrefKey = "SuppPref";
        /// <summary>
        /// This field is not readonly because the SuppPref getter replaces the empty value with
        /// "Meyer" when it runs while Country starts with "aus". That change lasts for the rest of
        /// the process, so later fallbacks and the reset in ClearSettings then use "Meyer".
        /// </summary>
        private static string SuppPrefDefault = "";

        //Screen Settings
        private const string ScreenSettingsKey = "ScreenSettings";
        /// <summary>
        /// Splitting this default on commas gives five parts: an empty first part, then 100, 100,
        /// 1024 and 768.
        /// </summary>
        private static readonly string ScreenSettingsDefault = ",100,100,1024,768"; // left,top,width,height as string

        //Screen selection menu mode
        private const string UseFastMenuKey = "UseFastMenu";
        private static readonly string UseFastMenuDefault = "No";

        // Nominate Product Codes
        private const string NominateCodesKey = "NominateCodes";
        /// <summary>
        /// The bool defaults reach Preferences through ToString(), which gives "False". The getters
        /// lowercase it before comparing with "true", so it reads as false.
        /// </summary>
        private static readonly bool NominateCodesDefault = false;

        //Print notes to certification page
        private const string PrintNotesKey = "PrintNotes";
        private static readonly bool PrintNotesDefault = false;

        //Print Producer statement for timber/LVL purposes
        private const string PrintProducerKey = "PrintProducer";
        private static readonly bool PrintProducerDefault = false;

        //Print Environmental statement
        private const string PrintEnvirontKey = "PrintEnviront";
        private static readonly bool PrintEnvirontDefault = false;

        // Roof PItch
        private const string RoofPitchKey = "RoofPitch";
        private static readonly string RoofPitchDefault = "";

        private const string AvailProdsAusKey = "AvailProdsAus";
        private static readonly string AvailProdsAusDefault = string.Empty;

        private const string AvailProdsNZKey = "AvailProdsNZ";
        private static readonly string AvailProdsNZDefault = string.Empty;
        
        private const string AUSProdInitKey = "AUSProdInit";
        private static readonly string AUSProdInitDefault = "0";

        private const string LastCertificationDateKey = "LastCertificationDate";
        private static readonly string LastCertificationDateDefault = "";

        private const string LastAgreeDateKey = "LastAgreeDate";
        private static readonly string LastAgreeDateDefault = "";

        /// <summary>
        /// The key text contains spaces and is passed to Preferences as it stands.
        /// </summary>
        private const string VersionKey = "Last Version number";
        private const string VersionKeyDefault = "";

        /// <summary>
        /// This constant has two roles. It is the key of the DontShow flag, and its text "false" is
        /// what NominateCodes, PrintNotes, PrintProducer, PrintEnviront and DontShow write for a
        /// false value.
        /// </summary>
        private const string DontShowKey = "false";
        private static readonly bool DontShowDefault = false;

        #endregion Constants and Default Key Values

        #region pseudo-constructor

        /// <summary>
        /// Overwrites most keys with their defaults, one Preferences write per property, and always
        /// returns true. ProjectWindClass and ProjectSnowDetails are cleared to empty text, while
        /// the per-country wind and snow keys get their non-empty defaults. The project name,
        /// address, city, post code, For and Reference keys are not reset, nor are LitVersion,
        /// UseFastMenu, LastUsedVersion and DontShow.
        /// </summary>
        public static bool ClearSettings()
        {
            ScreenSettings = ScreenSettingsDefault;
            Country = CountryDefault;
            SpecifierName = SpecifierNameDefault;
            SpecifierBusinessName = SpecifierBusinessNameDefault;
            SpecifierEmail = SpecifierEmailDefault;
            SpecifierAddress1 = SpecifierAddress1Default;
            SpecifierAddress2 = SpecifierAddress2Default;
            SpecifierCity = SpecifierCityDefault;
            SpecifierPostCode = SpecifierPostCodeDefault;
            SpecifierPhone = SpecifierPhoneDefault;
            SpecifierMobile = SpecifierMobileDefault;
            ProjectRegion = ProjectRegionDefault;
            ProjectWindClass = string.Empty;
            ProjectSnowDetails = string.Empty;
            ProjectWindClassNZ = ProjectWindClassNZDefault;
            ProjectSnowDetailsNZ = ProjectSnowDetailsNZDefault;
            ProjectWindClassAUS = ProjectWindClassAUSDefault;
            ProjectSnowDetailsAUS = ProjectSnowDetailsAUSDefault;
            ProjectGlulamClass = ProjectGlulamClassDefault;
            ProjectGlulamCriteria = ProjectGlulamCriteriaDefault;
            ProjectBuildingAuthority = ProjectBuildingAuthorityDefault;
            // Registered goes back to the text "false", not a bool.
            Registered = RegisteredDefault;
            ShowAdvert = ShowAdvertDefault;
            AdvertVersion = AdvertVersionDefault;
            SaveFolder = SaveFolderDefault;
            // This reads the SuppPrefDefault field, which may already hold "Meyer" if the SuppPref
            // getter has run while Country was Australian.
            SuppPref = SuppPrefDefault;
            RoofPitch = RoofPitchDefault;
            PrintProducer = PrintProducerDefault;
            PrintEnviront = PrintEnvirontDefault;
            PrintNotes = PrintNotesDefault;
            NominateCodes = NominateCodesDefault;
            AvailProdsAus = AvailProdsAusDefault;
            AvailProdsNZ = AvailProdsNZDefault;
            // Written as the literal "0", the same text as AUSProdInitDefault.
            AUSProdInit = "0";
            RecentFilesList = "";
            RecentCommercialFilesList = "";
            // new DateTime() equals DateTime.MinValue. The setter stores it as "1/1/1", which the
            // getter parses back to the same value, so a cleared date reads the same as one never
            // set.
            LastCertificationDate = new DateTime();
            // Stored as "1/1/1/0/0/0", which the getter rebuilds into DateTime.MinValue.
            LastAgreeDate = new DateTime();
            return true;
        }

        /// <summary>
        /// Fills the specifier fields with fixed sample text and sets Country and a sample building
        /// authority. It also resets most of the project, print and product keys that ClearSettings
        /// resets. Unlike ClearSettings, it leaves ScreenSettings, PrintEnviront and both
        /// recent-file lists unchanged, and returns nothing.
        /// </summary>
        public static void SetupPreExistingUser()
        {
            // The exact text "New Zealand" matches what SaveProjectAndSpecifierSettings writes,
            // and CountryNumber reads it as 1.
            Country = "New Zealand";
            SpecifierName = "Sample Specifier";
            SpecifierBusinessName = "Sample Business";
            SpecifierEmail = "specifier@mail.example";
            SpecifierAddress1 = "1 Sample St";
            SpecifierAddress2 = "";
            SpecifierCity = "Sampletown";
            SpecifierPostCode = "1234";
            SpecifierPhone = "";
            SpecifierMobile = "0400 000 000";
            ProjectRegion = ProjectRegionDefault;
            ProjectWindClass = string.Empty;
            ProjectSnowDetails = string.Empty;
            ProjectWindClassNZ = ProjectWindClassNZDefault;
            ProjectSnowDetailsNZ = ProjectSnowDetailsNZDefault;
            ProjectWindClassAUS = ProjectWindClassAUSDefault;
            ProjectSnowDetailsAUS = ProjectSnowDetailsAUSDefault;
            ProjectGlulamClass = ProjectGlulamClassDefault;
            ProjectGlulamCriteria = ProjectGlulamCriteriaDefault;
            ProjectBuildingAuthority = "ABC123";
            Registered = RegisteredDefault;
            ShowAdvert = ShowAdvertDefault;
            AdvertVersion = AdvertVersionDefault;
            SaveFolder = SaveFolderDefault;
            SuppPref = SuppPrefDefault;
            RoofPitch = RoofPitchDefault;
            PrintProducer = PrintProducerDefault;
            PrintNotes = PrintNotesDefault;
            NominateCodes = NominateCodesDefault;
            AvailProdsAus = "";
            AvailProdsNZ = "";
            AUSProdInit = "0";
            LastCertificationDate = new DateTime();
            LastAgreeDate = new DateTime();
        }

        #endregion pseudo-constructor

        //Stores the current LitVersion in the settings
        public static void SaveLitVersion(string Ver)
        {
            LitVersion = Ver;
        }

        public static void SaveScreenSettings(string ss)
        {
            // The text is stored without checking; readers expect the comma-separated layout of
            // ScreenSettingsDefault.
            ScreenSettings = ss;
        }

        public static void SaveUseFastMenu(bool toggle)
        {
            // The UseFastMenu setter turns this into the text "Yes" or "No".
            UseFastMenu = toggle;
        }

        #region helper functions

        /// <summary>
        /// Copies settings out of a job so the next job can start from them. Country is written as
        /// "Australia" for cAustralia and as "New Zealand" for any other value. The wind class Id
        /// and snow string go only to the keys for that country, so the other country's stored
        /// values are kept. Specifier, region, authority and print flags are copied for either
        /// country.
        /// </summary>
        public static void SaveProjectAndSpecifierSettings(calsavikCS_Job TheProject)
        {
            if (TheProject.ProjectCountry == calsavikEnumCountry.cAustralia)
            {
                // The exact text "Australia" is what LoadProjectAndSpecifierSettings tests before
                // it applies the fixed Australian glulam values.
                Country = "Australia";
                ProjectWindClassAUS = TheProject.ProjectWindClass.Id;
                ProjectSnowDetailsAUS = TheProject.ProjectSnowClass.SnowString;
            }
            else
            {
                Country = "New Zealand";
                ProjectWindClassNZ = TheProject.ProjectWindClass.Id;
                ProjectSnowDetailsNZ = TheProject.ProjectSnowClass.SnowString;
            }
            SpecifierName = TheProject.SpecifierName;
            SpecifierBusinessName = TheProject.SpecifierBusiness;
            SpecifierEmail = TheProject.SpecifierEmail;
            SpecifierAddress1 = TheProject.SpecifierAddress1;
            SpecifierAddress2 = TheProject.SpecifierAddress2;
            SpecifierCity = TheProject.SpecifierCity;
            SpecifierPostCode = TheProject.SpecifierPostCode;
            SpecifierPhone = TheProject.SpecifierPhone;
            SpecifierMobile = TheProject.SpecifierMobile;
            // Only the region Id text is kept; ProjectRegionObject looks it up again in the region
            // list for CountryEnum.
            ProjectRegion = TheProject.ProjectRegion.Id;
            ProjectBuildingAuthority = TheProject.BuildingAuthority;
            // The three print flags are bools on the job, and their setters store them as "true"
            // or "false" text.
            PrintProducer = TheProject.PrintProducerStatement;
            PrintEnviront = TheProject.PrintEnvironStatement;
            PrintNotes = TheProject.PrintNotesInCertificate;
            // Stored as the enum member name. Enum.GetName returns null for a value that is not a
            // defined member.
            ProjectGlulamClass = Enum.GetName(typeof(calsavikEnum_GLTAAServiceClass), TheProject.GLTAAServiceClass);
            ProjectGlulamCriteria = Enum.GetName(typeof(calsavikEnum_GLTAAServiceabilityCriteria), TheProject.GLTAAServiceabilityCriteria);

            //We need to skim the supplier preference string to strip out useful text for designIT only - and this is normalised to only Meyer and NTT
            if (TheProject.ProjectCountry == calsavikEnumCountry.cAustralia)
            {
                // The tests are case-insensitive through ToLower. "newcastle" or "ntt" is checked
                // before "meyer", so text mentioning both suppliers gives NTT. When nothing
                // matches, SuppPref keeps its previous stored value.
                if ((TheProject.SupplierPreference.ToLower().Contains("newcastle")) | (TheProject.SupplierPreference.ToLower().Contains("ntt")))
                {
                    SuppPref = "NTT";
                }
                else if (TheProject.SupplierPreference.ToLower().Contains("meyer"))
                {
                    SuppPref = "Meyer";
                }
            }
            else
            {
                // Writes empty text for every non-Australian job, so SupplierPreference then
                // returns an empty list and SupplierPreferenceEnum returns Undefined.
                SuppPref = "";
            }
        }

        /// <summary>
        /// Writes the stored settings into a job, the reverse of SaveProjectAndSpecifierSettings.
        /// The job's own ProjectCountry, not the stored Country, picks which wind and snow keys are
        /// read; any non-Australian value reads the New Zealand keys. The stored glulam names are
        /// not read back. When the stored Country is exactly "Australia", fixed glulam values are
        /// set instead; otherwise the job's glulam values are left alone.
        /// </summary>
        public static void LoadProjectAndSpecifierSettings(calsavikCS_Job TheProject)
        {
            if (TheProject.ProjectCountry == calsavikEnumCountry.cAustralia)
            {
                var snowCountry = calsavikEnumCountry.cAustralia;
                // This sets the Id on the job's existing wind class object rather than replacing
                // the object, so a null ProjectWindClass would throw NullReferenceException here.
                TheProject.ProjectWindClass.Id = ProjectWindClassAUS;
                // The stored text is handed straight to calsavikCS_SnowLoad, so it must stay in the
                // same form as the SnowString saved by SaveProjectAndSpecifierSettings.
                TheProject.ProjectSnowClass = new calsavikCS_SnowLoad(snowCountry, ProjectSnowDetailsAUS);
            }
            else
            {
                var snowCountry = calsavikEnumCountry.cNewZealand;
                TheProject.ProjectWindClass.Id = ProjectWindClassNZ;
                TheProject.ProjectSnowClass = new calsavikCS_SnowLoad(snowCountry, ProjectSnowDetailsNZ);
            }

            // Specifier fields are copied as stored, so the empty strings left by ClearSettings
            // overwrite whatever the job held.
            TheProject.SpecifierName = SpecifierName;
            TheProject.SpecifierBusiness = SpecifierBusinessName;
            TheProject.SpecifierEmail = SpecifierEmail;
            TheProject.SpecifierAddress1 = SpecifierAddress1;
            TheProject.SpecifierAddress2 = SpecifierAddress2;
            TheProject.SpecifierCity = SpecifierCity;
            TheProject.SpecifierPostCode = SpecifierPostCode;
            TheProject.SpecifierPhone = SpecifierPhone;
            TheProject.SpecifierMobile = SpecifierMobile;
            // As with the wind class, only the Id of the job's existing region object is changed.
            TheProject.ProjectRegion.Id = ProjectRegion;
            TheProject.BuildingAuthority = ProjectBuildingAuthority;
            // This is a case-sensitive comparison, unlike the lowercase test in CountryNumber. It
            // matches the "Australia" written by SaveProjectAndSpecifierSettings but not other
            // casings.
            if (Country == "Australia")
            {
                TheProject.GLTAAServiceClass = calsavikEnum_GLTAAServiceClass.SC2;
                TheProject.GLTAAServiceabilityCriteria = calsavikEnum_GLTAAServiceabilityCriteria.span_16;
            }
        }

        #endregion helper functions

        #region Properties

        #region Recent Files List

        /// <summary>
        /// The getter returns the stored text, with the default given as fallback, and the setter
        /// writes the value at once. Most properties below follow the same pattern with their own
        /// key.
        /// </summary>
        public static string RecentFilesList
        {
            get => Preferences.Get(RecentFilesListKey, RecentFilesListDefault);

            set => Preferences.Set(RecentFilesListKey, value);
        }

        public static string RecentCommercialFilesList
        {
            get => Preferences.Get(RecentCommercialFilesListKey, RecentCommercialFilesListDefault);

            set => Preferences.Set(RecentCommercialFilesListKey, value);
        }

        #endregion Recent Files List

        #region Save Folder

        public static string SaveFolder
        {
            get => Preferences.Get(SaveFolderKey, SaveFolderDefault);

            set => Preferences.Set(SaveFolderKey, value);
        }

        #endregion Save Folder

        #region Country

        /// <summary>
        /// Maps Country to 0 for "australia" in any casing and to 1 for everything else, including
        /// empty and null. An unset Country therefore counts as New Zealand.
        /// </summary>
        public static int CountryNumber
        {
            get
            {
                if (Country?.ToLower() == "australia")
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// Built on CountryNumber, so any Country that is not Australia gives cNewZealand.
        /// </summary>
        public static calsavikEnumCountry CountryEnum
        {
            get
            {
                if (CountryNumber == 0)
                {
                    return calsavikEnumCountry.cAustralia;
                }
                else
                {
                    return calsavikEnumCountry.cNewZealand;
                }
            }
        }

        public static string Country
        {
            get => Preferences.Get(CountryKey, CountryDefault);

            set => Preferences.Set(CountryKey, value);
        }

        #endregion Country

        #region Specifier Name

        public static string SpecifierName
        {
            get => Preferences.Get(SpecifierNameKey, SpecifierNameDefault);

            set => Preferences.Set(SpecifierNameKey, value);
        }

        #endregion Specifier Name

        #region Specifier Business Name

        public static string SpecifierBusinessName
        {
            get => Preferences.Get(SpecifierBusinessNameKey, SpecifierBusinessNameDefault);

            set => Preferences.Set(SpecifierBusinessNameKey, value);
        }

        #endregion Specifier Business Name

        #region Specifier Email

        public static string SpecifierEmail
        {
            get => Preferences.Get(SpecifierEmailKey, SpecifierEmailDefault);

            set => Preferences.Set(SpecifierEmailKey, value);
        }

        #endregion Specifier Email

        #region Specifier Address 1

        public static string SpecifierAddress1
        {
            get => Preferences.Get(SpecifierAddress1Key, SpecifierAddress1Default);

            set => Preferences.Set(SpecifierAddress1Key, value);
        }

        #endregion Specifier Address 1

        #region Specifier Address 2

        public static string SpecifierAddress2
        {
            get => Preferences.Get(SpecifierAddress2Key, SpecifierAddress2Default);

            set => Preferences.Set(SpecifierAddress2Key, value);
        }

        #endregion Specifier Address 2

        #region Specifier City

        public static string SpecifierCity
        {
            get => Preferences.Get(SpecifierCityKey, SpecifierCityDefault);

            set => Preferences.Set(SpecifierCityKey, value);
        }

        #endregion Specifier City

        #region Specifier Post Code

        public static string SpecifierPostCode
        {
            get => Preferences.Get(SpecifierPostCodeKey, SpecifierPostCodeDefault);

            set => Preferences.Set(SpecifierPostCodeKey, value);
        }

        #endregion Specifier Post Code

        #region Specifier Phone

        public static string SpecifierPhone
        {
            get => Preferences.Get(SpecifierPhoneKey, SpecifierPhoneDefault);

            set => Preferences.Set(SpecifierPhoneKey, value);
        }

        #endregion Specifier Phone

        #region Specifier Mobile

        public static string SpecifierMobile
        {
            get => Preferences.Get(SpecifierMobileKey, SpecifierMobileDefault);

            set => Preferences.Set(SpecifierMobileKey, value);
        }

        #endregion Specifier Mobile

        #region Project Name

        public static string ProjectName
        {
            get => Preferences.Get(ProjectNameKey, ProjectNameDefault);

            set => Preferences.Set(ProjectNameKey, value);
        }

        #endregion Project Name

        #region Project Address 1

        public static string ProjectAddress1
        {
            get => Preferences.Get(ProjectAddress1Key, ProjectAddress1Default);

            set => Preferences.Set(ProjectAddress1Key, value);
        }

        #endregion Project Address 1

        #region Project Address 2

        public static string ProjectAddress2
        {
            get => Preferences.Get(ProjectAddress2Key, ProjectAddress2Default);

            set => Preferences.Set(ProjectAddress2Key, value);
        }

        #endregion Project Address 2

        #region Project City

        public static string ProjectCity
        {
            get => Preferences.Get(ProjectCityKey, ProjectCityDefault);

            set => Preferences.Set(ProjectCityKey, value);
        }

        #endregion Project City

        #region Project Region

        public static string ProjectRegion
        {
            get => Preferences.Get(ProjectRegionKey, ProjectRegionDefault);

            set => Preferences.Set(ProjectRegionKey, value);
        }

        /// <summary>
        /// The stored region Id is looked up each time this is read, in the region list for
        /// CountryEnum. Changing Country therefore changes which list the same Id is searched in.
        /// </summary>
        public static calsavikCS_Region ProjectRegionObject => calsavikColl_Lists.GetRegions(CountryEnum).GetItem(ProjectRegion, false);

        #endregion Project Region

        #region Project Post Code

        public static string ProjectPostCode
        {
            get => Preferences.Get(ProjectPostCodeKey, ProjectPostCodeDefault);

            set => Preferences.Set(ProjectPostCodeKey, value);
        }

        #endregion Project Post Code

        #region Project For

        public static string ProjectFor
        {
            get => Preferences.Get(ProjectForKey, ProjectForDefault);

            set => Preferences.Set(ProjectForKey, value);
        }

        #endregion Project For

        #region Project Reference

        public static string ProjectReference
        {
            get => Preferences.Get(ProjectReferenceKey, ProjectReferenceDefault);

            set => Preferences.Set(ProjectReferenceKey, value);
        }

        #endregion Project Reference

        #region Project Building Authority

        public static string ProjectBuildingAuthority
        {
            get => Preferences.Get(ProjectBuildingAuthorityKey, ProjectBuildingAuthorityDefault);

            set => Preferences.Set(ProjectBuildingAuthorityKey, value);
        }

        #endregion Project Building Authority

        #region Project Wind Class

        /// <summary>
        /// This key does not depend on country. Both reset methods clear it, while Save and Load
        /// use the per-country wind keys instead.
        /// </summary>
        public static string ProjectWindClass
        {
            get => Preferences.Get(ProjectWindClassKey, ProjectWindClassDefault);

            set => Preferences.Set(ProjectWindClassKey, value);
        }

        #endregion Project Wind Class

        #region Project Snow Details

        /// <summary>
        /// Like ProjectWindClass, this key does not depend on country and is cleared by both reset
        /// methods; Save and Load use the per-country snow keys.
        /// </summary>
        public static string ProjectSnowDetails
        {
            get => Preferences.Get(ProjectSnowDetailsKey, ProjectSnowDetailsDefault);

            set => Preferences.Set(ProjectSnowDetailsKey, value);
        }

        /// <summary>
        /// Only cAustralia selects the Australian key; every other country value reads the New
        /// Zealand key, matching the branch in LoadProjectAndSpecifierSettings.
        /// </summary>
        public static string ProjectWindClassForCountry(calsavikEnumCountry country)
        {
            if (country == calsavikEnumCountry.cAustralia)
            {
                return ProjectWindClassAUS;
            }
            else
            {
                return ProjectWindClassNZ;
            }
        }

        /// <summary>
        /// Chooses between the two snow keys by the same rule as ProjectWindClassForCountry.
        /// </summary>
        public static string ProjectSnowDetailsForCountry(calsavikEnumCountry country)
        {
            if (country == calsavikEnumCountry.cAustralia)
            {
                return ProjectSnowDetailsAUS;
            }
            else
            {
                return ProjectSnowDetailsNZ;
            }
        }

        #endregion Project Snow Details

        #region Project Wind Class NZ

        public static string ProjectWindClassNZ
        {
            get => Preferences.Get(ProjectWindClassNZKey, ProjectWindClassNZDefault);

            set => Preferences.Set(ProjectWindClassNZKey, value);
        }

        #endregion Project Wind Class NZ

        #region Project Wind Class AUS

        public static string ProjectWindClassAUS
        {
            get => Preferences.Get(ProjectWindClassAUSKey, ProjectWindClassAUSDefault);

            set => Preferences.Set(ProjectWindClassAUSKey, value);
        }

        #endregion Project Wind Class AUS

        #region Project Snow Details NZ

        public static string ProjectSnowDetailsNZ
        {
            get => Preferences.Get(ProjectSnowDetailsNZKey, ProjectSnowDetailsNZDefault);

            set => Preferences.Set(ProjectSnowDetailsNZKey, value);
        }

        #endregion Project Snow Details NZ

        #region Project Snow Details AUS

        public static string ProjectSnowDetailsAUS
        {
            get => Preferences.Get(ProjectSnowDetailsAUSKey, ProjectSnowDetailsAUSDefault);

            set => Preferences.Set(ProjectSnowDetailsAUSKey, value);
        }

        #endregion Project Snow Details AUS

        #region Project Glulam Criteria

        public static string ProjectGlulamCriteria
        {
            get => Preferences.Get(ProjectGlulamCriteriaKey, ProjectGlulamCriteriaDefault);

            set => Preferences.Set(ProjectGlulamCriteriaKey, value);
        }

        #endregion Project Glulam Criteria

        #region Project Glulam Class

        public static string ProjectGlulamClass
        {
            get => Preferences.Get(ProjectGlulamClassKey, ProjectGlulamClassDefault);

            set => Preferences.Set(ProjectGlulamClassKey, value);
        }

        #endregion Project Glulam Class

        #region LitVersion

        public static string LitVersion
        {
            get => Preferences.Get(LitVersionKey, LitVersionDefault);

            set => Preferences.Set(LitVersionKey, value);
        }

        #endregion LitVersion

        #region Registered

        public static string Registered
        {
            get => Preferences.Get(RegisteredKey, RegisteredDefault);

            set => Preferences.Set(RegisteredKey, value);
        }

        #endregion Registered

        #region AdvertVersion

        public static string AdvertVersion
        {
            get => Preferences.Get(AdvertVersionKey, AdvertVersionDefault);

            set => Preferences.Set(AdvertVersionKey, value);
        }

        #endregion AdvertVersion

        #region ShowAdvert

        public static string ShowAdvert
        {
            get => Preferences.Get(ShowAdvertKey, ShowAdvertDefault);

            set => Preferences.Set(ShowAdvertKey, value);
        }

        #endregion ShowAdvert

        public static string ServerAddress
        {
            get => Preferences.Get(ServerAddressKey, ServerAddressDefault);

            set => Preferences.Set(ServerAddressKey, value);
        }

        #region SuppPref

        /// <summary>
        /// For a Country starting with "aus" in any casing, the fallback becomes "Meyer" before the
        /// key is read, so an Australian user with no stored preference gets Meyer. For other
        /// countries the fallback is whatever SuppPrefDefault currently holds.
        /// </summary>
        public static string SuppPref
        {
            get
            {
                if (Country.ToLower().StartsWith("aus"))
                {
                    if (string.IsNullOrEmpty(SuppPrefDefault))
                    {
                        // This writes the static field, so the change outlives this call and
                        // affects later reads for any country.
                        SuppPrefDefault = "Meyer";
                    }
                }
                return Preferences.Get(SuppPrefKey, SuppPrefDefault);
            }

            set => Preferences.Set(SuppPrefKey, value);
        }

        #endregion SuppPref

        #region ScreenSettings

        public static string ScreenSettings
        {
            get => Preferences.Get(ScreenSettingsKey, ScreenSettingsDefault);

            set => Preferences.Set(ScreenSettingsKey, value);
        }

        #endregion ScreenSettings

        #region UseFastMenu

        /// <summary>
        /// Stored as text: true is written as "Yes" and false as "No". The getter treats anything
        /// but exactly "Yes", case included, as false.
        /// </summary>
        public static bool UseFastMenu
        {
            get
            {
                if (Preferences.Get(UseFastMenuKey, UseFastMenuDefault) == "Yes")
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    Preferences.Set(UseFastMenuKey, "Yes");
                }
                else
                {
                    Preferences.Set(UseFastMenuKey, "No");
                }
            }
        }

        #endregion UseFastMenu

        #region NominateCodes

        /// <summary>
        /// Returns a new list with at most one entry: "Meyer" when SuppPref starts with "meyer",
        /// "NTT" when it starts with "ntt" (either in any casing), otherwise an empty list. Unlike
        /// SupplierPreferenceEnum, text that contains "newcastle" but does not start with "ntt"
        /// gives an empty list.
        /// </summary>
        public static List<string> SupplierPreference
        {
            get
            {
                var SuppPrefs = new List<string>();
                if (SuppPref.ToLower().StartsWith("meyer"))
                {
                    SuppPrefs.Add("Meyer");
                }
                else if (SuppPref.ToLower().StartsWith("ntt"))
                {
                    SuppPrefs.Add("NTT");
                }
                return SuppPrefs;
            }
        }

        /// <summary>
        /// Uses the same prefix tests as SupplierPreference, plus one more: a SuppPref containing
        /// "newcastle" anywhere also maps to NTT. Meyer is tested first, so a value starting with
        /// "meyer" returns Meyer even if it also mentions newcastle.
        /// </summary>
        public static calsavikEnumUserContext SupplierPreferenceEnum
        {
            get
            {
                var SuppPrefs = new List<string>();
                if (SuppPref.ToLower().StartsWith("meyer"))
                {
                    return calsavikEnumUserContext.Meyer;
                }
                else if (SuppPref.ToLower().StartsWith("ntt") | SuppPref.ToLower().Contains("newcastle"))
                {
                    return calsavikEnumUserContext.NTT;
                }
                else
                {
                    return calsavikEnumUserContext.Undefined;
                }
            }
        }

        /// <summary>
        /// Stored as "true", or for false as the text held in DontShowKey ("false"). The getter
        /// lowercases the stored text, so "True" also reads as true. With no stored value, the
        /// fallback "False" reads as false, and any other text reads as false too.
        /// </summary>
        public static bool NominateCodes
        {
            get
            {
                if (Preferences.Get(NominateCodesKey, NominateCodesDefault.ToString()).ToLower() == "true")
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    Preferences.Set(NominateCodesKey, "true");
                }
                else
                {
                    Preferences.Set(NominateCodesKey, DontShowKey);
                }
            }
        }

        #endregion NominateCodes

        #region PrintNotes

        /// <summary>
        /// Uses the same true/false text encoding as NominateCodes.
        /// </summary>
        public static bool PrintNotes
        {
            get
            {
                if (Preferences.Get(PrintNotesKey, PrintNotesDefault.ToString()).ToLower() == "true")
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    Preferences.Set(PrintNotesKey, "true");
                }
                else
                {
                    Preferences.Set(PrintNotesKey, DontShowKey);
                }
            }
        }

        #endregion PrintNotes

        #region PrintProducer

        /// <summary>
        /// Same encoding again; the ?. before ToLower makes a null result read as false.
        /// </summary>
        public static bool PrintProducer
        {
            get
            {
                if (Preferences.Get(PrintProducerKey, PrintProducerDefault.ToString())?.ToLower() == "true")
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    Preferences.Set(PrintProducerKey, "true");
                }
                else
                {
                    Preferences.Set(PrintProducerKey, DontShowKey);
                }
            }
        }

        #endregion PrintProducer

        #region PrintEnviront

        /// <summary>
        /// Same encoding as PrintProducer, including the null-tolerant read.
        /// </summary>
        public static bool PrintEnviront
        {
            get
            {
                if (Preferences.Get(PrintEnvirontKey, PrintEnvirontDefault.ToString())?.ToLower() == "true")
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    Preferences.Set(PrintEnvirontKey, "true");
                }
                else
                {
                    Preferences.Set(PrintEnvirontKey, DontShowKey);
                }
            }
        }

        #endregion PrintEnviront

        #region RoofPitch

        /// <summary>
        /// Kept as free text; both reset methods set it to the empty default.
        /// </summary>
        public static string RoofPitch
        {
            get => Preferences.Get(RoofPitchKey, RoofPitchDefault);

            set => Preferences.Set(RoofPitchKey, value);
        }

        #endregion RoofPitch

        #region AvailProdsAus

        /// <summary>
        /// The product list is held as one string; both reset methods set it to empty.
        /// </summary>
        public static string AvailProdsAus
        {
            get => Preferences.Get(AvailProdsAusKey, AvailProdsAusDefault);

            set => Preferences.Set(AvailProdsAusKey, value);
        }

        #endregion AvailProdsAus

        #region AvailProdsNZ

        public static string AvailProdsNZ
        {
            get => Preferences.Get(AvailProdsNZKey, AvailProdsNZDefault);

            set => Preferences.Set(AvailProdsNZKey, value);
        }

        #endregion AvailProdsNZ

        #region AUSProdInit

        /// <summary>
        /// Held as text with "0" as default, and both reset methods write "0" explicitly.
        /// </summary>
        public static string AUSProdInit
        {
            get => Preferences.Get(AUSProdInitKey, AUSProdInitDefault);

            set => Preferences.Set(AUSProdInitKey, value);
        }

        #endregion AUSProdInit

        #region LastCertificationDate
        /// <summary>
        /// Stored as day/month/year with no padding. Reading splits on "/" and rebuilds a date at
        /// 00:00:00, so any time of day given to the setter is dropped. An absent or empty value
        /// reads as DateTime.MinValue.
        /// </summary>
        public static DateTime LastCertificationDate
        {
            get
            {
                // The fallback used here, LastAgreeDateDefault, is empty like
                // LastCertificationDateDefault, so an unset key takes the MinValue branch.
                string DateString = Preferences.Get(LastCertificationDateKey, LastAgreeDateDefault);
                if (string.IsNullOrEmpty(DateString))
                {
                    // MinValue is also what a stored "1/1/1" decodes to, so a cleared date and one
                    // never set are indistinguishable to callers.
                    return DateTime.MinValue;
                }
                else
                {
                    // The text needs at least three parts; fewer parts throw
                    // IndexOutOfRangeException. A part that fails TryParse is left as 0, and the
                    // DateTime constructor rejects a zero day, month or year with
                    // ArgumentOutOfRangeException.
                    string[] strings = DateString.Split("/");
                    //everything comes back as a string
                    int.TryParse(strings[0], out int day);
                    int.TryParse(strings[1], out int month);
                    int.TryParse(strings[2], out int year);
                    // Example: "1/1/1", written for new DateTime(), gives day 1, month 1 and year
                    // 1, which equals DateTime.MinValue.
                    return new DateTime(year, month, day);
                }
            }

            set
            {
                // The order is day, month, year, the same order the getter reads by index, so the
                // two must change together.
                string DateString = value.Day.ToString() + "/" + value.Month.ToString() + "/" + value.Year.ToString();
                Preferences.Set(LastCertificationDateKey, DateString);
            }
        }
        #endregion LastCertificationDate

        #region LastAgreeDate

        /// <summary>
        /// Works like LastCertificationDate but keeps the time to the second, as six
        /// slash-separated numbers: day/month/year/hour/minute/second.
        /// </summary>
        public static DateTime LastAgreeDate
        {
            get
            {
                // LastAgreeDate = 0 is a special condition - because we can't deserialise a string to DateTime.Null() or DateTime.WhitespaceDate()
                string DateString = Preferences.Get(LastAgreeDateKey, LastAgreeDateDefault);
                if (string.IsNullOrEmpty(DateString))
                {
                    return DateTime.MinValue;
                }
                else
                {
                    string[] strings;
                    // The text needs six parts. A value in the three-part certification form
                    // throws IndexOutOfRangeException at the hour read.
                    strings = DateString.Split("/");
                    //everything comes back as a string
                    int.TryParse(strings[0], out int day);
                    int.TryParse(strings[1], out int month);
                    int.TryParse(strings[2], out int year);
                    int.TryParse(strings[3], out int hour);
                    int.TryParse(strings[4], out int minute);
                    int.TryParse(strings[5], out int second);

                    // An hour, minute or second that fails to parse becomes 0, which is valid.
                    // Only a day, month or year of 0 makes this constructor throw.
                    return new DateTime(year, month, day, hour, minute, second);
                }
            }

            set
            {
                // Example: DateTime.MinValue is written as "1/1/1/0/0/0". Milliseconds are not
                // stored, so a value read back can differ from the one set by less than a second.
                string DateString = value.Day.ToString() + "/" + value.Month.ToString() + "/" + value.Year.ToString()
                                     + "/" + value.Hour.ToString() + "/" + value.Minute.ToString() + "/" + value.Second.ToString();
                Preferences.Set(LastAgreeDateKey, DateString);
            }
        }

        #endregion LastAgreeDate

        #region LastUsedVersion

        public static string LastUsedVersion
        {
            get => Preferences.Get(VersionKey, VersionKeyDefault);

            set => Preferences.Set(VersionKey, value);
        }

        #endregion LastUsedVersion

        #region DontShow

        /// <summary>
        /// Uses the text "false" as its Preferences key, the same text the flag setters in this
        /// class write as their false value. True is stored as "true", and false writes "false"
        /// under that key. The getter follows the same case-insensitive, null-tolerant comparison
        /// as PrintProducer.
        /// </summary>
        public static bool DontShow
        {
            get
            {
                if (Preferences.Get(DontShowKey, DontShowDefault.ToString())?.ToLower() == "true")
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    Preferences.Set(DontShowKey, "true");
                }
                else
                {
                    Preferences.Set(DontShowKey, DontShowKey);
                }
            }
        }

        #endregion DontShow

        #endregion Properties
    }
}
