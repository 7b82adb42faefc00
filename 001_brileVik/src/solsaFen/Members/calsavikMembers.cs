using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using solsaFen.Engineering_Simple;

namespace solsaFen.Members
{
    /// <summary>Named only by a using static; holds no members.</summary>
    public static class calsavikCS_Members
    {
    }

    /// <summary>An image kept with a design input or a web penetration case.</summary>
    public class calsavikCS_Image
    {
        public byte[] ImageBytes { get; set; }
    }

    /// <summary>How a design input shows on the certificate: caption, value format ("[0]" is the value), key.</summary>
    public class calsavikCS_DesignCertFieldData
    {
        public calsavikCS_DesignCertFieldData()
        {
        }

        public calsavikCS_DesignCertFieldData(string Caption, string Format, string Key, bool ShowInCertificate, string Units)
        {
            this.Caption = Caption;
            this.Format = Format;
            this.Key = Key;
            this.ShowInCertificate = ShowInCertificate;
            this.Units = Units;
        }

        public string Caption { get; set; }
        public string Format { get; set; }
        public string Key { get; set; }
        public bool ShowInCertificate { get; set; }
        public string Units { get; set; }

        /// <summary>The value written in the format.</summary>
        public string FormatValue(string Value)
        {
            return string.IsNullOrEmpty(Format) ? Value : Format.Replace("[0]", Value);
        }
    }

    /// <summary>A supply line of a member: NumberOff pieces of Length m in a treatment.</summary>
    public class calsavikCS_MemberQuantity
    {
        public int NumberOff { get; set; }
        public double Length { get; set; }
        public string Treatment { get; set; }
        [JsonIgnore]
        public double LinealMeters { get { return NumberOff * Length; } }
    }

    /// <summary>A member kept in a job: its code, description, design inputs and supply quantities.</summary>
    public abstract partial class calsavikCS_MemberBase
    {
        protected calsavikCS_MemberBase()
        {
            ID = Guid.NewGuid().ToString();
            DesignInputs = new calsavikColl_DesignInputs();
            Quantities = new List<calsavikCS_MemberQuantity>();
            ChildMembers = new List<string>();
            Created = DateTime.Now;
        }

        public string ID { get; set; }
        public string MemberCode { get; set; }
        public string MemberDescription { get; set; }
        public calsavikEnumScreenNames ScreenId { get; set; }
        public calsavikEnumCountry Country { get; set; }
        public calsavikCS_Region Region { get; set; }
        public DateTime Created { get; set; }
        public calsavikColl_DesignInputs DesignInputs { get; set; }
        public List<calsavikCS_MemberQuantity> Quantities { get; set; }
        /// <summary>Ids of the members made from this one.</summary>
        public List<string> ChildMembers { get; set; }
        /// <summary>Set when the job's location changed after the member was designed.</summary>
        public bool MemberNeedsRecalculation { get; set; }
        [JsonIgnore]
        public bool DuplicateMember { get; set; }
        [JsonIgnore]
        public bool Selected { get; set; }
        [JsonIgnore]
        public bool UpVisible { get; set; }
        [JsonIgnore]
        public bool DownVisible { get; set; }
        [JsonIgnore]
        public string ParentMemberText { get; set; }

        public abstract calsavikCS_ProductAndSection ProductAndSection();
        public abstract calsavikCS_ResultsBase ResultsBase();

        public override string ToString()
        {
            return MemberCode + " " + MemberDescription;
        }
    }

    /// <summary>A member from a simple design, or a member added for supply and carbon only.</summary>
    public partial class calsavikCS_Member : calsavikCS_MemberBase
    {
        public calsavikCS_Member()
        {
        }

        public calsavikCS_Member(calsavikEnumCountry Country, calsavikCS_ProductAndSection ProductAndSection)
        {
            this.Country = Country;
            this.ProductAndSectionValue = ProductAndSection;
            Region = ProductAndSection?.Region;
            MemberDescription = ProductAndSection?.ToStringPretty();
        }

        public calsavikCS_ProductAndSection ProductAndSectionValue { get; set; }
        public calsavikCS_SimpleCalcResults Results { get; set; }

        public override calsavikCS_ProductAndSection ProductAndSection()
        {
            return ProductAndSectionValue ?? Results?.ProductAndSection;
        }

        public override calsavikCS_ResultsBase ResultsBase()
        {
            return Results;
        }
    }

    /// <summary>A member from the joist, bearer or lintel calculators, holding its matrix design.</summary>
    public partial class calsavikCS_MemberCalculator : calsavikCS_MemberBase
    {
        /// <summary>A set of web holes checked on the member, with its heading and drawing.</summary>
        public class calsavikColl_WebPenetrationCase
        {
            public calsavikColl_WebPenetrationCase()
            {
                Holes = new List<calsavikMemberHole>();
            }

            public string Heading { get; set; }
            public List<calsavikMemberHole> Holes { get; set; }
            public calsavikCS_Image Image { get; set; }
        }

        public calsavikCS_MemberCalculator()
        {
            WebPenetrationCases = new List<calsavikColl_WebPenetrationCase>();
        }

        public calsavikCS_MemberCalculator(calsavikEnumScreenNames ScreenId, calsavikEnumCountry Country, calsavikCS_Region Region, calsavikCS_ScenarioDesign ScenarioDesign,
            DateTime Created, calsavikCS_Settings Settings) : this()
        {
            this.ScreenId = ScreenId;
            this.Country = Country;
            this.Region = Region;
            this.ScenarioDesign = ScenarioDesign;
            this.Created = Created;
            this.Settings = Settings;
            PostProcessVisible = true;
        }

        public calsavikCS_ScenarioDesign ScenarioDesign { get; set; }
        public calsavikCS_Settings Settings { get; set; }
        /// <summary>The calculator inputs in the saved-input text ("KEYüvalueþ...").</summary>
        public string InputFields { get; set; }
        public string FlooringSpecification { get; set; }
        public bool PerpendicularWalls { get; set; }
        public bool PostProcessVisible { get; set; }
        public bool ForSubMembers { get; set; }
        public List<calsavikColl_WebPenetrationCase> WebPenetrationCases { get; set; }
        [JsonIgnore]
        public List<calsavikCS_MemberCalculator> TransitorySubMembers { get; set; }

        [JsonIgnore]
        public string ProductAndSectionPretty { get { return ProductAndSection() == null ? "" : ProductAndSection().ToStringPretty(); } }

        public override calsavikCS_ProductAndSection ProductAndSection()
        {
            return ScenarioDesign?.ProductAndSection;
        }

        public override calsavikCS_ResultsBase ResultsBase()
        {
            return ScenarioDesign?.Results;
        }
    }
}
