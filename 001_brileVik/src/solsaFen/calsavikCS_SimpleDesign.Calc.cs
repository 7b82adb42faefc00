using System;
using solsaFen.Members;

namespace solsaFen.Engineering_Simple
{
    public partial class calsavikCS_SimpleDesign
    {
        /// <summary>Runs every candidate for the "KEY=VALUE|..." input of a simple calculator.</summary>
        public void AnalyseMember(string Inputs, out calsavikColl_CalcResults_AllSimple AllResults, bool Refine)
        {
            throw new NotImplementedException("issue 4");
        }

        public calsavikCS_Member CreateMember(calsavikCS_SimpleCalcResults Results)
        {
            throw new NotImplementedException("issue 4");
        }
    }
}
