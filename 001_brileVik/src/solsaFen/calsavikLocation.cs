/*
 * Loads embedded XML data tables through a locked per-file cache and turns the rows under the
 * COUNTRY element of the chosen country into typed lists: regions, wind classes, snow zones, live
 * loads and floor sheets. Each list constructor finds the country element through
 * calsavikCS_Data.Country, filters rows with ForRegion where the list depends on region, and reads
 * attributes with the Str, Dbl, Int and Bool readers, which fall back to a default when an
 * attribute is missing or does not parse. calsavikColl_Lists keeps each built list under a key
 * made of list name, country code and region id, so repeat calls on one instance return the same
 * list object; its static methods build a fresh list on every call. calsavikCS_SnowLoad works out
 * its ground load on demand from the SNOW row of its zone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using solsaFen.Parameters;

namespace solsaFen
{
    /// <summary>Reads the engine's embedded data tables once and keeps them.</summary>
    internal static class calsavikCS_Data
    {
        /// <summary>
        /// Parsed documents keyed by file name, shared by every caller and also used as the lock
        /// object, so once a file has loaded it is reused rather than read from its resource stream
        /// again.
        /// </summary>
        private static readonly Dictionary<string, XDocument> mDocs = new Dictionary<string, XDocument>();

        internal static XDocument Load(string FileName)
        {
            // The lock covers lookup, parse and store, so two threads asking for the same file
            // cannot both parse it; loads of different files also wait on each other. If
            // XDocument.Load throws, nothing is stored and the next call tries again.
            lock (mDocs)
            {
                if (!mDocs.TryGetValue(FileName, out XDocument doc))
                {
                    using (var s = calsavikCS_GlobalProcedures.GetResourceStream(typeof(calsavikCS_Data), FileName))
                        doc = XDocument.Load(s);
                    mDocs[FileName] = doc;
                }
                return doc;
            }
        }

        /// <summary>
        /// Every country other than NewZealand maps to "AUS"; this code is matched against COUNTRY
        /// ID attributes and also forms part of the cache keys in calsavikColl_Lists.
        /// </summary>
        internal static string CountryCode(calsavikEnumCountry Country)
        {
            return Country == calsavikEnumCountry.NewZealand ? "NZ" : "AUS";
        }

        /// <summary>The COUNTRY element of a data file for the country.</summary>
        internal static XElement Country(string FileName, calsavikEnumCountry Country)
        {
            string code = CountryCode(Country);
            // When several COUNTRY elements share the ID the first wins; when none has it the
            // result is null.
            return Load(FileName).Root.Elements("COUNTRY").FirstOrDefault(e => (string)e.Attribute("ID") == code);
        }

        /// <summary>
        /// Casting a missing attribute gives null, so Default is returned only when the attribute
        /// is absent; an attribute that is present but empty gives "".
        /// </summary>
        internal static string Str(XElement e, string Name, string Default = "")
        {
            return (string)e.Attribute(Name) ?? Default;
        }

        /// <summary>
        /// Parsing uses the invariant culture, so "2.5" reads as 2.5 whatever the machine locale; a
        /// missing attribute or text that does not parse returns Default, e.g. VU="abc" gives 0.
        /// </summary>
        internal static double Dbl(XElement e, string Name, double Default = 0)
        {
            string s = (string)e.Attribute(Name);
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : Default;
        }

        /// <summary>
        /// Goes through Dbl and rounds with Math.Round, which rounds halves to even by default:
        /// "2.5" gives 2 and "3.5" gives 4.
        /// </summary>
        internal static int Int(XElement e, string Name, int Default = 0)
        {
            return (int)Math.Round(Dbl(e, Name, Default));
        }

        internal static bool Bool(XElement e, string Name, bool Default = false)
        {
            string s = (string)e.Attribute(Name);
            // Only "1" or "true" in any letter case counts as true; any other value that is
            // present, such as "yes", gives false rather than Default.
            return s == null ? Default : (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>True when a space-separated region list is empty or names the region.</summary>
        internal static bool ForRegion(XElement e, calsavikCS_Region Region)
        {
            string regions = (string)e.Attribute("REGIONS");
            // A row without a REGIONS list applies everywhere, and a null region, a region without
            // an id, or the "All" region accepts every row.
            if (string.IsNullOrWhiteSpace(regions) || Region == null || Region.Id == null || Region.Id.Equals("All", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            // Tokens are compared whole and without regard to case: REGIONS="QLD NT" accepts a
            // region with Id "nt" but not one with Id "N".
            return regions.Split(' ').Any(r => r.Equals(Region.Id, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Id is the value ForRegion looks for in REGIONS lists and the value calsavikColl_Lists puts
    /// into its cache keys; ToString shows it in lists.
    /// </summary>
    public class calsavikCS_Region
    {
        public calsavikCS_Region()
        {
        }

        public calsavikCS_Region(string Id, string Area)
        {
            this.Id = Id;
            this.Area = Area;
        }

        public string Id { get; set; }
        /// <summary>The supplier's area code (NE or SE) of an Australian region.</summary>
        public string Area { get; set; }

        public override string ToString()
        {
            return Id;
        }
    }

    public class calsavikColl_Regions : List<calsavikCS_Region>
    {
        public calsavikColl_Regions()
        {
        }

        /// <summary>The regions of the country; the first is always "All".</summary>
        public calsavikColl_Regions(calsavikEnumCountry Country)
        {
            // Regions follow the document order of the REGION rows; a missing ID or AREA attribute
            // gives "" rather than null.
            XElement c = calsavikCS_Data.Country("LocationData.xml", Country);
            foreach (XElement r in c.Elements("REGION"))
            {
                this.Add(new calsavikCS_Region(calsavikCS_Data.Str(r, "ID"), calsavikCS_Data.Str(r, "AREA")));
            }
        }

        public calsavikCS_Region GetItem(string Id, bool IgnoreCase)
        {
            StringComparison cmp = IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            // The first region with a matching Id is returned; null when none matches.
            return this.FirstOrDefault(r => string.Equals(r.Id, Id, cmp));
        }

        public static string GetQuadatoArea(calsavikCS_Region Region)
        {
            // A null region or one without an Area gives "", so callers always receive a string.
            return Region == null ? "" : (Region.Area ?? "");
        }
    }

    /// <summary>Design settings of one member, built for a country and region.</summary>
    public class calsavikCS_Settings
    {
        public calsavikCS_Settings()
        {
            // Service class 1 and a high-temperature factor of 1.0 mean no reduction; the
            // country-and-region constructor runs this first and then may lower the factor.
            GLTAAServiceClass = 1;
            K6HighTempFactor = 1.0;
        }

        public calsavikCS_Settings(calsavikEnumCountry Country, calsavikCS_Region Region) : this()
        {
            this.Country = Country;
            this.Region = Region;
            // Australian timber in the tropical north loses strength at high temperature (k6).
            if (Country == calsavikEnumCountry.Australia && Region != null && Region.Id != null && (Region.Id.ToUpper().Contains("QLD") || Region.Id.ToUpper().Contains("NT") || Region.Id.ToUpper().Contains("WA")))
            {
                // The test is a substring search on the upper-cased Id, so "qld" and "North QLD"
                // both take 0.9; New Zealand and every other Australian region keep 1.0.
                K6HighTempFactor = 0.9;
            }
        }

        public calsavikEnumCountry Country { get; set; }
        public calsavikCS_Region Region { get; set; }
        public bool GLTAAMode { get; set; }
        public int GLTAAServiceClass { get; set; }
        public calsavikEnum_GLTAAServiceClass GLTAAServiceClassEnum { get; set; }
        public calsavikEnum_GLTAAServiceabilityCriteria GLTAAServiceabilityCriteriaEnum { get; set; }
        public double K6HighTempFactor { get; set; }
    }

    /// <summary>A wind class with its regional ultimate and serviceability wind speeds (m/s).</summary>
    public class calsavikCS_WindClass
    {
        public calsavikCS_WindClass()
        {
        }

        public calsavikCS_WindClass(string Id, double UltimateSpeed, double ServiceSpeed)
        {
            this.Id = Id;
            this.UltimateSpeed = UltimateSpeed;
            this.ServiceSpeed = ServiceSpeed;
        }

        public string Id { get; set; }
        public double UltimateSpeed { get; set; }
        public double ServiceSpeed { get; set; }
        /// <summary>Free-stream wind pressure 0.6 V² at the ultimate speed, kPa.</summary>
        public double UltimatePressure { get { return 0.6 * UltimateSpeed * UltimateSpeed / 1000.0; } }
        /// <summary>
        /// The same 0.6 V² / 1000 conversion at the serviceability speed; e.g. 26 m/s gives 0.6 ×
        /// 676 / 1000 = 0.4056 kPa.
        /// </summary>
        public double ServicePressure { get { return 0.6 * ServiceSpeed * ServiceSpeed / 1000.0; } }

        public override string ToString()
        {
            return Id;
        }
    }

    public class calsavikColl_WindClasses : List<calsavikCS_WindClass>
    {
        public calsavikColl_WindClasses()
        {
        }

        public calsavikColl_WindClasses(calsavikEnumCountry Country, calsavikCS_Region Region)
        {
            XElement c = calsavikCS_Data.Country("LocationData.xml", Country);
            // Only WIND rows whose REGIONS list admits the region are kept, in document order; a
            // missing VU or VS reads as 0.
            foreach (XElement w in c.Elements("WIND").Where(w => calsavikCS_Data.ForRegion(w, Region)))
            {
                this.Add(new calsavikCS_WindClass(calsavikCS_Data.Str(w, "ID"), calsavikCS_Data.Dbl(w, "VU"), calsavikCS_Data.Dbl(w, "VS")));
            }
        }

        /// <summary>The class with the id, or null.</summary>
        public calsavikCS_WindClass GetItem(string Id)
        {
            // The comparison ignores letter case; the first match is returned.
            return this.FirstOrDefault(w => string.Equals(w.Id, Id, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Ground snow load of a snow zone at an altitude. Zone "-" or "" means no snow. SnowString
    /// ("zone|altitude") is what the settings store and the (country, string) constructor reads.
    /// </summary>
    public class calsavikCS_SnowLoad
    {
        public calsavikCS_SnowLoad()
        {
            // A new snow load has zone "-", so HasSnow is false and its load is 0 until a zone is
            // set.
            SnowZone = "-";
        }

        public calsavikCS_SnowLoad(calsavikCS_SnowLoad Copy)
        {
            Country = Copy.Country;
            SnowZone = Copy.SnowZone;
            Altitude = Copy.Altitude;
        }

        public calsavikCS_SnowLoad(calsavikEnumCountry Country, string SnowDetails)
        {
            this.Country = Country;
            // SnowDetails is the SnowString form "zone|altitude": "Z|650" gives zone "Z" and
            // altitude 650. Null is read as "", giving zone "" and altitude 0; an altitude that
            // does not parse leaves alt at 0, and any further parts after a second "|" are
            // ignored.
            string[] parts = (SnowDetails ?? "").Split('|');
            SnowZone = parts[0].Trim();
            int alt = 0;
            if (parts.Length > 1)
            {
                int.TryParse(parts[1], out alt);
            }
            Altitude = alt;
        }

        public calsavikCS_SnowLoad(calsavikEnumCountry Country, string Zone, int Altitude)
        {
            this.Country = Country;
            SnowZone = Zone ?? "";
            this.Altitude = Altitude;
        }

        public calsavikEnumCountry Country { get; set; }
        public string SnowZone { get; set; }
        public int Altitude { get; set; }

        /// <summary>
        /// Null, "" and "-" all mean no snow.
        /// </summary>
        public bool HasSnow { get { return !(string.IsNullOrEmpty(SnowZone) || SnowZone == "-"); } }

        /// <summary>
        /// Round-trips through the (country, string) constructor: zone "-" at altitude 0 gives
        /// "-|0".
        /// </summary>
        public string SnowString { get { return (SnowZone ?? "") + "|" + Altitude.ToString(CultureInfo.InvariantCulture); } }

        /// <summary>
        /// Ground snow load, kPa: BASE up to altitude H0, rising by RATE per 100 m above it
        /// (zone rows of LocationData.xml).
        /// </summary>
        public double Ground_SnowLoad_Strength
        {
            get
            {
                if (!HasSnow)
                {
                    return 0;
                }
                XElement c = calsavikCS_Data.Country("LocationData.xml", Country);
                // The null-conditional operator makes a missing COUNTRY element give 0 instead of
                // an exception; the zone must match exactly, including case, and the first SNOW
                // row with that ZONE is used whatever its REGIONS.
                XElement z = c?.Elements("SNOW").FirstOrDefault(s => calsavikCS_Data.Str(s, "ZONE") == SnowZone);
                if (z == null)
                {
                    return 0;
                }
                double h0 = calsavikCS_Data.Dbl(z, "H0");
                double sg = calsavikCS_Data.Dbl(z, "BASE");
                // Worked example: BASE 1.0, H0 400, RATE 0.5 and Altitude 600 give 1.0 + 0.5 × 200
                // / 100 = 2.0 kPa; at or below H0 the load is BASE alone.
                if (Altitude > h0)
                {
                    sg += calsavikCS_Data.Dbl(z, "RATE") * (Altitude - h0) / 100.0;
                }
                // A negative result is clamped to 0 before rounding to two decimals.
                return Math.Round(Math.Max(0, sg), 2);
            }
        }

        /// <summary>The ground snow load carried on an overhang, Pa (0 when there is none).</summary>
        public int Ground_SnowLoad_Overhang_Strength { get { return (int)Math.Round(Ground_SnowLoad_Strength * 1000.0); } }

        public string ToStringPretty()
        {
            if (!HasSnow)
            {
                return "No snow";
            }
            // The "0.##" format drops trailing zeros, so a load of 2.00 prints as "2".
            return SnowZone + " at " + Altitude.ToString(CultureInfo.InvariantCulture) + " m (" + Ground_SnowLoad_Strength.ToString("0.##", CultureInfo.InvariantCulture) + " kPa)";
        }

        public override string ToString()
        {
            return SnowZone;
        }
    }

    public class calsavikColl_SnowZones : List<calsavikCS_SnowLoad>
    {
        public calsavikColl_SnowZones()
        {
        }

        /// <summary>"-" (no snow) first, then the zones of the region at altitude 0.</summary>
        public calsavikColl_SnowZones(calsavikEnumCountry Country, calsavikCS_Region Region)
        {
            // The no-snow entry comes first, before any data row; zone entries are created at
            // altitude 0.
            this.Add(new calsavikCS_SnowLoad(Country, "-", 0));
            XElement c = calsavikCS_Data.Country("LocationData.xml", Country);
            foreach (XElement z in c.Elements("SNOW").Where(z => calsavikCS_Data.ForRegion(z, Region)))
            {
                this.Add(new calsavikCS_SnowLoad(Country, calsavikCS_Data.Str(z, "ZONE"), 0));
            }
        }
    }

    public class calsavikColl_LiveLoads : List<calsavikCS_LiveLoad>
    {
        public calsavikColl_LiveLoads()
        {
        }

        public calsavikColl_LiveLoads(calsavikEnumCountry Country)
        {
            XElement c = calsavikCS_Data.Country("LocationData.xml", Country);
            foreach (XElement l in c.Elements("LIVELOAD"))
            {
                // Every LIVELOAD row becomes a load of category 0. The constructor takes PsiL
                // before PsiS and Category before PsiC; missing PSIL, PSIS and PSIC read as 0.4,
                // 0.7 and 0.4, the same values the parameterless calsavikCS_LiveLoad constructor
                // sets.
                this.Add(new calsavikCS_LiveLoad(Country, calsavikCS_Data.Dbl(l, "UDL"), calsavikCS_Data.Dbl(l, "POINT"),
                    calsavikCS_Data.Dbl(l, "PSIL", 0.4), calsavikCS_Data.Dbl(l, "PSIS", 0.7), 0, calsavikCS_Data.Dbl(l, "PSIC", 0.4)));
            }
        }

        /// <summary>The display texts of the live loads.</summary>
        public List<string> LiveLoadList()
        {
            // ToStringPretty is a property, not a method; a load of UDL 1.5 and point load 1.8
            // gives "1.5 kPa, 1.8 kN".
            return this.Select(l => l.ToStringPretty).ToList();
        }
    }

    /// <summary>A flooring sheet product with its bending stiffness and mass.</summary>
    public class calsavikCS_FloorSheet
    {
        public enum eUsage
        {
            Residential = 0,
            Commercial
        }

        public string Id { get; set; }
        public string Description { get; set; }
        public eUsage Usage { get; set; }
        public double Thickness { get; set; }
        /// <summary>Bending stiffness per metre width, N·mm²/m.</summary>
        public double EI { get; set; }
        /// <summary>Sheet mass, kg/m².</summary>
        public double Mass { get; set; }
        /// <summary>Largest joist spacing the sheet spans, mm.</summary>
        public int MaxSpacing { get; set; }

        public override string ToString()
        {
            return Description;
        }
    }

    public class calsavikColl_FloorSheets : List<calsavikCS_FloorSheet>
    {
        public calsavikColl_FloorSheets()
        {
        }

        public calsavikColl_FloorSheets(calsavikEnumCountry Country, calsavikCS_FloorSheet.eUsage Usage)
        {
            XElement c = calsavikCS_Data.Country("ProductData.xml", Country);
            foreach (XElement s in c.Elements("FLOORSHEET"))
            {
                var sheet = new calsavikCS_FloorSheet()
                {
                    Id = calsavikCS_Data.Str(s, "ID"),
                    Description = calsavikCS_Data.Str(s, "DESC"),
                    Usage = calsavikCS_Data.Str(s, "USAGE") == "Commercial" ? calsavikCS_FloorSheet.eUsage.Commercial : calsavikCS_FloorSheet.eUsage.Residential,
                    Thickness = calsavikCS_Data.Dbl(s, "T"),
                    EI = calsavikCS_Data.Dbl(s, "EI"),
                    Mass = calsavikCS_Data.Dbl(s, "MASS"),
                    MaxSpacing = calsavikCS_Data.Int(s, "MAXSPACING")
                };
                // Every FLOORSHEET row is parsed, but only those of the requested usage are kept,
                // in document order.
                if (sheet.Usage == Usage)
                {
                    this.Add(sheet);
                }
            }
        }
    }

    /// <summary>Factory of the location and product lists; results are kept per country and region.</summary>
    public class calsavikColl_Lists
    {
        /// <summary>
        /// Built lists by key, stored as object. Callers share the returned objects, so a change
        /// one caller makes to a list is seen by every later caller with the same key.
        /// </summary>
        private readonly Dictionary<string, object> mCache = new Dictionary<string, object>();

        /// <summary>
        /// Make runs inside the lock, so a slow build holds up other lookups on this instance; if
        /// Make throws, nothing is stored. The cast relies on each key prefix belonging to a single
        /// list type, which the Get methods below keep.
        /// </summary>
        private T Cached<T>(string Key, Func<T> Make)
        {
            lock (mCache)
            {
                if (!mCache.TryGetValue(Key, out object o))
                {
                    o = Make();
                    mCache[Key] = o;
                }
                return (T)o;
            }
        }

        private static string Key(string List, calsavikEnumCountry Country, calsavikCS_Region Region = null)
        {
            // E.g. "WIND|AUS|All"; a null region and the region with Id "All" share one key,
            // matching how ForRegion treats both.
            return List + "|" + calsavikCS_Data.CountryCode(Country) + "|" + (Region == null ? "All" : Region.Id);
        }

        public calsavikColl_WindClasses GetWindClassList(calsavikEnumCountry Country, calsavikCS_Region Region)
        {
            return Cached(Key("WIND", Country, Region), () => new calsavikColl_WindClasses(Country, Region));
        }

        public calsavikColl_Brackets GetBracketList(calsavikEnumCountry Country)
        {
            // Brackets do not depend on region, so the key leaves it out and reads "All".
            return Cached(Key("BRACKET", Country), () => new calsavikColl_Brackets(Country));
        }

        public calsavikColl_Sections GetPlyWoodSections(calsavikEnumCountry Country, calsavikCS_Region Region)
        {
            return Cached(Key("PLY", Country, Region), () => calsavikColl_Sections.PlywoodSections(Country, Region));
        }

        public calsavikColl_SnowZones GetSnowZoneList(calsavikEnumCountry Country, calsavikCS_Region Region)
        {
            return Cached(Key("SNOW", Country, Region), () => new calsavikColl_SnowZones(Country, Region));
        }

        public calsavikColl_LiveLoads GetLiveLoadList(calsavikEnumCountry Country)
        {
            return Cached(Key("LIVE", Country), () => new calsavikColl_LiveLoads(Country));
        }

        public calsavikColl_FloorSheets GetFloorSheetList(calsavikEnumCountry Country, calsavikCS_FloorSheet.eUsage Usage)
        {
            // The usage name is joined to the prefix, giving e.g. "SHEETResidential|NZ|All", so
            // each usage has its own cached list.
            return Cached(Key("SHEET" + Usage, Country), () => new calsavikColl_FloorSheets(Country, Usage));
        }

        /// <summary>The description of the country's default trimmer product.</summary>
        public string GetDefaultProduct(calsavikEnumCountry Country)
        {
            // Reads the DEFAULTTRIMMER attribute of the COUNTRY element itself; "" when it is
            // absent.
            return calsavikCS_Data.Str(calsavikCS_Data.Country("ProductData.xml", Country), "DEFAULTTRIMMER");
        }

        /// <summary>
        /// The static helpers below build a new list on every call and do not use the cache.
        /// </summary>
        public static calsavikColl_Regions GetRegions(calsavikEnumCountry Country)
        {
            return new calsavikColl_Regions(Country);
        }

        public static calsavikColl_WindClasses GetWindClasses(calsavikEnumCountry Country, calsavikCS_Region Region)
        {
            return new calsavikColl_WindClasses(Country, Region);
        }

        public static calsavikColl_SnowZones GetSnowZones(calsavikEnumCountry Country, calsavikCS_Region Region)
        {
            return new calsavikColl_SnowZones(Country, Region);
        }
    }
}
