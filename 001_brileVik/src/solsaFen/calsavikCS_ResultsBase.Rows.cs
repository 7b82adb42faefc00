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

    /// <summary>Unfactored reaction (kN) of one action at one support (1-based).</summary>
    public class calsavikCS_ReactionRow
    {
        public int Support { get; set; }
        public string Action { get; set; }
        public double Reaction { get; set; }
    }

    public abstract partial class calsavikCS_ResultsBase
    {
        /// <summary>Reactions of each action (G, Q, Qr, Su, Wu) at each support, unfactored.</summary>
        public List<calsavikCS_ReactionRow> ActionReactions { get; set; } = new List<calsavikCS_ReactionRow>();
        /// <summary>Deflections checked, one row per span and cantilever and per term (short, long).</summary>
        public List<calsavikCS_ServiceabilityRow> ServiceabilityRows { get; set; } = new List<calsavikCS_ServiceabilityRow>();
        /// <summary>Where the lowest strength and rigidity ratios come from.</summary>
        public string GoverningStrength { get; set; } = "";
        public string GoverningRigidity { get; set; } = "";
    }
}
