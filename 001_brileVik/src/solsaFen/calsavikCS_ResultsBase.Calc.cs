using System;
using System.Collections.Generic;
using solsaFen.Members;

namespace solsaFen
{
    public abstract partial class calsavikCS_ResultsBase
    {
        public List<calsavikCS_DCElement> GenerateServiceabilityTableWithStyle(bool WithStyle)
        {
            return GenerateServiceabilityTableWithStyle(WithStyle, 0);
        }

        public List<calsavikCS_DCElement> GenerateServiceabilityTableWithStyle(bool WithStyle, int UnitWall)
        {
            throw new NotImplementedException("issue 4");
        }

        public List<calsavikCS_DCElement> GenerateReactionTableWithStyle(calsavikEnumScreenNames Screen, bool WithStyle)
        {
            throw new NotImplementedException("issue 4");
        }

        /// <summary>Checks the bracket against the reaction at the support (3: the larger of both ends).</summary>
        public void VerifyBracket(calsavikCS_Bracket Bracket, calsavikEnumScreenNames Screen, int Support, calsavikEnumJointGroups JointGroup, calsavikEnumFastenerType Fastener, ref string Result)
        {
            throw new NotImplementedException("issue 4");
        }
    }
}
