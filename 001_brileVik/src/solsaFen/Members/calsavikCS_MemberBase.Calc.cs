using System;
using System.Collections.Generic;

namespace solsaFen.Members
{
    public abstract partial class calsavikCS_MemberBase
    {
        /// <summary>The certificate elements of this member alone.</summary>
        public List<calsavikCS_DCElement> GenerateMemberOnlyDesignCert(int MemberNo, calsavikCS_SnowLoad SnowLoad)
        {
            return GenerateMemberOnlyDesignCert(MemberNo, SnowLoad, calsavikEnumSystem.METRIC);
        }

        public List<calsavikCS_DCElement> GenerateMemberOnlyDesignCert(int MemberNo, calsavikCS_SnowLoad SnowLoad, calsavikEnumSystem UnitSystem)
        {
            throw new NotImplementedException("issue 4");
        }
    }
}
