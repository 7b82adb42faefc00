using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace solsaFen.Parameters
{
    /// <summary>
    /// A floor live load: distributed load UDL (kPa), concentrated load PointLoad (kN) and the
    /// short-term, long-term and combination factors. Its Id is "UDL/PointLoad".
    /// </summary>
    public class calsavikCS_LiveLoad
    {
        public calsavikCS_LiveLoad()
        {
            PsiS = 0.7;
            PsiL = 0.4;
            PsiC = 0.4;
        }

        /// <summary>Reads an Id or pretty text; null or text without numbers gives no load.</summary>
        public calsavikCS_LiveLoad(string Id) : this()
        {
            double udl;
            double point;
            GetLiveLoadValuesFromString(Id, out udl, out point);
            UDL = udl;
            PointLoad = point;
        }

        public calsavikCS_LiveLoad(calsavikCS_LiveLoad Copy)
        {
            Country = Copy.Country;
            UDL = Copy.UDL;
            PointLoad = Copy.PointLoad;
            PsiL = Copy.PsiL;
            PsiS = Copy.PsiS;
            Category = Copy.Category;
            PsiC = Copy.PsiC;
        }

        public calsavikCS_LiveLoad(calsavikEnumCountry Country, double UDL, double PointLoad, double PsiL, double PsiS, int Category, double PsiC)
        {
            this.Country = Country;
            this.UDL = UDL;
            this.PointLoad = PointLoad;
            this.PsiL = PsiL;
            this.PsiS = PsiS;
            this.Category = Category;
            this.PsiC = PsiC;
        }

        public calsavikEnumCountry Country { get; set; }
        public double UDL { get; set; }
        public double PointLoad { get; set; }
        public double PsiL { get; set; }
        public double PsiS { get; set; }
        public double PsiC { get; set; }
        /// <summary>0 residential, 1 commercial.</summary>
        public int Category { get; set; }

        public string Id()
        {
            return GetLiveLoadToString(UDL, PointLoad);
        }

        public string ToStringPretty
        {
            get { return UDL.ToString("0.0##", CultureInfo.InvariantCulture) + " kPa, " + PointLoad.ToString("0.0##", CultureInfo.InvariantCulture) + " kN"; }
        }

        public override string ToString()
        {
            return Id();
        }

        public static string GetLiveLoadToString(double UDL, double PointLoad)
        {
            return UDL.ToString("0.0##", CultureInfo.InvariantCulture) + "/" + PointLoad.ToString("0.0##", CultureInfo.InvariantCulture);
        }

        /// <summary>The first two numbers of the text are the UDL and the point load.</summary>
        public static void GetLiveLoadValuesFromString(string Text, out double UDL, out double PointLoad)
        {
            UDL = 0;
            PointLoad = 0;
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }
            MatchCollection m = Regex.Matches(Text, @"\d+(\.\d+)?");
            if (m.Count > 0)
            {
                UDL = double.Parse(m[0].Value, CultureInfo.InvariantCulture);
            }
            if (m.Count > 1)
            {
                PointLoad = double.Parse(m[1].Value, CultureInfo.InvariantCulture);
            }
        }

        public static void GetLiveLoadValuesFromString(string Text, out string UDL, out string PointLoad)
        {
            double u;
            double p;
            GetLiveLoadValuesFromString(Text, out u, out p);
            UDL = u.ToString("0.0##", CultureInfo.InvariantCulture);
            PointLoad = p.ToString("0.0##", CultureInfo.InvariantCulture);
        }

        public static void GetLiveLoadValuesFromString(string Text, out calsavikCS_LiveLoad LiveLoad)
        {
            LiveLoad = new calsavikCS_LiveLoad(Text);
        }
    }

    /// <summary>
    /// A loadbearing wall described by the entry text RawInputs: "2400 mm, 40 kg/m²" with the wall
    /// height in mm and its mass in kg/m²; WallLoad is the line load it gives, kN/m.
    /// </summary>
    public class calsavikCS_WallParameters
    {
        public calsavikCS_WallParameters()
        {
            RawInputs = "";
        }

        public calsavikCS_WallParameters(calsavikCS_WallParameters Copy)
        {
            RawInputs = Copy.RawInputs;
        }

        /// <summary>A framed wall of the usual storey height and mass.</summary>
        public calsavikCS_WallParameters(calsavikEnumCountry Country)
        {
            RawInputs = "2400 mm, 40 kg/m²";
        }

        public override string ToString()
        {
            return RawInputs;
        }

        public string RawInputs { get; set; }

        /// <summary>Wall height, mm (first number of RawInputs).</summary>
        public double Height { get { return Number(0); } }

        /// <summary>Wall mass, kg/m² (second number of RawInputs).</summary>
        public double WallMass { get { return Number(1); } }

        /// <summary>Line load of the wall, kN/m.</summary>
        public double WallLoad { get { return Height / 1000.0 * WallMass * Calc.calsavikDesignModel.Gravity / 1000.0; } }

        private double Number(int Index)
        {
            if (string.IsNullOrEmpty(RawInputs))
            {
                return 0;
            }
            MatchCollection m = Regex.Matches(RawInputs, @"\d+(\.\d+)?");
            return m.Count > Index ? double.Parse(m[Index].Value, CultureInfo.InvariantCulture) : 0;
        }
    }
}
