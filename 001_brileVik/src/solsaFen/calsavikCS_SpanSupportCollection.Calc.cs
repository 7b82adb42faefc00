using System;
using System.Collections.Generic;
using System.Linq;
using solsaFen.Calc;
using solsaFen.calsavikLoads;

namespace solsaFen
{
    public partial class calsavikCS_SpanSupportCollection
    {
        /// <summary>Clear distance (mm) kept from supports and walls where the section is not known: a deep joist's depth.</summary>
        private const double HoleClearance = 300;

        /// <summary>
        /// Regions where no web hole may be placed: the supports and the walls with their
        /// clearance, and the back spans of cantilevers carrying walls; overlaps are merged.
        /// </summary>
        public List<calsavikCS_Position> GetConsolidatedInvalidRegions(List<calsavikPointLoad_Wall> Walls)
        {
            var raw = new List<(double a, double b)>();
            foreach (var s in mSupports)
            {
                raw.Add(((double)s.Pos.StartPos - HoleClearance, (double)s.Pos.RightPosition + HoleClearance));
            }
            foreach (var w in Walls ?? new List<calsavikPointLoad_Wall>())
            {
                raw.Add(((double)w.PositionFromLeft - HoleClearance, (double)w.PositionFromLeft + HoleClearance));
            }
            foreach (var p in GetInvalidBackSpanRegions(Walls))
            {
                raw.Add(((double)p.StartPos, (double)p.RightPosition));
            }
            var merged = new List<calsavikCS_Position>();
            foreach (var r in raw.Select(r => (a: Math.Max(0, r.a), b: Math.Min((double)mTotalLength, r.b))).Where(r => r.b > r.a).OrderBy(r => r.a))
            {
                var last = merged.LastOrDefault();
                if (last != null && (double)last.RightPosition >= r.a)
                {
                    last.Length = Math.Max(last.Length, (decimal)r.b - last.StartPos);
                }
                else
                {
                    merged.Add(new calsavikCS_Position((decimal)r.a, (decimal)(r.b - r.a)));
                }
            }
            return merged;
        }

        /// <summary>The back span of each cantilever that carries a wall, twice the cantilever long.</summary>
        public IEnumerable<calsavikCS_Position> GetInvalidBackSpanRegions(List<calsavikPointLoad_Wall> Walls)
        {
            var list = new List<calsavikCS_Position>();
            if (mSupports.Count == 0 || Walls == null)
            {
                return list;
            }
            if (OHA.Length > 0 && Walls.Any(w => w.PositionFromLeft < OHA.Pos.RightPosition))
            {
                list.Add(new calsavikCS_Position(OHA.Pos.RightPosition, Math.Min(mTotalLength - OHA.Pos.RightPosition, mSupports[0].Length + 2 * OHA.Length)));
            }
            if (OHB.Length > 0 && Walls.Any(w => w.PositionFromLeft > OHB.Pos.StartPos))
            {
                decimal start = Math.Max(0, OHB.Pos.StartPos - mSupports[mSupports.Count - 1].Length - 2 * OHB.Length);
                list.Add(new calsavikCS_Position(start, OHB.Pos.StartPos - start));
            }
            return list;
        }

        /// <summary>Checks a new web hole against the supports, walls and the holes already placed; the messages go into HoleErrorMessage.</summary>
        public static void ValidateHoles(calsavikCS_SpanSupportCollection SpanSupports, List<calsavikMemberHole> Holes, calsavikMemberHole NewHole, List<calsavikPointLoad_Wall> Walls)
        {
            Validate(SpanSupports, Holes, NewHole, calsavikHoleRules.WebClearance, 0, (Walls ?? new List<calsavikPointLoad_Wall>()).Select(w => (double)w.PositionFromLeft));
        }

        /// <summary>As ValidateHoles for a solid section: holes within the middle third of the depth, a depth clear of supports and loads.</summary>
        public static void ValidateSolidHoles(calsavikCS_SolidSection Section, calsavikCS_SpanSupportCollection SpanSupports, List<calsavikMemberHole> Holes, calsavikMemberHole NewHole, List<calsavikPointLoad> PointLoads)
        {
            double d = Section.DepthDisplay;
            Validate(SpanSupports, Holes, NewHole, h => d, d / 3.0, (PointLoads ?? new List<calsavikPointLoad>()).Select(p => (double)p.PositionFromLeft));
        }

        private static void Validate(calsavikCS_SpanSupportCollection sl, List<calsavikMemberHole> holes, calsavikMemberHole newHole, Func<calsavikHole, double> clearance, double maxHeight, IEnumerable<double> loads)
        {
            var all = new List<calsavikMemberHole>(holes ?? new List<calsavikMemberHole>());
            if (newHole != null && !all.Contains(newHole))
            {
                all.Add(newHole);
            }
            var errs = calsavikHoleRules.Placement(all.Select(calsavikCS_ScenarioDesign.ToHole).ToList(), clearance, maxHeight, calsavikCS_ScenarioDesign.SupportFaces(sl), loads.ToList(), (double)sl.TotalLengthSpansAndSupports);
            for (int i = 0; i < all.Count; i++)
            {
                var msgs = errs.Where(e => e.hole == i).Select(e => e.msg).ToList();
                if (msgs.Count > 0)
                {
                    all[i].HoleErrorMessage = string.Join("; ", msgs);
                }
            }
        }
    }
}
