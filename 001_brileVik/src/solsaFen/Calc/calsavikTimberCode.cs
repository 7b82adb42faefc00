using System;

namespace solsaFen.Calc
{
    internal enum calsavikDuration { Permanent, LongTerm, MediumTerm, ShortTerm, Instant }

    internal enum calsavikMemberUse { FloorJoist, Bearer, Lintel, Rafter, FloorSheet }

    /// <summary>
    /// Generic code factors: AS 1720.1 (AUS) and NZS 3603 (NZ) for timber, AS/NZS 1170.0/1/2/3 for
    /// actions, AS 1684.1 serviceability limits.
    /// </summary>
    internal static class calsavikTimberCode
    {
        /// <summary>Duration of load factor: AS 1720.1 k1 (Table 2.3, G1) / NZS 3603 k1 (Table 2.4).</summary>
        public static double K1(bool nz, calsavikDuration d)
        {
            switch (d)
            {
                case calsavikDuration.Permanent: return nz ? 0.6 : 0.57;
                case calsavikDuration.LongTerm: return 0.8;
                case calsavikDuration.MediumTerm: return nz ? 0.8 : 0.94;
                case calsavikDuration.ShortTerm: return nz ? 1.0 : 0.94;
                default: return 1.0;
            }
        }

        /// <summary>Capacity factor: AS 1720.1 Table 2.1 (category 1, house members) / NZS 3603 (0.8).</summary>
        public static double Phi(bool nz) => nz ? 0.8 : 0.9;

        /// <summary>Creep factor for long-term deflection: AS 1720.1 j2 / NZS 3603 k2 (seasoned timber).</summary>
        public static double Creep(int serviceClass) => serviceClass >= 3 ? 3.0 : 2.0;

        /// <summary>Bearing length factor: AS 1720.1 k7 (Table 2.6) / NZS 3603 k3; 1 at an end support.</summary>
        public static double BearingFactor(double length, bool endSupport)
        {
            if (endSupport)
            {
                return 1.0;
            }
            double[] l = { 12, 25, 50, 75, 125, 150 };
            double[] k = { 1.75, 1.40, 1.20, 1.15, 1.10, 1.00 };
            if (length <= l[0])
            {
                return k[0];
            }
            for (int i = 1; i < l.Length; i++)
            {
                if (length <= l[i])
                {
                    return k[i - 1] + (k[i] - k[i - 1]) * (length - l[i - 1]) / (l[i] - l[i - 1]);
                }
            }
            return 1.0;
        }

        /// <summary>Strength sharing factor g31/g32 of AS 1720.1 Table 2.7 for n combined members.</summary>
        public static double StrengthSharing(int n)
        {
            double[] g = { 1.00, 1.00, 1.14, 1.20, 1.24, 1.26, 1.28, 1.30, 1.31, 1.32, 1.33 };
            return g[Math.Max(1, Math.Min(10, n))];
        }

        /// <summary>
        /// AS 1720.1 k9 for sawn members: g31 + (g32 - g31)(1 - 2s/L), n_com plies in a system of
        /// n_mem members at spacing s over span L. NZ and engineered products take 1.
        /// </summary>
        public static double K9(bool nz, bool sawn, int nCom, int nMem, double spacing, double span)
        {
            if (nz || !sawn)
            {
                return 1.0;
            }
            double g31 = StrengthSharing(nCom);
            double g32 = StrengthSharing(nCom * nMem);
            if (nMem <= 1 || span <= 0)
            {
                return g31;
            }
            return Math.Max(g31, g31 + (g32 - g31) * (1 - 2 * spacing / span));
        }

        /// <summary>Slenderness S1, compression edge restrained at Lay (AS 1720.1 3.2.3.2(a)).</summary>
        public static double S1Compression(double d, double b, double lay) => lay <= 0 ? 0 : 1.25 * d / b * Math.Sqrt(lay / d);

        /// <summary>Slenderness S1, tension edge continuously restrained, torsional restraint at Lay (3.2.3.2(b)).</summary>
        public static double S1Tension(double d, double b, double lay) => 1.5 * d / b / Math.Sqrt(Math.Pow(Math.PI * d / lay, 2) + 0.4);

        /// <summary>Material constant rho_b of AS 1720.1 E2 (E and fb in MPa, r temporary/total effect).</summary>
        public static double RhoB(double e, double fb, double r) => 14.71 * Math.Pow(e / fb, -0.480) * Math.Pow(Math.Max(0.25, Math.Min(1, r)), -0.061);

        /// <summary>Stability factor: AS 1720.1 k12 on rho_b S1, NZS 3603 k8 on S1.</summary>
        public static double Stability(bool nz, double rhoB, double s1)
        {
            double x = nz ? s1 : rhoB * s1;
            if (x <= 10)
            {
                return 1.0;
            }
            if (x <= 20)
            {
                return 1.5 - 0.05 * x;
            }
            return 200 / (x * x);
        }

        /// <summary>Net roof uplift pressure (kPa, positive upward) for a wind speed: 0.6 V² Cp,n.</summary>
        public static double RoofUplift(double speed) => 0.0006 * speed * speed * 0.9;

        /// <summary>Roof imposed action for a non-trafficable roof, AS/NZS 1170.1: 0.12 + 1.8/A, at least 0.25 kPa.</summary>
        public static double RoofLive(double area) => area <= 0 ? 0.25 : Math.Max(0.25, 0.12 + 1.8 / area);

        /// <summary>Roof snow from ground snow, AS/NZS 1170.3: shape coefficient 0.8 for roofs below 30°.</summary>
        public static double RoofSnow(double groundSnow) => 0.8 * groundSnow;

        /// <summary>
        /// Deflection limits (AS 1684.1 house framing; GLTAA span ratios when set): span divisor and
        /// absolute cap (mm, 0 = none) for the long-term and short-term cases. A cantilever takes
        /// twice its length as the span.
        /// </summary>
        public static void Limits(calsavikMemberUse use, bool gltaa, out double ltDiv, out double ltMax, out double stDiv, out double stMax)
        {
            ltDiv = 300; stDiv = 360; ltMax = 0; stMax = 0;
            if (gltaa)
            {
                return;
            }
            switch (use)
            {
                case calsavikMemberUse.FloorJoist: ltMax = 15; stMax = 9; break;
                case calsavikMemberUse.Bearer: ltMax = 12; stMax = 9; break;
                case calsavikMemberUse.Lintel: ltMax = 10; stDiv = 250; stMax = 8; break;
                case calsavikMemberUse.Rafter: ltMax = 20; stDiv = 250; break;
                default: break;
            }
        }

        public static double Limit(double span, double div, double max) => max > 0 ? Math.Min(span / div, max) : span / div;
    }
}
