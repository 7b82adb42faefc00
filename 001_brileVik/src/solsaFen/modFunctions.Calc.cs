using System;

namespace solsaFen
{
    /// <summary>Bending capacities (kN·m) of a member for the app's offset-load moment check.</summary>
    public static partial class modFunctions
    {
        public static double Mcapacity_continuous_restraint_ibeam_tension_edge(int NumSections, calsavikCS_IbeamSection Section, calsavikCS_Product Product,
            double kTorsion, double k1, double Lay, calsavikCS_Settings Settings)
        {
            throw new NotImplementedException("issue 4");
        }

        public static double Mcapacity_singlespan_discrete_lateral_restraint_ibeam(int NumSections, calsavikCS_IbeamSection Section, calsavikCS_Product Product,
            double kTorsion, double k1, double Lay, double Factor, double BreadthEffective, calsavikCS_Settings Settings)
        {
            throw new NotImplementedException("issue 4");
        }

        public static double Mcapacity_tension_edge_fully_restrained(int NumSections, calsavikCS_SolidSection Section, double kTorsion, double k1,
            double Zxx, calsavikCS_Product Product, double Factor, calsavikCS_Settings Settings)
        {
            throw new NotImplementedException("issue 4");
        }

        public static double Mcapacity_intermediate_buckling_restraints(int NumSections, calsavikCS_SolidSection Section, double Lay, double kTorsion,
            double k1, calsavikCS_Product Product, double Factor, double Factor2, calsavikCS_Settings Settings)
        {
            throw new NotImplementedException("issue 4");
        }
    }
}
