/*
 * Holds one plywood flooring option's stress grade, thickness, section and check ratios. It
 * exposes a display colour that flags options whose rigidity or capacity ratio falls short.
 */
using Microsoft.Maui.Graphics ;

namespace designIT7.Models
{
    public class PlywoodFlooringResults
    {
        public string StressGrade { get; set; }

        public float Thickness { get; set; }
        public string ProductSection { get; set; }
        public double RigidityRatio { get; set; }
        public double CapacityRatio { get; set; }
        public string RigidityRatioPretty { get; set; }
        public string CapacityRatioPretty { get; set; }

        public double EIX { get; set; }
        /// <summary>
        /// Red if either ratio is below 1, otherwise black. For example, rigidity 0.8 and capacity
        /// 1.2 give Red.
        /// </summary>
        public Color ItemColor => RigidityRatio < 1 | CapacityRatio < 1 ? Colors.Red : Colors.Black; 
    }
}
