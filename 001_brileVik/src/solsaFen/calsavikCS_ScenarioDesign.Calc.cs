using System;
using System.Collections.Generic;
using solsaFen.Matrix;

namespace solsaFen
{
    public partial class calsavikCS_ScenarioDesign
    {
        /// <summary>Roof load on the member's roof area, kPa.</summary>
        public double qRoof { get { throw new NotImplementedException("issue 4"); } }

        public void AnalyseFloorJoist(bool CheckOutriggers, ref string Message)
        {
            throw new NotImplementedException("issue 4");
        }

        public void AnalyseBearer(calsavikEnumUseAs UseAs, ref string Message)
        {
            throw new NotImplementedException("issue 4");
        }

        public bool AnalyseFloorJoistHole(ref int[] FailedHoleNos, ref string Message)
        {
            throw new NotImplementedException("issue 4");
        }

        public IEnumerable<calsavikLoadCaseBase> LoadCases()
        {
            throw new NotImplementedException("issue 4");
        }

        public void PointLoad_DeflDiff_WithRLW(ref calsavikCS_MaxDDPerSpan MaxDD)
        {
            throw new NotImplementedException("issue 4");
        }

        public void PointLoad_DeflDiff_NoRLW(ref calsavikCS_MaxDDPerSpan MaxDD)
        {
            throw new NotImplementedException("issue 4");
        }

        public void PointLoadDynamicForOpenings(ref double[] EIEQ, ref double EIEQOH1, ref double EIEQOH2, ref string Message)
        {
            throw new NotImplementedException("issue 4");
        }

        public bool RunPointLoads(ref calsavikCS_MaxDDPerSpan MaxDD)
        {
            throw new NotImplementedException("issue 4");
        }
    }
}
