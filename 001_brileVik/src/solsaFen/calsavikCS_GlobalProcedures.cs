/*
 * Holds process-wide settings and tables and the helpers that read them: the log writer, the
 * client resource folder, replaceable string tables and a per-country cache of installation notes,
 * all behind static properties. Logging, resource-stream opening and string look-up go through
 * these properties, so hosts set them before calling the engine. Every string look-up ends in
 * LookUp, which walks an ordered list of resource tables and returns the first hit.
 * CALSAVIKExternal passes a null analysis into those look-ups, and calsavikCS_Exception carries a
 * " < "-joined trail of the procedures an error passed through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using brileVik.Resources;

namespace solsaFen
{
    /// <summary>
    /// Process-wide state shared by every calsavikCS_Analysis: the last analysis built or moved
    /// decides it for all.
    /// </summary>
    public static class designITLists
    {
        /// <summary>
        /// Created once when the type initialises; VARIOUSLISTS only returns it, and nothing shown
        /// replaces it.
        /// </summary>
        private static calsavikColl_Lists mVariousLists = new calsavikColl_Lists();
        /// <summary>
        /// Cache of installation notes keyed by country. The dictionary itself serves as the lock
        /// object for filling it.
        /// </summary>
        private static Dictionary<calsavikEnumCountry, calsavikColl_InstallNotes> mInstallNotes = new Dictionary<calsavikEnumCountry, calsavikColl_InstallNotes>();

        /// <summary>
        /// When null, AddToLog writes nothing. All callers share the one writer, and each write
        /// locks on it.
        /// </summary>
        public static StreamWriter LOGWRITER { get; set; }
        public static calsavikEnumSystem CallingSystem { get; set; }
        public static calsavikEnumDevice CallingDevice { get; set; }
        public static calsavikCS_CustomFileData CustomFileData { get; set; }
        public static DirectoryInfo CLIENTRESOURCEFOLDER { get; set; }
        public static ResourceManager STRINGSFORDCERT { get; set; }
        public static ResourceManager STRINGSFORALL { get; set; }
        public static calsavikColl_Lists VARIOUSLISTS { get { return mVariousLists; } }

        /// <summary>Loads the country's installation notes once; later calls keep the loaded set.</summary>
        public static void SETALLINSTALLATIONNOTES(calsavikEnumCountry Country)
        {
            // The lock lets two threads asking for the same country build only one collection and
            // keeps the dictionary from being changed by two threads at once.
            lock (mInstallNotes)
            {
                if (!mInstallNotes.ContainsKey(Country))
                {
                    mInstallNotes[Country] = new calsavikColl_InstallNotes(false, Country);
                }
            }
        }

        public static calsavikColl_InstallNotes ALLINSTALLATIONNOTES(calsavikEnumCountry Country)
        {
            SETALLINSTALLATIONNOTES(Country);
            // SETALLINSTALLATIONNOTES has just added the key if it was absent, so this indexer
            // finds it.
            return mInstallNotes[Country];
        }
    }

    public static class calsavikCS_GlobalProcedures
    {
        public static void AddToLog(string Procedure, string Step, string Detail)
        {
            // Taken into a local so the null check and the lock apply to the same writer, even if
            // LOGWRITER is reassigned meanwhile.
            StreamWriter w = designITLists.LOGWRITER;
            if (w == null)
            {
                return;
            }
            // Any failure to write is swallowed, so logging never stops the procedure that is
            // logging.
            try
            {
                lock (w)
                {
                    // The line has tab-separated fields: local time in the sortable "s" pattern,
                    // then procedure, step and detail. Flushing after each line puts it in the
                    // file right away.
                    w.WriteLine(DateTime.Now.ToString("s") + "\t" + Procedure + "\t" + Step + "\t" + Detail);
                    w.Flush();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens an embedded data file of the owner's assembly; the manifest name is matched on its
        /// ending, so the folder the file sits in does not matter.
        /// </summary>
        public static Stream GetResourceStream(object Owner, string FileName)
        {
            // Owner may be a Type, for callers with no instance, or any object; the assembly that
            // defines it is searched.
            Assembly asm = (Owner as Type ?? Owner.GetType()).GetTypeInfo().Assembly;
            // For example, "Data.xml" matches "brileVik.Resources.Data.xml" but not "MyData.xml",
            // because of the leading dot. When several names match, the first in manifest order
            // wins.
            string name = asm.GetManifestResourceNames().FirstOrDefault(n => n.Equals(FileName, StringComparison.OrdinalIgnoreCase) || n.EndsWith("." + FileName, StringComparison.OrdinalIgnoreCase));
            if (name == null)
            {
                // A missing resource throws instead of returning null.
                throw new calsavikCS_Exception("Resource " + FileName + " not found", "GetResourceStream");
            }
            return asm.GetManifestResourceStream(name);
        }

        /// <summary>Opens the same-named file in the client resource folder.</summary>
        public static Stream GetClientResourceStream(object Owner, string FileName)
        {
            DirectoryInfo dir = designITLists.CLIENTRESOURCEFOLDER;
            if (dir == null)
            {
                throw new calsavikCS_Exception("No client resource folder", "GetClientResourceStream");
            }
            // File.OpenRead throws if the file is not in the folder.
            return File.OpenRead(Path.Combine(dir.FullName, FileName));
        }

        public static string GetStringForContext(calsavikEnumUserContext UserContext, calsavikCS_Analysis Analysis, string Key)
        {
            // Look-up order is: the NZ context table (null, and so skipped, for other countries),
            // then the user-context table, then the country table, then the general Strings table.
            // A null analysis counts as Australia.
            return LookUp(Key, CountryContextTable(Analysis == null ? calsavikEnumCountry.Australia : Analysis.Country), ContextTable(UserContext),
                          CountryTable(Analysis == null ? calsavikEnumCountry.Australia : Analysis.Country), Strings.ResourceManager);
        }

        public static string GetStringForCountry(calsavikEnumCountry Country, calsavikCS_Analysis Analysis, string Key)
        {
            // The country table is tried before the general strings.
            return LookUp(Key, CountryTable(Country), Strings.ResourceManager);
        }

        public static string GetDCertString(string Key)
        {
            // A host-supplied table in STRINGSFORDCERT replaces the built-in DesignCert table.
            return LookUp(Key, designITLists.STRINGSFORDCERT ?? DesignCert.ResourceManager);
        }

        internal static string GetStringForAll(string Key)
        {
            return LookUp(Key, designITLists.STRINGSFORALL ?? StringsForAll.ResourceManager);
        }

        internal static ResourceManager ContextTable(calsavikEnumUserContext UserContext)
        {
            // NTT gets its own table; every other context uses the read-only table.
            return UserContext == calsavikEnumUserContext.NTT ? ContextNTT.ResourceManager : ContextReadOnly.ResourceManager;
        }

        internal static ResourceManager CountryContextTable(calsavikEnumCountry Country)
        {
            // Only New Zealand has a country-context table. The null for other countries is
            // skipped by LookUp.
            return Country == calsavikEnumCountry.NewZealand ? ContextNZ.ResourceManager : null;
        }

        internal static ResourceManager CountryTable(calsavikEnumCountry Country)
        {
            return Country == calsavikEnumCountry.NewZealand ? StringsNZ.ResourceManager : StringsAUS.ResourceManager;
        }

        /// <summary>The first table holding the key wins; a key held by none gives null.</summary>
        internal static string LookUp(string Key, params ResourceManager[] Tables)
        {
            // Tables are tried in argument order, so an earlier table overrides a later one for
            // the same key.
            foreach (ResourceManager rm in Tables)
            {
                if (rm == null)
                {
                    continue;
                }
                // ResourceManager.GetString returns null for a key the table lacks, so the loop
                // goes on to the next table.
                string s = rm.GetString(Key);
                if (s != null)
                {
                    return s;
                }
            }
            return null;
        }
    }

    /// <summary>String look-ups for the UI that need no analysis.</summary>
    public static class CALSAVIKExternal
    {
        public static string GetStringForContext(calsavikEnumUserContext UserContext, string Key)
        {
            // With no analysis, context strings come from the Australian tables.
            return calsavikCS_GlobalProcedures.GetStringForContext(UserContext, null, Key);
        }

        public static string GetStringForCountry(calsavikEnumCountry Country, string Key)
        {
            return calsavikCS_GlobalProcedures.GetStringForCountry(Country, null, Key);
        }

        public static string GetStringForAll(string Key)
        {
            return calsavikCS_GlobalProcedures.GetStringForAll(Key);
        }
    }

    /// <summary>Engine exception carrying the trace of the procedures it passed through.</summary>
    public class calsavikCS_Exception : Exception
    {
        /// <summary>
        /// The first entry is the procedure that raised the error; AddTrace appends each procedure
        /// it passes out through.
        /// </summary>
        private List<string> mTrace = new List<string>();

        public calsavikCS_Exception(string Message, string Procedure) : base(Message)
        {
            mTrace.Add(Procedure);
        }

        /// <summary>
        /// A null inner exception gives an empty message.
        /// </summary>
        public calsavikCS_Exception(Exception Inner, string Procedure) : base(Inner == null ? "" : Inner.Message, Inner)
        {
            mTrace.Add(Procedure);
        }

        /// <summary>
        /// For example, an error raised in "BuildModel" and then passed through AddTrace("Analyse")
        /// reads "BuildModel &lt; Analyse".
        /// </summary>
        public string Trace { get { return string.Join(" < ", mTrace); } }

        public calsavikCS_Exception AddTrace(string Procedure)
        {
            mTrace.Add(Procedure);
            // Returns the same instance, so a catch block can write throw ex.AddTrace(name).
            return this;
        }
    }

    /// <summary>Where the client's own data files are and whether to read them.</summary>
    public class calsavikCS_CustomFileData
    {
        public calsavikCS_CustomFileData()
        {
            // ClientList starts empty rather than null.
            ClientList = new List<string>();
        }

        public string CustomFilesPath { get; set; }
        public List<string> ClientList { get; set; }
        public bool Force { get; set; }
    }

    public class ScreenMesageEventArgs : EventArgs
    {
        public ScreenMesageEventArgs(string Message)
        {
            this.Message = Message;
        }

        public string Message { get; private set; }
    }
}
