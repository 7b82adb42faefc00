using System;

namespace solsaFen.Results
{
    public partial class calsavikCS_LoadCaseReactions
    {
        /// <summary>The bearing lengths (mm) the two halves of the support need.</summary>
        public void GetBearing(int SupportNo, ref int BearingA, ref int BearingB)
        {
            throw new NotImplementedException("issue 4");
        }
    }
}
