using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace solsaFen.Members
{
    /// <summary>
    /// A project: project and specifier details, the location and supplier all its members are
    /// designed for, print options and the members. The project file is this object in JSON.
    /// </summary>
    public partial class calsavikCS_Job
    {
        public calsavikCS_Job()
        {
            Members = new List<calsavikCS_MemberBase>();
            NonDesignedMembers = new List<calsavikCS_Member>();
            NonDesignedBrackets = new Dictionary<string, int>();
            SupplierPreference = "";
            PrintNotesInCertificate = true;
        }

        public calsavikEnumSystem WhichSystem { get; set; }
        public string ProjectName { get; set; }
        public string ProjectReference { get; set; }
        public string ProjectFor { get; set; }
        public string ProjectAddress1 { get; set; }
        public string ProjectAddress2 { get; set; }
        public string ProjectCity { get; set; }
        public string ProjectPostCode { get; set; }
        public string BuildingAuthority { get; set; }
        public calsavikEnumCountry ProjectCountry { get; set; }
        public calsavikCS_Region ProjectRegion { get; set; }
        public calsavikCS_WindClass ProjectWindClass { get; set; }
        public calsavikCS_SnowLoad ProjectSnowClass { get; set; }
        public string SupplierPreference { get; set; }
        public calsavikEnum_GLTAAServiceClass GLTAAServiceClass { get; set; }
        public calsavikEnum_GLTAAServiceabilityCriteria GLTAAServiceabilityCriteria { get; set; }

        public string SpecifierName { get; set; }
        public string SpecifierBusiness { get; set; }
        public string SpecifierAddress1 { get; set; }
        public string SpecifierAddress2 { get; set; }
        public string SpecifierCity { get; set; }
        public string SpecifierPostCode { get; set; }
        public calsavikEnumCountry SpecifierCountry { get; set; }
        public string SpecifierEmail { get; set; }
        public string SpecifierPhone { get; set; }
        public string SpecifierMobile { get; set; }

        public bool PrintNotesInCertificate { get; set; }
        public bool PrintProducerStatement { get; set; }
        public bool PrintEnvironStatement { get; set; }
        public string DIT7CertificationDate { get; set; }
        /// <summary>Wall unit choice passed to the serviceability tables.</summary>
        public int UnitWall { get; set; }
        public bool MemberListIsExpanded { get; set; }

        public List<calsavikCS_MemberBase> Members { get; set; }
        public List<calsavikCS_Member> NonDesignedMembers { get; set; }
        /// <summary>Brackets added for supply only: bracket id and number off.</summary>
        public Dictionary<string, int> NonDesignedBrackets { get; set; }

        /// <summary>The location and loads may change only while no member has been designed for them.</summary>
        public bool CanChangeEnvironmentSettings()
        {
            return Members == null || Members.Count == 0;
        }

        /// <summary>"address 1, address 2, city postcode" without the empty parts.</summary>
        public string FullProjectAddress()
        {
            string cityLine = string.Join(" ", new[] { ProjectCity, ProjectPostCode }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
            return string.Join(", ", new[] { ProjectAddress1, ProjectAddress2, cityLine }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
        }

        /// <summary>
        /// Takes the project defaults of Settings: location, wind, snow, supplier, GLTAA and print
        /// options. Members designed for another location are marked for recalculation.
        /// </summary>
        public void ResetProjectSettings(calsavikCS_Job Settings)
        {
            if (Settings == null)
            {
                return;
            }
            bool moved = ProjectCountry != Settings.ProjectCountry || ProjectRegion?.Id != Settings.ProjectRegion?.Id
                || ProjectWindClass?.Id != Settings.ProjectWindClass?.Id || ProjectSnowClass?.SnowString != Settings.ProjectSnowClass?.SnowString;
            ProjectCountry = Settings.ProjectCountry;
            ProjectRegion = Settings.ProjectRegion;
            ProjectWindClass = Settings.ProjectWindClass;
            ProjectSnowClass = Settings.ProjectSnowClass == null ? null : new calsavikCS_SnowLoad(Settings.ProjectSnowClass);
            SupplierPreference = Settings.SupplierPreference;
            GLTAAServiceClass = Settings.GLTAAServiceClass;
            GLTAAServiceabilityCriteria = Settings.GLTAAServiceabilityCriteria;
            BuildingAuthority = Settings.BuildingAuthority;
            PrintNotesInCertificate = Settings.PrintNotesInCertificate;
            PrintProducerStatement = Settings.PrintProducerStatement;
            PrintEnvironStatement = Settings.PrintEnvironStatement;
            if (moved)
            {
                foreach (calsavikCS_MemberBase m in Members)
                {
                    m.MemberNeedsRecalculation = true;
                }
            }
        }
    }
}
