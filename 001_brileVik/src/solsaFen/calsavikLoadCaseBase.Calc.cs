using System;

namespace solsaFen.Matrix
{
    public partial class calsavikLoadCaseBase
    {
        /// <summary>Largest dead-load deflection of the left cantilever, mm.</summary>
        public double MaxDLOH1DD()
        {
            throw new NotImplementedException("issue 4");
        }

        public double MaxDLOH2DD()
        {
            throw new NotImplementedException("issue 4");
        }
    }
}
