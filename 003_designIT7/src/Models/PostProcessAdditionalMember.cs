/*
 * A plain holder with public fields pairing a scenario design with its installation notes and a
 * walls string.
 */
using System.Collections.Generic;
using solsaFen;
using solsaFen.Results;

namespace designIT7.Models
{
    public class PostProcessAdditionalMember
    {
        public List<calsavikCS_InstallationNote> InstallNotes;
        public calsavikCS_ScenarioDesign Scenario;
        public string Walls;
    }
}
