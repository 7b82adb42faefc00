using solsaFen.Results;

namespace solsaFen.Engineering_Simple
{
    public partial class calsavikCS_SimpleCalcResults
    {
        /// <summary>Design reactions of the candidate's strength cases per support, with the bearing needed.</summary>
        public calsavikCS_LoadCaseReactions SupportReactions { get; set; } = new calsavikCS_LoadCaseReactions();
        public calsavikColl_LoadCases LoadCaseCollection { get; set; } = new calsavikColl_LoadCases();
        /// <summary>Length of the member designed (spans, bearings and overhang), mm.</summary>
        public double MemberLength { get; set; }
    }
}
