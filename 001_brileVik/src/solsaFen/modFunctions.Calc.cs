using System;
using solsaFen.Calc;

namespace solsaFen
{
    /// <summary>
    /// Bending capacities (kN·m) of a member for the app's offset-load moment check: phi k1 k6 fb Z
    /// times the stability factor of the restraint named (AS 1720.1 k12 / NZS 3603 k8), times
    /// kTorsion and, for solid sections, the factor passed.
    /// </summary>
    public static partial class modFunctions
    {
        /// <summary>I-joist with its tension edge continuously restrained and torsional restraint at Lay (mm).</summary>
        public static double Mcapacity_continuous_restraint_ibeam_tension_edge(int NumSections, calsavikCS_IbeamSection Section, calsavikCS_Product Product,
            double kTorsion, double k1, double Lay, calsavikCS_Settings Settings)
        {
            var s = Base(NumSections, Section, Product, Settings);
            return Capacity(s, Settings, k1, kTorsion, calsavikTimberCode.S1Tension(s.Depth, s.Breadth, Math.Max(1, Lay)));
        }

        /// <summary>I-joist with its compression edge restrained at Lay (mm); BreadthEffective is the flange width of one ply.</summary>
        public static double Mcapacity_singlespan_discrete_lateral_restraint_ibeam(int NumSections, calsavikCS_IbeamSection Section, calsavikCS_Product Product,
            double kTorsion, double k1, double Lay, double Factor, double BreadthEffective, calsavikCS_Settings Settings)
        {
            var s = Base(NumSections, Section, Product, Settings);
            return Capacity(s, Settings, k1, kTorsion, calsavikTimberCode.S1Compression(s.Depth, BreadthEffective * Math.Max(1, NumSections), Lay));
        }

        /// <summary>Solid section, fully restrained: no loss to stability.</summary>
        public static double Mcapacity_tension_edge_fully_restrained(int NumSections, calsavikCS_SolidSection Section, double kTorsion, double k1,
            double Zxx, calsavikCS_Product Product, double Factor, calsavikCS_Settings Settings)
        {
            var s = Base(NumSections, Section, Product, Settings);
            s.MCap *= Zxx > 0 && Section.Zxx > 0 ? Zxx / Section.Zxx : 1;
            return Factor * Capacity(s, Settings, k1, kTorsion, 0);
        }

        /// <summary>Solid section with its compression edge restrained at Lay (mm).</summary>
        public static double Mcapacity_intermediate_buckling_restraints(int NumSections, calsavikCS_SolidSection Section, double Lay, double kTorsion,
            double k1, calsavikCS_Product Product, double Factor, double Factor2, calsavikCS_Settings Settings)
        {
            var s = Base(NumSections, Section, Product, Settings);
            return Factor2 * Capacity(s, Settings, k1, kTorsion, calsavikTimberCode.S1Compression(s.Depth, s.Breadth, Lay));
        }

        private static calsavikSegmentSection Base(int n, calsavikCS_Section section, calsavikCS_Product product, calsavikCS_Settings settings)
        {
            var country = settings != null ? settings.Country : calsavikEnumCountry.Australia;
            return calsavikDesignModel.Section(new calsavikCS_ProductAndSection(country, settings?.Region, Math.Max(1, n), product, section), settings, 0, 0, 1, 0, 0);
        }

        private static double Capacity(calsavikSegmentSection s, calsavikCS_Settings settings, double k1, double kTorsion, double s1)
        {
            bool nz = settings != null && settings.Country == calsavikEnumCountry.NewZealand;
            double k12 = calsavikTimberCode.Stability(nz, calsavikTimberCode.RhoB(s.E, s.Fb, 0.25), s1);
            return s.MCap * k1 * k12 * kTorsion / 1e6;
        }
    }
}
