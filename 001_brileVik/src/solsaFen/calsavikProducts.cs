/*
 * Builds the product catalogue from the embedded ProductData.xml: calsavikColl_Products takes the
 * PRODUCT rows of the country that admit the region, each calsavikCS_Product reads its grade
 * properties, user-choice lists, carbon factors and SECTION rows, and calsavikCS_Section.FromData
 * derives solid or I-joist section properties from depth and breadth unless the data supplies
 * them. GetClientProducts can then read a client ProductData.xml and add its rows, a client
 * product replacing any earlier product with the same id. Plywood sheets and brackets are read
 * from the same file as separate lists, and bracket lookups match a member's kind, width and
 * depth. calsavikCS_ProductAndSection ties a chosen product, section and ply count together for
 * display and copying.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using brileVik;
using Newtonsoft.Json;
using solsaFen.Members;

namespace solsaFen
{
    /// <summary>Elastic modulus of a product along (X) and across (Y) the grain, MPa.</summary>
    public class calsavikCS_Modulus
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>
    /// A product with its grade properties (MPa, kg/m³), bearing minima, user choices, carbon
    /// factors and its sections.
    /// </summary>
    public partial class calsavikCS_Product
    {
        /// <summary>The old spelling of "no user choice".</summary>
        public static class userselectionoption
        {
            /// <summary>
            /// nochoice is another name for eUserSelectionOption.None.
            /// </summary>
            public const eUserSelectionOption nochoice = eUserSelectionOption.None;
        }

        /// <summary>
        /// Collections start empty rather than null, CarbonFactors keys compare without regard to
        /// case, and a product is visible and shown in menus until its data says otherwise.
        /// </summary>
        public calsavikCS_Product()
        {
            E = new calsavikCS_Modulus();
            FullSizeList = new calsavikColl_Sections();
            Durabilities = new List<string>();
            SDGroupList = new List<string>();
            TDList = new List<int>();
            CarbonFactors = new Dictionary<string, double[]>(StringComparer.OrdinalIgnoreCase);
            Visible = true;
            DisplayInMenu = true;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so E and the lists exist before the rows
        /// below fill them.
        /// </summary>
        internal calsavikCS_Product(XElement p) : this()
        {
            ProductId = calsavikCS_Data.Str(p, "ID");
            // DESC and GROUP fall back to the product id when absent.
            ProductDescription = calsavikCS_Data.Str(p, "DESC", ProductId);
            GroupId = calsavikCS_Data.Str(p, "GROUP", ProductId);
            MenuGroup = calsavikCS_Data.Str(p, "MENU");
            // Enum.Parse is case-sensitive and throws on an XS or MAT value that names no member;
            // absent attributes read as Solid and Timber.
            CrossSection = (calsavikEnumCrossSection)Enum.Parse(typeof(calsavikEnumCrossSection), calsavikCS_Data.Str(p, "XS", "Solid"));
            MaterialCategory = (calsavikEnumMaterialCategory)Enum.Parse(typeof(calsavikEnumMaterialCategory), calsavikCS_Data.Str(p, "MAT", "Timber"));
            Glulam = calsavikCS_Data.Bool(p, "GLULAM");
            PrecamberRadius = calsavikCS_Data.Int(p, "PRECAMBER");
            // Absent bearing minima default to 30 (end) and 45 (intermediate).
            MinimumEndBearing = calsavikCS_Data.Int(p, "MINEND", 30);
            MinimumIntBearing = calsavikCS_Data.Int(p, "MININT", 45);
            Use_as_Outrigger = calsavikCS_Data.Bool(p, "OUTRIGGER");
            OutRiggerExclude = calsavikCS_Data.Str(p, "OUTRIGGEREXCLUDE");
            AllowSpecification = calsavikCS_Data.Bool(p, "SPECIFY", true);
            Visible = calsavikCS_Data.Bool(p, "VISIBLE", true);
            DisplayInMenu = calsavikCS_Data.Bool(p, "INMENU", true);
            UseIn = calsavikCS_Data.Str(p, "USEIN");
            IsCALSAVIKProduct = calsavikCS_Data.Bool(p, "OWN");
            E.X = calsavikCS_Data.Dbl(p, "E");
            // EY and G default to fractions of E, so E must be read first: E 10000 with no EY or G
            // gives EY 333.33 and G 666.67.
            E.Y = calsavikCS_Data.Dbl(p, "EY", E.X / 30.0);
            G = calsavikCS_Data.Dbl(p, "G", E.X / 15.0);
            Fb = calsavikCS_Data.Dbl(p, "FB");
            Ft = calsavikCS_Data.Dbl(p, "FT");
            Fc = calsavikCS_Data.Dbl(p, "FC");
            Fs = calsavikCS_Data.Dbl(p, "FS");
            Fp = calsavikCS_Data.Dbl(p, "FP");
            // An absent DENSITY reads as 500 and an absent PHI as 0.9.
            Density = calsavikCS_Data.Dbl(p, "DENSITY", 500);
            Phi = calsavikCS_Data.Dbl(p, "PHI", 0.9);
            JointGroup = calsavikCS_Data.Str(p, "JD");
            // Without a DURABILITY attribute the product has the single durability "Untreated";
            // each entry is trimmed.
            foreach (string s in calsavikCS_Data.Str(p, "DURABILITY", "Untreated").Split(','))
            {
                Durabilities.Add(s.Trim());
            }
            foreach (string s in calsavikCS_Data.Str(p, "SDGROUPS").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                SDGroupList.Add(s.Trim());
            }
            foreach (string s in calsavikCS_Data.Str(p, "TDLIST").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                // int.Parse allows spaces around a number but throws FormatException on an entry
                // that is not an integer.
                TDList.Add(int.Parse(s));
            }
            UserSelectsSD = SDGroupList.Count > 0;
            UserSelectsTD = TDList.Count > 0;
            // The first list entry becomes both default and selection; with empty lists the SD
            // default is "" and the TD default 0.
            SDGroupDefault = SDGroupList.FirstOrDefault() ?? "";
            SDGroupSelected = SDGroupDefault;
            TDDefault = TDList.FirstOrDefault();
            TDSelected = TDDefault;
            // SD and TD lists give Both, SD alone SDGroup, TD alone Treatment; with neither, a
            // true SIZES attribute gives Sections and anything else None.
            UserSelectionOption = UserSelectsSD ? (UserSelectsTD ? eUserSelectionOption.Both : eUserSelectionOption.SDGroup) : (UserSelectsTD ? eUserSelectionOption.Treatment : calsavikCS_Data.Bool(p, "SIZES") ? eUserSelectionOption.Sections : eUserSelectionOption.None);
            foreach (XElement g in p.Elements("GWP"))
            {
                // Index 0 holds the fossil value and 1 the biogenic; a later GWP row with the same
                // TREATMENT, in any case, overwrites an earlier one.
                CarbonFactors[calsavikCS_Data.Str(g, "TREATMENT")] = new double[] { calsavikCS_Data.Dbl(g, "FOSSIL"), calsavikCS_Data.Dbl(g, "BIOGENIC") };
            }
            foreach (XElement s in p.Elements("SECTION"))
            {
                // Sections are read last because FromData uses this product's CrossSection, Phi,
                // Fb, Fs and E.X to derive I-joist values.
                FullSizeList.Add(calsavikCS_Section.FromData(this, s));
            }
        }

        public string ProductId { get; set; }
        public string ProductDescription { get; set; }
        public string GroupId { get; set; }
        public string MenuGroup { get; set; }
        public calsavikEnumCrossSection CrossSection { get; set; }
        public calsavikEnumMaterialCategory MaterialCategory { get; set; }
        public bool Glulam { get; set; }
        public int PrecamberRadius { get; set; }
        public int MinimumEndBearing { get; set; }
        public int MinimumIntBearing { get; set; }
        public bool Use_as_Outrigger { get; set; }
        /// <summary>Comma-separated breadths that cannot be an outrigger.</summary>
        public string OutRiggerExclude { get; set; }
        public bool AllowSpecification { get; set; }
        public bool Visible { get; set; }
        public bool DisplayInMenu { get; set; }
        /// <summary>Comma-separated screen ids the product is offered in (empty: all).</summary>
        public string UseIn { get; set; }
        public bool IsCALSAVIKProduct { get; set; }
        /// <summary>The client the product was read for (empty for the standard products).</summary>
        public string ForClient { get; set; }
        public calsavikCS_Modulus E { get; set; }
        /// <summary>Modulus of rigidity, MPa.</summary>
        public double G { get; set; }
        /// <summary>Characteristic strengths in bending, tension, compression, shear and bearing, MPa.</summary>
        public double Fb { get; set; }
        public double Ft { get; set; }
        public double Fc { get; set; }
        public double Fs { get; set; }
        public double Fp { get; set; }
        /// <summary>Density for self-weight, kg/m³.</summary>
        public double Density { get; set; }
        /// <summary>Capacity factor of the product's category.</summary>
        public double Phi { get; set; }
        public string JointGroup { get; set; }
        public List<string> Durabilities { get; set; }
        public List<string> SDGroupList { get; set; }
        public string SDGroupDefault { get; set; }
        public string SDGroupSelected { get; set; }
        public List<int> TDList { get; set; }
        public int TDDefault { get; set; }
        public int TDSelected { get; set; }
        public bool UserSelectsSD { get; set; }
        public bool UserSelectsTD { get; set; }
        public eUserSelectionOption UserSelectionOption { get; set; }
        /// <summary>Per treatment: fossil and biogenic GWP, kg CO2e per m³.</summary>
        public Dictionary<string, double[]> CarbonFactors { get; set; }
        public calsavikColl_Sections FullSizeList { get; set; }

        public bool IsGlulam()
        {
            return Glulam;
        }

        /// <summary>The sections used for calculation.</summary>
        public calsavikColl_Sections SizeList()
        {
            var list = new calsavikColl_Sections();
            // Sections whose CALC flag is false stay in FullSizeList for lookup but are left out
            // here; the result is a new list, so changing it leaves FullSizeList alone.
            list.AddRange(FullSizeList.Where(s => s.UseForCalculation));
            return list;
        }

        /// <summary>The section with the id or display name, or null.</summary>
        public calsavikCS_Section GetSection(string IdOrName)
        {
            // The whole list is searched by id before any display name is tried, so an id match
            // wins over another section whose name is the same text.
            return FullSizeList.FirstOrDefault(s => string.Equals(s.Id, IdOrName, StringComparison.OrdinalIgnoreCase))
                ?? FullSizeList.FirstOrDefault(s => string.Equals(s.DisplayName, IdOrName, StringComparison.OrdinalIgnoreCase));
        }

        public string ToUpper()
        {
            return (ProductId ?? "").ToUpper();
        }

        public override string ToString()
        {
            return ProductDescription;
        }
    }

    /// <summary>
    /// A section of a product. Dimensions are mm; Area mm², Ixx mm⁴, Zxx mm³ for one ply.
    /// </summary>
    public class calsavikCS_Section
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string ProductId { get; set; }
        public float DepthDisplay { get; set; }
        public float BreadthDisplay { get; set; }
        /// <summary>Breadth that carries load (the flange width of an I-beam).</summary>
        public float BreadthEffective { get; set; }
        public bool UseForCalculation { get; set; }
        public double Area { get; set; }
        public double Ixx { get; set; }
        public double Zxx { get; set; }

        /// <summary>Timber volume per metre of length, m³.</summary>
        public double TotalM3()
        {
            // Dividing mm² by 10⁶ gives m², which over one metre of length is m³: a 240 × 45
            // section has 10800 mm², giving 0.0108 m³.
            return Area / 1.0e6;
        }

        internal static calsavikCS_Section FromData(calsavikCS_Product Product, XElement s)
        {
            calsavikCS_Section sect;
            // A missing D or B reads as 0.
            float d = (float)calsavikCS_Data.Dbl(s, "D");
            float b = (float)calsavikCS_Data.Dbl(s, "B");
            if (Product.CrossSection == calsavikEnumCrossSection.IBeam)
            {
                var ib = new calsavikCS_IbeamSection();
                ib.FlangeDepth = (float)calsavikCS_Data.Dbl(s, "TF");
                ib.WebThickness = (float)calsavikCS_Data.Dbl(s, "TW");
                // Without MAXHOLE the hole limit is d − 2·TF − 6: d 300 and TF 38 give 218.
                ib.MaximumHoleHeight = (float)calsavikCS_Data.Dbl(s, "MAXHOLE", d - 2 * ib.FlangeDepth - 2 * 3);
                double hw = d - 2 * ib.FlangeDepth;
                // hw is the web height between the flanges. With d 300, b 90, TF 38 and TW 10, hw
                // is 224 and Area is 2 × 90 × 38 + 224 × 10 = 9080 mm².
                ib.Area = 2 * b * ib.FlangeDepth + hw * ib.WebThickness;
                // The full b × d rectangle less the two spaces beside the web, which together are
                // (b − TW) wide and hw high.
                ib.Ixx = (b * Math.Pow(d, 3) - (b - ib.WebThickness) * Math.Pow(hw, 3)) / 12.0;
                ib.Zxx = ib.Ixx / (d / 2.0);
                // φ·Fb·Zxx is in N·mm, so dividing by 10⁶ gives kN·m; below, φ·Fs·hw·TW in N is
                // divided by 1000 for kN, and E·Ixx in N·mm² by 10⁹ for kN·m². Values in MCAP,
                // VCAP or EI take the place of these.
                ib.MomentCapacity = calsavikCS_Data.Dbl(s, "MCAP", Product.Phi * Product.Fb * ib.Zxx / 1.0e6);
                ib.ShearCapacity = calsavikCS_Data.Dbl(s, "VCAP", Product.Phi * Product.Fs * hw * ib.WebThickness / 1000.0);
                ib.EI = calsavikCS_Data.Dbl(s, "EI", Product.E.X * ib.Ixx / 1.0e9);
                foreach (XElement c in s.Elements("BEARING"))
                {
                    // L is stored as a decimal. A TYPE of exactly "End" goes to the end
                    // capacities; any other TYPE, or none, goes to the intermediate ones.
                    var cap = new calsavikIBeamCapacity((decimal)calsavikCS_Data.Dbl(c, "L"), calsavikCS_Data.Dbl(c, "NS"), calsavikCS_Data.Dbl(c, "WS"));
                    if (calsavikCS_Data.Str(c, "TYPE") == "End")
                    {
                        ib.Capacities.EndCapacities.Add(cap);
                    }
                    else
                    {
                        ib.Capacities.IntermediateCapacities.Add(cap);
                    }
                }
                // For an I-joist the effective breadth is the full flange breadth b.
                ib.BreadthEffective = b;
                sect = ib;
            }
            else
            {
                sect = new calsavikCS_SolidSection();
                sect.Area = d * b;
                // Solid rectangle: a 240 × 45 section gives Ixx = 45 × 240³ / 12 = 51,840,000 mm⁴
                // and Zxx = 45 × 240² / 6 = 432,000 mm³.
                sect.Ixx = b * Math.Pow(d, 3) / 12.0;
                sect.Zxx = b * d * d / 6.0;
                sect.BreadthEffective = b;
            }
            sect.ProductId = Product.ProductId;
            sect.DepthDisplay = d;
            sect.BreadthDisplay = b;
            // Without an ID the id is depth then breadth, e.g. "240 x 45"; the display name
            // defaults to the id and CALC to true.
            sect.Id = calsavikCS_Data.Str(s, "ID", d + " x " + b);
            sect.DisplayName = calsavikCS_Data.Str(s, "NAME", sect.Id);
            sect.UseForCalculation = calsavikCS_Data.Bool(s, "CALC", true);
            return sect;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>
    /// The type alone marks a section as solid; SolidItem relies on it.
    /// </summary>
    public class calsavikCS_SolidSection : calsavikCS_Section
    {
    }

    /// <summary>An I-joist section with its published stiffness (kN·m²) and capacities (kN·m, kN).</summary>
    public class calsavikCS_IbeamSection : calsavikCS_Section
    {
        public calsavikCS_IbeamSection()
        {
            // Capacities is created here so FromData can add bearing rows straight away.
            Capacities = new calsavikIBeamCapacities();
        }

        public float FlangeDepth { get; set; }
        public float WebThickness { get; set; }
        public float MaximumHoleHeight { get; set; }
        public double EI { get; set; }
        public double MomentCapacity { get; set; }
        public double ShearCapacity { get; set; }
        public calsavikIBeamCapacities Capacities { get; set; }
    }

    /// <summary>A plywood sheet; IX is the second moment of area per metre width, mm⁴/m.</summary>
    public class calsavikCS_PlywoodSection : calsavikCS_Section
    {
        public string PlyName { get; set; }
        public float Thickness { get; set; }
        public double IX { get; set; }
    }

    public class calsavikColl_Sections : List<calsavikCS_Section>
    {
        internal static calsavikColl_Sections PlywoodSections(calsavikEnumCountry Country, calsavikCS_Region Region)
        {
            var list = new calsavikColl_Sections();
            XElement c = calsavikCS_Data.Country("ProductData.xml", Country);
            // Only PLYWOOD rows admitted by the region are read, in document order.
            foreach (XElement p in c.Elements("PLYWOOD").Where(p => calsavikCS_Data.ForRegion(p, Region)))
            {
                float t = (float)calsavikCS_Data.Dbl(p, "T");
                list.Add(new calsavikCS_PlywoodSection()
                {
                    Id = t + " mm",
                    DisplayName = t + " mm " + calsavikCS_Data.Str(p, "NAME"),
                    PlyName = calsavikCS_Data.Str(p, "NAME"),
                    ProductId = calsavikCS_Data.Str(p, "PRODUCT"),
                    Thickness = t,
                    DepthDisplay = t,
                    BreadthDisplay = 1000,
                    BreadthEffective = 1000,
                    Area = 1000 * t,
                    IX = calsavikCS_Data.Dbl(p, "IX", 1000.0 * Math.Pow(t, 3) / 12.0),
                    Ixx = 1000.0 * Math.Pow(t, 3) / 12.0,
                    Zxx = 1000.0 * t * t / 6.0,
                    UseForCalculation = true
                });
            }
            return list;
        }

        public calsavikCS_Section Item(string Id, bool IgnoreCase)
        {
            StringComparison cmp = IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            // Searches by id across the whole list first and by display name only when no id
            // matches; null when neither does.
            return this.FirstOrDefault(s => string.Equals(s.Id, Id, cmp)) ?? this.FirstOrDefault(s => string.Equals(s.DisplayName, Id, cmp));
        }

        public calsavikCS_Section SolidItem(string Id, bool IgnoreCase)
        {
            // The as cast gives null when the section found is of the other kind; no later match
            // is tried.
            return Item(Id, IgnoreCase) as calsavikCS_SolidSection;
        }

        public calsavikCS_IbeamSection IBeamItem(string Id, bool IgnoreCase)
        {
            return Item(Id, IgnoreCase) as calsavikCS_IbeamSection;
        }

        /// <summary>
        /// Steps to the next deeper section of the same breadth. Depth and Breadth are in and out;
        /// Index gives the list position found. False when there is no deeper size.
        /// </summary>
        public bool GetNextDepthSize(ref int Depth, ref int Breadth, ref int Index)
        {
            int d = Depth;
            int b = Breadth;
            // Keeps each section's position in this list, then takes the shallowest section of the
            // same rounded breadth that is strictly deeper than Depth; OrderBy is stable, so at
            // equal depth the earlier section wins.
            var next = this.Select((s, i) => new { s, i })
                           .Where(x => (int)Math.Round(x.s.BreadthDisplay) == b && x.s.DepthDisplay > d)
                           .OrderBy(x => x.s.DepthDisplay).FirstOrDefault();
            if (next == null)
            {
                // Depth, Breadth and Index are left unchanged when no deeper size exists.
                return false;
            }
            Depth = (int)Math.Round(next.s.DepthDisplay);
            Breadth = (int)Math.Round(next.s.BreadthDisplay);
            // Example: sections 190 × 45, 240 × 45 and 290 × 45 in that order, with Depth 190 and
            // Breadth 45, give Depth 240 and Index 1.
            Index = next.i;
            return true;
        }
    }

    public class calsavikColl_Products : List<calsavikCS_Product>
    {
        /// <summary>
        /// Country and region are kept so GetClientProducts reads the same country and applies the
        /// same region filter.
        /// </summary>
        private calsavikEnumCountry mCountry;
        private calsavikCS_Region mRegion;

        public calsavikColl_Products()
        {
        }

        public calsavikColl_Products(calsavikEnumCountry Country, calsavikCS_Region Region)
        {
            mCountry = Country;
            mRegion = Region;
            // Standard products are marked with client "".
            AddFrom(calsavikCS_Data.Country("ProductData.xml", Country), "");
        }

        private void AddFrom(XElement Country, string Client)
        {
            // A country with no COUNTRY element adds nothing.
            if (Country == null)
            {
                return;
            }
            foreach (XElement p in Country.Elements("PRODUCT").Where(p => calsavikCS_Data.ForRegion(p, mRegion)))
            {
                var prod = new calsavikCS_Product(p) { ForClient = Client };
                // A client's product of the same id replaces the standard one.
                this.RemoveAll(x => string.Equals(x.ProductId, prod.ProductId, StringComparison.OrdinalIgnoreCase));
                // The replacement is appended, so a replaced product moves to the end of the list.
                this.Add(prod);
            }
        }

        /// <summary>
        /// Adds the products of ProductData.xml in the client folder (same layout as the embedded
        /// file) for each client in the custom file data, or for the folder itself when forced.
        /// </summary>
        public void GetClientProducts()
        {
            calsavikCS_CustomFileData cfd = designITLists.CustomFileData;
            if (cfd == null)
            {
                return;
            }
            // Nothing is read unless the custom data names at least one client or sets Force.
            if (!(cfd.ClientList != null && cfd.ClientList.Count > 0 || cfd.Force))
            {
                return;
            }
            XDocument doc;
            // The client file is read afresh on each call, outside the calsavikCS_Data cache.
            using (Stream s = calsavikCS_GlobalProcedures.GetClientResourceStream(this, "ProductData.xml"))
                doc = XDocument.Load(s);
            string code = calsavikCS_Data.CountryCode(mCountry);
            foreach (XElement c in doc.Root.Elements("COUNTRY").Where(e => (string)e.Attribute("ID") == code))
            {
                string client = calsavikCS_Data.Str(c, "CLIENT");
                // With Force every COUNTRY element of the code is added whatever its CLIENT, and
                // ClientList is not consulted; otherwise CLIENT must match a listed client,
                // ignoring case. Later elements replace earlier products of the same id.
                if (cfd.Force || cfd.ClientList.Any(x => string.Equals(x, client, StringComparison.OrdinalIgnoreCase)))
                {
                    AddFrom(c, client);
                }
            }
        }

        public calsavikCS_Product Item(string Id, bool IgnoreCase)
        {
            StringComparison cmp = IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            // Null when no product has the id.
            return this.FirstOrDefault(p => string.Equals(p.ProductId, Id, cmp));
        }

        public calsavikCS_Product ItemByDescription(string Description)
        {
            return this.FirstOrDefault(p => string.Equals(p.ProductDescription, Description, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>By id first, then by description; VisibleOnly skips hidden products.</summary>
        public calsavikCS_Product ItemByIDorDescription(string IdOrDescription, bool IgnoreCase, bool VisibleOnly)
        {
            StringComparison cmp = IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            // Hidden products are dropped before both searches, so a hidden product's id cannot
            // shadow a visible product matched by description.
            var list = this.Where(p => !VisibleOnly || p.Visible).ToList();
            return list.FirstOrDefault(p => string.Equals(p.ProductId, IdOrDescription, cmp))
                ?? list.FirstOrDefault(p => string.Equals(p.ProductDescription, IdOrDescription, cmp));
        }

        /// <summary>The menu products a user can set preferences for (switched off or not), in menu order.</summary>
        public IEnumerable<calsavikCS_Product> ProductsForPreferences()
        {
            // Visible is not checked here; a null MenuGroup sorts as "", and the stable sort keeps
            // list order within a group.
            return this.Where(p => p.DisplayInMenu).OrderBy(p => p.MenuGroup ?? "");
        }
    }

    /// <summary>A product, section and number of plies as designed.</summary>
    public class calsavikCS_ProductAndSection
    {
        public calsavikCS_ProductAndSection()
        {
            // One ply by default; Product and Section stay null until set.
            NumSections = 1;
        }

        public calsavikCS_ProductAndSection(calsavikEnumCountry Country, calsavikCS_Region Region, int NumSections, calsavikCS_Product Product, calsavikCS_Section Section)
        {
            // The full constructor rejects a null product or section with calsavikCS_Exception
            // before setting anything.
            if (Product == null)
            {
                throw new calsavikCS_Exception("Product cannot be empty", "calsavikCS_ProductAndSection");
            }
            if (Section == null)
            {
                throw new calsavikCS_Exception("Section cannot be empty", "calsavikCS_ProductAndSection");
            }
            this.Country = Country;
            this.Region = Region;
            this.NumSections = NumSections;
            this.Product = Product;
            this.Section = Section;
        }

        public calsavikEnumCountry Country { get; set; }
        public calsavikCS_Region Region { get; set; }
        public int NumSections { get; set; }
        public calsavikCS_Product Product { get; set; }
        public calsavikCS_Section Section { get; set; }

        /// <summary>
        /// SectionId is derived from Section, so it is left out of JSON output.
        /// </summary>
        [JsonIgnore]
        public string SectionId { get { return Section == null ? "" : Section.Id; } }

        public calsavikCS_ProductAndSection Clone()
        {
            // MemberwiseClone is shallow: the copy shares the same Product, Section and Region
            // objects.
            return (calsavikCS_ProductAndSection)this.MemberwiseClone();
        }

        /// <summary>"2/240 x 45 MGP10" for two plies, "240 x 45 MGP10" for one.</summary>
        public string ToStringPretty()
        {
            // Any NumSections of 1 or less gives no ply prefix; Trim removes the stray space when
            // product or section is missing.
            string s = (NumSections > 1 ? NumSections + "/" : "") + (Section == null ? "" : Section.DisplayName);
            return (s + " " + (Product == null ? "" : Product.ProductDescription)).Trim();
        }

        public override string ToString()
        {
            return ToStringPretty();
        }
    }

    /// <summary>A joist hanger or bracket with the sizes it fits and its capacity, kN, per joint group.</summary>
    public class calsavikCS_Bracket
    {
        public enum calsavikEnumBracketCoverage
        {
            Any = 0,
            DesignationOrbetter
        }

        public calsavikCS_Bracket()
        {
            // Capacities are keyed by joint group and start empty.
            NailCapacity = new Dictionary<string, double>();
            ScrewCapacity = new Dictionary<string, double>();
        }

        public string BracketID { get; set; }
        public string Manufacturer { get; set; }
        public calsavikEnumFastener NailType { get; set; }
        public calsavikEnumFastener ScrewType { get; set; }
        /// <summary>The width (mm) the bracket takes; Plies is the number of plies of that width.</summary>
        public int Width { get; set; }
        public int MinDepth { get; set; }
        public int MaxDepth { get; set; }
        public int Plies { get; set; }
        /// <summary>"I" for I-joists, "S" for solid and glulam.</summary>
        public string For { get; set; }
        public bool TopMount { get; set; }
        public Dictionary<string, double> NailCapacity { get; set; }
        public Dictionary<string, double> ScrewCapacity { get; set; }

        public override string ToString()
        {
            return BracketID;
        }
    }

    public class calsavikColl_Brackets : List<calsavikCS_Bracket>
    {
        public enum enumDesignBracketsFor
        {
            Undefined = 0,
            Web,
            WebParallel,
            Bottom,
            SupportA,
            a = SupportA,
            SupportB,
            b = SupportB,
            SupportForBoth,
            both = SupportForBoth
        }

        public calsavikColl_Brackets()
        {
        }

        public calsavikColl_Brackets(calsavikEnumCountry Country)
        {
            XElement c = calsavikCS_Data.Country("ProductData.xml", Country);
            foreach (XElement b in c.Elements("BRACKET"))
            {
                var br = new calsavikCS_Bracket()
                {
                    BracketID = calsavikCS_Data.Str(b, "ID"),
                    Manufacturer = calsavikCS_Data.Str(b, "MAKER"),
                    Width = calsavikCS_Data.Int(b, "W"),
                    MinDepth = calsavikCS_Data.Int(b, "DMIN"),
                    MaxDepth = calsavikCS_Data.Int(b, "DMAX"),
                    Plies = calsavikCS_Data.Int(b, "PLIES", 1),
                    For = calsavikCS_Data.Str(b, "FOR", "S"),
                    TopMount = calsavikCS_Data.Bool(b, "TOPMOUNT")
                };
                foreach (XElement cap in b.Elements("CAP"))
                {
                    string jg = calsavikCS_Data.Str(cap, "JD");
                    // A CAP row sets a nail or screw capacity for its joint group only when that
                    // attribute is present; a later row for the same group overwrites it.
                    if (cap.Attribute("NAIL") != null)
                    {
                        br.NailCapacity[jg] = calsavikCS_Data.Dbl(cap, "NAIL");
                    }
                    if (cap.Attribute("SCREW") != null)
                    {
                        br.ScrewCapacity[jg] = calsavikCS_Data.Dbl(cap, "SCREW");
                    }
                }
                // A fastener kind counts as available when at least one capacity of that kind was
                // read.
                br.NailType = br.NailCapacity.Count > 0 ? calsavikEnumFastener.Available : calsavikEnumFastener.NotAvailable;
                br.ScrewType = br.ScrewCapacity.Count > 0 ? calsavikEnumFastener.Available : calsavikEnumFastener.NotAvailable;
                this.Add(br);
            }
        }

        /// <summary>
        /// Brackets that take the member: the bracket width holds the plies side by side and the
        /// depth lies in its range. DesignationOrbetter also asks for an exact width match.
        /// </summary>
        public List<calsavikCS_Bracket> GetBracketForSize(int NumSections, calsavikCS_Section Section, calsavikCS_Bracket.calsavikEnumBracketCoverage Coverage)
        {
            var list = new List<calsavikCS_Bracket>();
            if (Section == null)
            {
                return list;
            }
            string kind = Section is calsavikCS_IbeamSection ? "I" : "S";
            // The member width is one ply's breadth times the ply count, taking at least 1: two 45
            // mm plies give 90.
            int width = (int)Math.Round(Section.BreadthDisplay) * Math.Max(1, NumSections);
            int depth = (int)Math.Round(Section.DepthDisplay);
            foreach (calsavikCS_Bracket b in this)
            {
                if (b.For != kind)
                {
                    continue;
                }
                // The depth range includes both ends.
                if (depth < b.MinDepth || depth > b.MaxDepth)
                {
                    continue;
                }
                // With Any, a 90 mm member takes brackets 90 to 96 mm wide; DesignationOrbetter
                // takes only 90.
                bool fits = Coverage == calsavikCS_Bracket.calsavikEnumBracketCoverage.DesignationOrbetter ? b.Width == width : b.Width >= width && b.Width - width <= 6;
                if (fits)
                {
                    list.Add(b);
                }
            }
            return list;
        }

        /// <summary>The bracket with the id; a string tag also names the maker.</summary>
        public calsavikCS_Bracket Item(string BracketID, object Tag)
        {
            string maker = Tag as string;
            // With a string tag the first bracket of that id and maker wins; if none, or the tag
            // is not a string, the first bracket with the id is returned, and null when no id
            // matches. Both comparisons are case-sensitive.
            return this.FirstOrDefault(b => b.BracketID == BracketID && (string.IsNullOrEmpty(maker) || b.Manufacturer == maker))
                ?? this.FirstOrDefault(b => b.BracketID == BracketID);
        }

        /// <summary>Top-mount brackets hang a member from the top of a supporting member; not offered for web stiffener cases.</summary>
        public static bool ShowTopMountBrackets(calsavikCS_MemberCalculator Member, enumDesignBracketsFor ConfigurationType)
        {
            if (Member == null || Member.ProductAndSection() == null)
            {
                return false;
            }
            if (ConfigurationType == enumDesignBracketsFor.Web || ConfigurationType == enumDesignBracketsFor.WebParallel)
            {
                return false;
            }
            // I-joist members never get top-mount brackets; all other products do outside the web
            // cases.
            return Member.ProductAndSection().Product.CrossSection != calsavikEnumCrossSection.IBeam;
        }
    }
}
