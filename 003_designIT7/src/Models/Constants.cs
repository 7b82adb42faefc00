/*
 * Fixed strings shared across the app. They include project file suffixes, labels for menus,
 * buttons and save targets, section and list-view names, and product names matched against
 * installation notes. They are compile-time constants, so each use is copied into the code that
 * uses it.
 */
namespace designIT7.Models
{
    public static class Constants
    {
        // Project file suffixes: houses ".dit" and commercial ".dcf" (file activation treats
        // ".dcf" as commercial); the save picker also offers ".designcertificate".
        public const string FILENAME_SUFFIX = ".dit";
        public const string FILENAME_SUFFIX_COMMERCIAL = ".dcf";
        public const string MAC_FILENAME_SUFFIX = ".designcertificate";

        /// <summary>
        /// Display texts written in English here, not looked up in AppResources, so
        /// GetResourceString does not translate them.
        /// </summary>
        public const string Add_Member_CurrentProject = "Add to current project";
        public const string Add_Member_NewProject = "Add to new project";
        public const string Back = "Back";
        public const string Cancel = "Cancel";
        public const string EnterAValue = "Enter a value";
        public const string designITPhone_Title = "designIT";

        /// <summary>
        /// Labels for the project screens and for the two things a user can save or view.
        /// </summary>
        public const string Project = "Project";
        public const string Specifier = "Specifier";
        public const string Members = "Members";
        public const string View_Certificate = "Certificate";
        public const string Save_Project = "Save Project";
        public const string SaveAs_Project = "Save Project As";
        public const string The_Project_File = "The project file";
        public const string The_Design_Certificate = "The design certificate";

        /// <summary>
        /// Names of the two design sections, then the two ways a member list can be ordered.
        /// </summary>
        public const string House_details = "Houses";
        public const string Commercial_Floors = "Commercial Floors";
        public const string VIEW_BY_ID = "By number";
        public const string VIEW_BY_GROUP = "By usage";

        // Compared with the upper-cased product of an installation note.
        public const string HYJOIST_FLOOR = "HYJOIST";
        public const string HYJOIST_RAFTERS = "HYJOIST RAFTERS";
        public const string MEYJOIST_FLOOR = "MEYJOIST";
        public const string MEYJOIST_RAFTERS = "MEYJOIST RAFTERS";
        public const string SOLID_LVL = "SOLID LVL";
    }
}
