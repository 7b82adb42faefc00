using System;
using System.Collections.Generic;
using solsaFen.Members;

namespace solsaFen.Engineering_Simple
{
    public partial class calsavikCS_hyJOISTHoles
    {
        public void Distance_RoundHole(double SpanM, calsavikCS_Product Product, string ProductName, calsavikEnum_HoleShape Shape, int HoleDiameter)
        {
            throw new NotImplementedException("issue 4");
        }

        public void Distance_SquareHole(double SpanM, calsavikCS_Product Product, string ProductName, calsavikEnum_HoleShape Shape, int HoleSize)
        {
            throw new NotImplementedException("issue 4");
        }

        public void Distance_RectangularHole(double SpanM, calsavikCS_Product Product, string ProductName, calsavikEnum_HoleShape Shape, int HoleHeight, int HoleWidth)
        {
            throw new NotImplementedException("issue 4");
        }

        public List<calsavikCS_DCElement> hyJOISTHoleReport()
        {
            throw new NotImplementedException("issue 4");
        }
    }
}
