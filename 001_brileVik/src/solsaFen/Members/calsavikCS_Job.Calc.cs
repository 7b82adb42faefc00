using System;
using System.Collections.Generic;

namespace solsaFen.Members
{
    public partial class calsavikCS_Job
    {
        /// <summary>The certificate of the whole project.</summary>
        public List<calsavikCS_DCElement> DesignCertificate(bool ForPrint, bool IncludeNotes)
        {
            throw new NotImplementedException("issue 4");
        }
    }
}
