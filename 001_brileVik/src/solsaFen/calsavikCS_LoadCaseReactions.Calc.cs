using System;
using System.Linq;

namespace solsaFen.Results
{
    public partial class calsavikCS_LoadCaseReactions
    {
        /// <summary>
        /// The bearing lengths (mm) the support needs over all strength cases: BearingA without and
        /// BearingB with web stiffeners (0 for a solid section).
        /// </summary>
        public void GetBearing(int SupportNo, ref int BearingA, ref int BearingB)
        {
            var list = GetLoadCaseSupportReactions(SupportNo);
            BearingA = list.Select(r => r.BearingA).DefaultIfEmpty(0).Max();
            BearingB = list.Select(r => r.BearingB).DefaultIfEmpty(0).Max();
        }
    }
}
