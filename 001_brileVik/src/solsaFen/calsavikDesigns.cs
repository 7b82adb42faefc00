/*
 * Holds the data a member design works on: project context (country, region, products, settings,
 * wind and snow), loads, and the support and span geometry. Most geometry accessors pass straight
 * through to SpanSupportList, so they need it non-null. Every constructor path creates it through
 * the parameterless base constructor. The scenario design adds spacing, stiffness and results, a
 * message event, and a copy for trial runs. The engineered design only adds constructors that take
 * the region from the product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using solsaFen.calsavikLoads;
using solsaFen.Matrix;

namespace solsaFen
{
    /// <summary>A member on supports analysed by the stiffness method: its geometry, loads and product.</summary>
    public partial class calsavikCS_MatrixDesign
    {
        /// <summary>
        /// Creates empty loads and geometry so the serializer and the pass-through accessors always
        /// have objects to work on.
        /// </summary>
        public calsavikCS_MatrixDesign()
        {
            AllLoads = new calsavikAllLoads();
            SpanSupportList = new calsavikCS_SpanSupportCollection();
        }

        /// <summary>
        /// Chains to this() so SpanSupportList exists before its TotalLength is set below.
        /// </summary>
        protected calsavikCS_MatrixDesign(calsavikColl_Products Products, calsavikEnumCountry Country, calsavikCS_Region Region, decimal TotalLength,
            calsavikCS_ProductAndSection ProductAndSection, calsavikCS_WindClass WindClass, calsavikCS_SnowLoad SnowLoad, calsavikCS_Settings Settings) : this()
        {
            this.Products = Products;
            this.Country = Country;
            this.Region = Region;
            this.ProductAndSection = ProductAndSection;
            this.WindClass = WindClass;
            this.SnowLoad = SnowLoad;
            this.Settings = Settings;
            // Setting TotalLength rebuilds the cantilevers. With no supports yet, both stay at
            // zero length.
            SpanSupportList.TotalLength = TotalLength;
        }

        public calsavikEnumCountry Country { get; set; }
        public calsavikCS_Region Region { get; set; }
        /// <summary>
        /// Json.NET skips this property, so after a project is read Products stays null until the
        /// caller sets it.
        /// </summary>
        [JsonIgnore]
        public calsavikColl_Products Products { get; set; }
        public calsavikCS_ProductAndSection ProductAndSection { get; set; }
        public calsavikCS_WindClass WindClass { get; set; }
        public calsavikCS_SnowLoad SnowLoad { get; set; }
        public calsavikCS_Settings Settings { get; set; }
        public calsavikAllLoads AllLoads { get; set; }
        public calsavikCS_SpanSupportCollection SpanSupportList { get; set; }

        /// <summary>
        /// Computed from SpanSupportList, which saves the length itself.
        /// </summary>
        [JsonIgnore]
        public decimal TotalLength { get { return SpanSupportList.TotalLengthSpansAndSupports; } }

        public calsavikCS_Product Product()
        {
            // Null when no product and section are chosen, not an exception.
            return ProductAndSection == null ? null : ProductAndSection.Product;
        }

        public calsavikCS_Section Section()
        {
            return ProductAndSection == null ? null : ProductAndSection.Section;
        }

        public int SpanCount()
        {
            return SpanSupportList.SpanCount;
        }

        /// <summary>The supports from the left.</summary>
        public List<calsavikSpanItem> Supports()
        {
            // A new list, so adding or removing items does not change the member's supports; the
            // support objects are shared.
            return SpanSupportList.SupportsZeroBased;
        }

        /// <summary>A key equal for two members with the same cantilevers and spans.</summary>
        public string SpansConfig()
        {
            // Example: cantilevers 450 and 0 with clear spans 3600 and 4200 give
            // "450,0|3600,4200". Bearing lengths are not part of this key, unlike MatchString.
            return SpanSupportList.GetOHString() + "|" + SpanSupportList.GetSpanString();
        }

        public calsavikSpanItem CantileverA() { return SpanSupportList.OHA; }
        public calsavikSpanItem CantileverB() { return SpanSupportList.OHB; }
        public int CantileverALength() { return SpanSupportList.CantileverALength; }
        public int CantileverBLength() { return SpanSupportList.CantileverBLength; }
        /// <summary>
        /// Null when the cantilever has no outrigger.
        /// </summary>
        public calsavikOutrigger CantileverAOutrigger() { return SpanSupportList.OHA.Outrigger; }
        public calsavikOutrigger CantileverBOutrigger() { return SpanSupportList.OHB.Outrigger; }
    }

    /// <summary>
    /// The design of one joist, bearer or lintel at a spacing (0 for a beam): the analyses are in
    /// calsavikCS_ScenarioDesign.Calc.cs and fill Results.
    /// </summary>
    public partial class calsavikCS_ScenarioDesign : calsavikCS_MatrixDesign
    {
        public delegate void MessageEvent(object sender, ScreenMesageEventArgs e);

        /// <summary>
        /// Stored as its integer in the cantilever's ReinforcementCounter, so Two is kept as 2.
        /// </summary>
        public enum ePlyWoodReinforcement
        {
            None = 0,
            One = 1,
            Two = 2
        }

        public event MessageEvent ScreenMessageEvent;

        /// <summary>
        /// The base parameterless constructor has already created the loads and geometry; this adds
        /// empty results.
        /// </summary>
        public calsavikCS_ScenarioDesign()
        {
            Results = new calsavikCS_MatrixCollatedScenarioResults();
        }

        public calsavikCS_ScenarioDesign(calsavikEnumCountry Country, calsavikCS_Region Region, calsavikColl_Products Products, decimal TotalLength,
            calsavikCS_ProductAndSection ProductAndSection, int Spacing, calsavikCS_WindClass WindClass, calsavikCS_SnowLoad SnowLoad, calsavikCS_Settings Settings)
            : base(Products, Country, Region, TotalLength, ProductAndSection, WindClass, SnowLoad, Settings)
        {
            this.Spacing = Spacing;
            Results = new calsavikCS_MatrixCollatedScenarioResults();
        }

        /// <summary>Member spacing, mm (0 for a beam).</summary>
        public int Spacing { get; set; }
        public bool CeilingAttached { get; set; }
        /// <summary>Bending stiffness of the commercial floor sheet acting with the joist, N·mm².</summary>
        public double CommercialFloorEIX { get; set; }
        /// <summary>Equivalent stiffness of each span and of the cantilevers, used again for opening loads.</summary>
        public double[] EIEQ { get; set; }
        public double EIEQOH1 { get; set; }
        public double EIEQOH2 { get; set; }
        public calsavikCS_ProductAndSection TrimmerProductAndSection { get; set; }
        public calsavikCS_MatrixCollatedScenarioResults Results { get; set; }

        /// <summary>
        /// These setters write onto the cantilever items themselves. Rebuild replaces only their
        /// Pos, so outriggers and reinforcement survive later support changes.
        /// </summary>
        public void SetCantileverAOutrigger(calsavikOutrigger Outrigger) { SpanSupportList.OHA.Outrigger = Outrigger; }
        public void SetCantileverBOutrigger(calsavikOutrigger Outrigger) { SpanSupportList.OHB.Outrigger = Outrigger; }
        public void SetCantileverAPlywoodReinforcement(ePlyWoodReinforcement Step) { SpanSupportList.OHA.ReinforcementCounter = (int)Step; }
        public void SetCantileverBPlywoodReinforcement(ePlyWoodReinforcement Step) { SpanSupportList.OHB.ReinforcementCounter = (int)Step; }

        /// <summary>qRoof is worked out from the loads, so the project file does not keep it.</summary>
        public bool ShouldSerializeqRoof()
        {
            // Json.NET consults a ShouldSerialize method named after a property; returning false
            // leaves qRoof out of every save.
            return false;
        }

        /// <summary>Passes a message for the user to whoever listens.</summary>
        protected void SendScreenMessage(string Message)
        {
            // With no subscriber the message is dropped.
            ScreenMessageEvent?.Invoke(this, new ScreenMesageEventArgs(Message));
        }

        /// <summary>A copy with its own loads and geometry and empty results, for trial runs.</summary>
        public calsavikCS_ScenarioDesign CloneWithoutResults()
        {
            // MemberwiseClone copies fields shallowly, so Products, Settings, Region, WindClass,
            // SnowLoad and TrimmerProductAndSection stay shared with the original. The next lines
            // replace the members a trial run may change.
            var c = (calsavikCS_ScenarioDesign)MemberwiseClone();
            // The clone gets no subscribers, so its messages never reach the original's listeners.
            c.ScreenMessageEvent = null;
            // ProductAndSection may be null, but AllLoads is cloned without a check and must be
            // set.
            c.ProductAndSection = ProductAndSection?.Clone();
            c.AllLoads = AllLoads.Clone();
            c.SpanSupportList = SpanSupportList.Clone();
            // Cloning a double array copies the values, so the copy's stiffness can change
            // independently.
            c.EIEQ = EIEQ == null ? null : (double[])EIEQ.Clone();
            // Results start empty so a trial run's output is not mixed with the original's.
            c.Results = new calsavikCS_MatrixCollatedScenarioResults();
            return c;
        }
    }

    /// <summary>A matrix design without spacing, for engineered and action-combination members.</summary>
    public partial class calsavikCS_EngineeredDesign : calsavikCS_MatrixDesign
    {
        /// <summary>
        /// The base parameterless constructor supplies the empty loads and geometry.
        /// </summary>
        public calsavikCS_EngineeredDesign()
        {
        }

        /// <summary>
        /// The region comes from ProductAndSection and is null when that is null. Wind and snow are
        /// left null.
        /// </summary>
        public calsavikCS_EngineeredDesign(calsavikColl_Products Products, calsavikEnumCountry Country, decimal TotalLength, calsavikCS_ProductAndSection ProductAndSection, calsavikCS_Settings Settings)
            : base(Products, Country, ProductAndSection?.Region, TotalLength, ProductAndSection, null, null, Settings)
        {
        }

        public calsavikCS_EngineeredDesign(calsavikColl_Products Products, calsavikEnumCountry Country, decimal TotalLength, calsavikCS_ProductAndSection ProductAndSection,
            calsavikCS_WindClass WindClass, calsavikCS_SnowLoad SnowLoad, calsavikCS_Settings Settings)
            : base(Products, Country, ProductAndSection?.Region, TotalLength, ProductAndSection, WindClass, SnowLoad, Settings)
        {
        }
    }
}
