using System;
using System.Linq;

namespace solsaFen
{
    public partial class calsavikCS_Product
    {
        /// <summary>
        /// GWP of the product in the treatment, kg CO2e per m³: the total (fossil plus the biogenic
        /// carbon stored) and the fossil part (A1-A3). The untreated figures stand in for a
        /// treatment the product has none for; a product without carbon data gives 0.
        /// </summary>
        public static void GetProductGWP(calsavikCS_Product Product, string Treatment, out double TotalGWP, out double FossilGWP)
        {
            TotalGWP = 0;
            FossilGWP = 0;
            if (Product == null || Product.CarbonFactors == null || Product.CarbonFactors.Count == 0)
            {
                return;
            }
            double[] f;
            if (!Product.CarbonFactors.TryGetValue(Treatment ?? "", out f) && !Product.CarbonFactors.TryGetValue("Untreated", out f))
            {
                f = Product.CarbonFactors.Values.First();
            }
            FossilGWP = f[0];
            TotalGWP = f[0] + (f.Length > 1 ? f[1] : 0);
        }
    }
}
