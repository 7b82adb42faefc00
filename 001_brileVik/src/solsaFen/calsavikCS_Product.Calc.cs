using System;

namespace solsaFen
{
    public partial class calsavikCS_Product
    {
        /// <summary>Fossil and biogenic GWP of the product in the treatment, kg CO2e per m³.</summary>
        public static void GetProductGWP(calsavikCS_Product Product, string Treatment, out double FossilGWP, out double BiogenicGWP)
        {
            throw new NotImplementedException("issue 4");
        }
    }
}
