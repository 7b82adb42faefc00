/*
 * Holds the data of a simple table-style member design: design inputs printed on the certificate,
 * one result row per candidate with its pass test and display strings, and the design object that
 * keeps the passing candidates and groups them by section depth. The design object takes its
 * products, country, region, settings, wind class and snow load once, through its constructor, and
 * none of them can be replaced afterwards. Its two result lists start empty. GetDepthOptions and
 * GetDepthResults both read AllPassedResults and round depths in the same way, so each depth the
 * first returns selects at least one result in the second. Progress text reaches listeners through
 * AnalysisMessageEvent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using solsaFen.Members;

namespace solsaFen.Engineering_Simple
{
    public class MesageEventArgs : EventArgs
    {
        public MesageEventArgs(string Message)
        {
            this.Message = Message;
        }

        public string Message { get; private set; }
    }

    /// <summary>One design input of a member as printed on the certificate.</summary>
    public class calsavikCS_DesignInput
    {
        public calsavikCS_DesignInput()
        {
            // Images starts as an empty list, and both other constructors chain here, so every
            // instance can add images without a null check.
            Images = new List<calsavikCS_Image>();
        }

        public calsavikCS_DesignInput(string FieldName, string FieldValue) : this()
        {
            this.FieldName = FieldName;
            this.FieldValue = FieldValue;
        }

        /// <summary>
        /// Chains through the two-argument constructor, which chains to the parameterless one, so
        /// the name, value and Images list are all set before CertFieldData.
        /// </summary>
        public calsavikCS_DesignInput(string FieldName, string FieldValue, calsavikCS_DesignCertFieldData CertFieldData) : this(FieldName, FieldValue)
        {
            this.CertFieldData = CertFieldData;
        }

        public string FieldName { get; set; }
        public string FieldValue { get; set; }
        public calsavikCS_DesignCertFieldData CertFieldData { get; set; }
        public List<calsavikCS_Image> Images { get; set; }
    }

    public class calsavikColl_DesignInputs : List<calsavikCS_DesignInput>
    {
    }

    /// <summary>
    /// One candidate of a simple design: capacity ratio (strength) and rigidity ratios of the
    /// spans and cantilevers; 1 or more passes.
    /// </summary>
    public partial class calsavikCS_SimpleCalcResults : calsavikCS_ResultsBase
    {
        public calsavikCS_ProductAndSection ProductAndSection { get; set; }
        public double CapacityRatio { get; set; }
        public double RigidityRatioRaw { get; set; }
        /// <summary>Rigidity ratios of the left and right cantilevers (0 when there is none).</summary>
        public double RigidityRatioOH1 { get; set; }
        public double RigidityRatioOH2 { get; set; }
        /// <summary>
        /// Capacity and span rigidity must each reach 1.0. A cantilever ratio of exactly 0 means
        /// there is no cantilever and is skipped. Example: capacity 1.20, span 1.05, OH1 0, OH2
        /// 0.95 fails on OH2 alone.
        /// </summary>
        public bool Passed { get { return CapacityRatio >= 1.0 && RigidityRatioRaw >= 1.0 && (RigidityRatioOH1 == 0 || RigidityRatioOH1 >= 1.0) && (RigidityRatioOH2 == 0 || RigidityRatioOH2 >= 1.0); } }

        /// <summary>
        /// Gives "" when there is no product, so display binding never sees null.
        /// </summary>
        public string ProductAndSectionPretty { get { return ProductAndSection == null ? "" : ProductAndSection.ToStringPretty(); } }

        /// <summary>
        /// Display strings are derived from the ratios, so they are left out of the JSON and
        /// rebuilt on read.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string RigidityRatioSpansAndOHDisplay { get { return RigidityRatioSpansAndOHPretty(); } }

        [Newtonsoft.Json.JsonIgnore]
        public string CapacityRatioVeryPretty { get { return CapacityRatioPretty(); } }

        public string CapacityRatioPretty()
        {
            // The invariant culture keeps a point as the decimal separator on every machine. For
            // example, 1.234 gives "1.23".
            return CapacityRatio.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>"1.25" for the spans, then the cantilevers: "1.25 (OH 1.10, 1.40)".</summary>
        public string RigidityRatioSpansAndOHPretty()
        {
            string s = RigidityRatioRaw.ToString("0.00", CultureInfo.InvariantCulture);
            // Only positive cantilever ratios are kept, so a 0 (no cantilever) is dropped, and OH1
            // stays before OH2. Example: span 1.25, OH1 0, OH2 1.4 gives "1.25 (OH 1.40)".
            var oh = new[] { RigidityRatioOH1, RigidityRatioOH2 }.Where(r => r > 0).Select(r => r.ToString("0.00", CultureInfo.InvariantCulture)).ToList();
            return oh.Count == 0 ? s : s + " (OH " + string.Join(", ", oh) + ")";
        }
    }

    public class calsavikColl_CalcResults_AllSimple : List<calsavikCS_SimpleCalcResults>
    {
    }

    /// <summary>
    /// The table-style design of the simple calculators: every candidate product, section and
    /// ply count is tried (calsavikCS_SimpleDesign.Calc.cs); the passing ones and the best per
    /// depth are kept.
    /// </summary>
    public partial class calsavikCS_SimpleDesign
    {
        public event EventHandler<MesageEventArgs> AnalysisMessageEvent;

        public calsavikCS_SimpleDesign(calsavikColl_Products Products, calsavikEnumCountry Country, calsavikCS_Region Region, calsavikCS_Settings Settings,
            calsavikCS_WindClass WindClass, calsavikCS_SnowLoad SnowLoad)
        {
            this.Products = Products;
            this.Country = Country;
            this.Region = Region;
            this.Settings = Settings;
            this.WindClass = WindClass;
            this.SnowLoad = SnowLoad;
            // Both lists start empty, so the depth queries return empty lists, not errors, before
            // any result is stored.
            AllPassedResults = new List<calsavikCS_SimpleCalcResults>();
            RefinedResults = new List<calsavikCS_SimpleCalcResults>();
        }

        public calsavikColl_Products Products { get; private set; }
        public calsavikEnumCountry Country { get; private set; }
        public calsavikCS_Region Region { get; private set; }
        public calsavikCS_Settings Settings { get; private set; }
        public calsavikCS_WindClass WindClass { get; private set; }
        public calsavikCS_SnowLoad SnowLoad { get; private set; }
        public List<calsavikCS_SimpleCalcResults> AllPassedResults { get; protected set; }
        public List<calsavikCS_SimpleCalcResults> RefinedResults { get; protected set; }

        protected void SendAnalysisMessage(string Message)
        {
            // With no subscriber the event is null and the message is dropped.
            AnalysisMessageEvent?.Invoke(this, new MesageEventArgs(Message));
        }

        /// <summary>The depths (mm) of the passing results, smallest first.</summary>
        public List<int> GetDepthOptions()
        {
            // Results without a product or section are skipped. Depths are rounded to whole
            // millimetres and duplicates are removed, so 239.6 and 240.4 both give 240. Math.Round
            // rounds halves to even by default, so 240.5 also gives 240.
            return AllPassedResults.Where(r => r.ProductAndSection?.Section != null)
                .Select(r => (int)Math.Round(r.ProductAndSection.Section.DepthDisplay)).Distinct().OrderBy(d => d).ToList();
        }

        public List<calsavikCS_SimpleCalcResults> GetDepthResults(int Depth)
        {
            // Uses the same null checks and rounding as GetDepthOptions, so a depth taken from
            // that list matches here.
            return AllPassedResults.Where(r => r.ProductAndSection?.Section != null && (int)Math.Round(r.ProductAndSection.Section.DepthDisplay) == Depth).ToList();
        }
    }

    /// <summary>
    /// Minimum distances of web holes in I-joists from the supports (calsavikCS_hyJOISTHoles.Calc.cs).
    /// </summary>
    public partial class calsavikCS_hyJOISTHoles
    {
        /// <summary>
        /// Only RoundHole is given an explicit value (0); SquareHole and RectangularHole follow as
        /// 1 and 2.
        /// </summary>
        public enum calsavikEnum_HoleShape
        {
            RoundHole = 0,
            SquareHole,
            RectangularHole
        }

        public calsavikCS_hyJOISTHoles(calsavikEnumCountry Country, calsavikCS_Region Region, calsavikCS_Settings Settings, calsavikColl_Products Products)
        {
            this.Country = Country;
            this.Region = Region;
            this.Settings = Settings;
            this.Products = Products;
        }

        public calsavikEnumCountry Country { get; private set; }
        public calsavikCS_Region Region { get; private set; }
        public calsavikCS_Settings Settings { get; private set; }
        public calsavikColl_Products Products { get; private set; }
    }
}
