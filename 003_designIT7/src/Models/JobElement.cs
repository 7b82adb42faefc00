using designIT7.Helpers;
using Newtonsoft.Json.Linq;
using solsaFen;
using solsaFen.Members;

namespace designIT7.Models
{
    /// <summary>
    /// The open project and the analysis it is designed with. An empty FullFileName stands for
    /// an unsaved project; a null CurrentJob for no project.
    /// </summary>
    public class JobElement
    {
        internal string mSavedJson;

        public calsavikCS_Job CurrentJob { get; set; }

        public calsavikCS_Analysis CurrentAnalysis { get; set; }

        public string FullFileName { get; set; } = "";

        public calsavikCS_Job PhoneTempJob { get; set; }

        public calsavikEnumCountry CurrentCountry => CurrentJob?.ProjectCountry ?? CurrentAnalysis?.Country ?? DITSettings.CountryEnum;

        public calsavikCS_Region CurrentRegion => CurrentJob?.ProjectRegion ?? CurrentAnalysis?.Region ?? DITSettings.ProjectRegionObject;

        public calsavikEnumSystem CurrentSystem => CurrentJob?.WhichSystem ?? CurrentAnalysis?.CallingSystem ?? calsavikEnumSystem.HOUSES;

        public int CurrentCountryNumber => CurrentCountry == calsavikEnumCountry.Australia ? 0 : 1;

        /// <summary>
        /// The temporary settings job of a phone calculation wins over the project's; with
        /// neither, the stored project defaults apply.
        /// </summary>
        public calsavikCS_SnowLoad CurrentSnowClass => (PhoneTempJob ?? CurrentJob)?.ProjectSnowClass ?? new calsavikCS_SnowLoad(CurrentCountry, DITSettings.ProjectSnowDetailsForCountry(CurrentCountry));

        public calsavikCS_WindClass CurrentWindClass => (PhoneTempJob ?? CurrentJob)?.ProjectWindClass ?? calsavikColl_Lists.GetWindClasses(CurrentCountry, CurrentRegion)?.GetItem(DITSettings.ProjectWindClassForCountry(CurrentCountry));

        public bool Dirty()
        {
            if (CurrentJob == null)
            {
                return false;
            }
            return JObject.FromObject(CurrentJob).ToString() != mSavedJson;
        }
    }
}
