using System.Collections.Generic;

namespace solsaFen
{
    /// <summary>One line of the serviceability table: the governing case of a span or cantilever.</summary>
    public class calsavikCS_ServiceabilityRow
    {
        public string Case { get; set; }
        /// <summary>"Span 1", "Cantilever A"...</summary>
        public string Location { get; set; }
        /// <summary>Deflection and its limit, mm.</summary>
        public double Actual { get; set; }
        public double Limit { get; set; }
    }

    public abstract partial class calsavikCS_ResultsBase
    {
        /// <summary>Deflections checked, one row per span and cantilever and per term (short, long).</summary>
        public List<calsavikCS_ServiceabilityRow> ServiceabilityRows { get; set; } = new List<calsavikCS_ServiceabilityRow>();
        /// <summary>Where the lowest strength and rigidity ratios come from.</summary>
        public string GoverningStrength { get; set; } = "";
        public string GoverningRigidity { get; set; } = "";
    }
}
