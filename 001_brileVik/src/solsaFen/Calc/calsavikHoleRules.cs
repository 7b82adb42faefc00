using System;
using System.Collections.Generic;
using System.Linq;

namespace solsaFen.Calc
{
    /// <summary>A web or solid-section opening: centre X along the member (mm), height H and length W (mm).</summary>
    internal struct calsavikHole
    {
        public double X;
        public double H;
        public double W;
        public bool Round;
        public calsavikHole(double x, double h, double w, bool round)
        {
            X = x;
            H = h;
            W = round ? h : w;
            Round = round;
        }
        /// <summary>Length of web taken by the opening for Vierendeel action (a round hole acts as half its diameter).</summary>
        public double VierendeelLength => Round ? 0.5 * H : W;
        public double Largest => Math.Max(H, W);
    }

    /// <summary>
    /// Openings: an I-joist web opening keeps the web shear of the depth left and the flanges carry
    /// the Vierendeel moment V w / 4 each; a centred opening in a solid section keeps the net
    /// section modulus and shear area, its chords carrying the same Vierendeel moment.
    /// Placement: not above the maximum height, clear of supports and point loads (by the depth of a
    /// solid section, twice the size of a web opening), and twice the larger opening apart.
    /// </summary>
    internal static class calsavikHoleRules
    {
        /// <summary>Shear capacity (N, k1 = 1) of an I-joist at an opening. flangeMCap = phi fb b tf²/6 of one flange (N mm).</summary>
        public static double IBeamShear(double vCap, double webHeight, calsavikHole h, double flangeMCap)
        {
            if (h.H >= webHeight)
            {
                return 0;
            }
            double v = vCap * (1 - h.H / webHeight);
            double w = h.VierendeelLength;
            return w > 0 ? Math.Min(v, 4 * flangeMCap / w) : v;
        }

        /// <summary>Moment (N mm) and shear (N) capacities, k1 = 1, of a b x d solid section with a centred opening.</summary>
        public static void SolidCapacities(double b, double d, calsavikHole h, double phiFb, double phiFs, out double mCap, out double vCap)
        {
            if (h.H >= d)
            {
                mCap = 0;
                vCap = 0;
                return;
            }
            mCap = phiFb * b * (d * d * d - h.H * h.H * h.H) / (6 * d);
            vCap = phiFs * 2.0 / 3.0 * b * (d - h.H);
            double chord = (d - h.H) / 2;
            double w = h.VierendeelLength;
            if (w > 0)
            {
                vCap = Math.Min(vCap, 4 * phiFb * b * chord * chord / 6 / w);
            }
        }

        /// <summary>Clear distance an I-joist web opening keeps from supports and point loads: twice its larger size.</summary>
        public static double WebClearance(calsavikHole h) => 2 * h.Largest;

        /// <summary>
        /// Placement rules. supportFaces: (left face, right face) of each support (mm); clearance:
        /// the clear distance a hole keeps from supports and point loads. Returns one message per
        /// broken rule, indexed by the hole.
        /// </summary>
        public static List<(int hole, string msg)> Placement(IList<calsavikHole> holes, Func<calsavikHole, double> clearance, double maxHeight, IList<(double x0, double x1)> supportFaces, IEnumerable<double> pointLoads, double length)
        {
            var errs = new List<(int, string)>();
            var pts = pointLoads?.ToList() ?? new List<double>();
            for (int i = 0; i < holes.Count; i++)
            {
                var h = holes[i];
                double x0 = h.X - h.W / 2;
                double x1 = h.X + h.W / 2;
                double depth = clearance(h);
                if (h.H <= 0)
                {
                    errs.Add((i, "Hole " + (char)('A' + i) + " has no size"));
                }
                if (maxHeight > 0 && h.H > maxHeight)
                {
                    errs.Add((i, "Hole " + (char)('A' + i) + " is higher than the maximum of " + maxHeight.ToString("0") + " mm"));
                }
                if (x0 < 0 || x1 > length)
                {
                    errs.Add((i, "Hole " + (char)('A' + i) + " lies outside the member"));
                }
                foreach (var s in supportFaces)
                {
                    double gap = x1 <= s.x0 ? s.x0 - x1 : x0 >= s.x1 ? x0 - s.x1 : -1;
                    if (gap < depth)
                    {
                        errs.Add((i, "Hole " + (char)('A' + i) + " is within " + depth.ToString("0") + " mm of a support"));
                    }
                }
                foreach (double p in pts)
                {
                    double gap = Math.Max(x0 - p, p - x1);
                    if (gap < depth)
                    {
                        errs.Add((i, "Hole " + (char)('A' + i) + " is within " + depth.ToString("0") + " mm of a point load"));
                    }
                }
                for (int j = 0; j < i; j++)
                {
                    var o = holes[j];
                    double gap = Math.Abs(h.X - o.X) - (h.W + o.W) / 2;
                    if (gap < 2 * Math.Max(h.Largest, o.Largest))
                    {
                        errs.Add((i, "Holes " + (char)('A' + j) + " and " + (char)('A' + i) + " are closer than twice the larger hole"));
                    }
                }
            }
            return errs;
        }

        /// <summary>
        /// Strength at each opening for every strength case of a run; capacity(hole) gives
        /// (moment, shear) at k1 = 1. Returns the lowest ratio per hole.
        /// </summary>
        public static double[] Strength(calsavikMemberCheckResult run, IList<calsavikHole> holes, Func<calsavikHole, (double m, double v)> capacity)
        {
            var ratios = holes.Select(_ => 99.0).ToArray();
            var solver = run.Solver;
            for (int i = 0; i < holes.Count; i++)
            {
                var h = holes[i];
                var cap = capacity(h);
                foreach (var c in run.Cases.Where(c => c.Strength))
                {
                    foreach (double x in new[] { h.X - h.W / 2, h.X, h.X + h.W / 2 })
                    {
                        solver.EffectAt(c.Effects, x, out double m, out double v);
                        double rm = Math.Abs(m) < 1 ? 99 : c.K1 * cap.m / Math.Abs(m);
                        double rv = Math.Abs(v) < 1e-3 ? 99 : c.K1 * cap.v / Math.Abs(v);
                        ratios[i] = Math.Min(ratios[i], Math.Min(rm, rv));
                    }
                }
            }
            return ratios;
        }
    
        /// <summary>
        /// Nearest distance (mm) from a support face, moving in direction dir (+1 / -1) and no
        /// further than limitX, at which the opening passes the placement distance and strength;
        /// -1 when no position does.
        /// </summary>
        public static double MinimumDistance(calsavikMemberCheckResult run, calsavikHole h, Func<calsavikHole, (double m, double v)> capacity, double faceX, int dir, double limitX, double clearance)
        {
            for (double gap = clearance; ; gap += 5)
            {
                double x = faceX + dir * (gap + h.W / 2);
                if ((dir > 0 && x > limitX) || (dir < 0 && x < limitX))
                {
                    return -1;
                }
                var probe = new calsavikHole(x, h.H, h.W, h.Round);
                if (Strength(run, new[] { probe }, capacity)[0] >= 1)
                {
                    return gap;
                }
            }
        }
    }
}
