/*
 * Reads the largest dead-load deflections of the left and right cantilevers from MatrixResults,
 * giving 0 while no matrix results exist.
 */
using System;

namespace solsaFen.Matrix
{
    public partial class calsavikLoadCaseBase
    {
        /// <summary>Largest dead-load deflection of the left cantilever, mm.</summary>
        public double MaxDLOH1DD()
        {
            return MatrixResults == null ? 0 : MatrixResults.MaxDDPerSpan.OH1DD;
        }

        public double MaxDLOH2DD()
        {
            return MatrixResults == null ? 0 : MatrixResults.MaxDDPerSpan.OH2DD;
        }
    }
}
