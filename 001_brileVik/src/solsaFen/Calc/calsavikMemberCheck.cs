/*
 * Checks a timber member against strength, deflection and bearing. Run collects load edges, region
 * midpoints and points of interest and hands them to one calsavikBeamSolver. It solves each action
 * kind once, and floor live load once per region. The strength and serviceability combinations are
 * then built by adding those solutions with load factors, and floor load patterns are bitmasks
 * over the regions in BuildRegions order. Strength cases record bending and shear ratios at every
 * solver station and the required bearing length at each support. Serviceability cases compare the
 * worst deflection in each region with the AS 1684.1 limits. All results go into one
 * calsavikMemberCheckResult, whose ratios start at 99 and only fall.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace solsaFen.Calc
{
    internal enum calsavikActionKind { Dead, FloorLive, RoofLive, Snow, WindUplift }

    /// <summary>Which combination a case is: strength G, G+Q, G+Qr, G+S, G-W; serviceability short, long.</summary>
    internal enum calsavikCaseKind { Dead, DeadLive, DeadRoofLive, DeadSnow, DeadWind, ShortTerm, LongTerm }

    /// <summary>One action (all its loads at characteristic value).</summary>
    internal sealed class calsavikAction
    {
        /// <summary>
        /// SolveKind gathers every action of the same Kind into one solution, so several actions of
        /// a kind simply add together.
        /// </summary>
        public calsavikActionKind Kind;
        public List<calsavikBeamUDL> Udls = new List<calsavikBeamUDL>();
        public List<calsavikBeamPoint> Points = new List<calsavikBeamPoint>();
        public calsavikAction(calsavikActionKind kind)
        {
            Kind = kind;
        }
    }

    /// <summary>
    /// Section over part of the member. MCap = phi k4 k6 k9 fb Z (N mm) and VCap = phi k4 k6 fs As
    /// (N); k1 and the stability factor are applied per load case.
    /// </summary>
    internal sealed class calsavikSegmentSection
    {
        /// <summary>
        /// X0..X1 is matched inclusively by SectionAt, and a later section in the list wins over an
        /// earlier one.
        /// </summary>
        public double X0;
        public double X1;
        public double EI;
        public double MCap;
        public double VCap;
        /// <summary>
        /// Depth and Breadth feed the slenderness S1, and E and Fb feed rho_b; MCap and VCap are
        /// scaled by k1 (and MCap also by k12) for each case.
        /// </summary>
        public double Depth;
        public double Breadth;
        public double E;
        public double Fb;
    }

    internal sealed class calsavikMemberModel
    {
        /// <summary>
        /// Selects the NZ values of k1 and the NZ stability rule, which applies k8 to S1 directly
        /// instead of to rho_b times S1.
        /// </summary>
        public bool NZ;
        public calsavikMemberUse Use;
        public double Length;
        /// <summary>
        /// Read in ascending order, since each span runs from one entry to the next. SupportWidth
        /// is only read at its first and last index.
        /// </summary>
        public double[] SupportX;
        public double[] SupportWidth;
        /// <summary>Sections[0] covers the member; later ones (reinforcement, outriggers) replace it where they lie.</summary>
        public List<calsavikSegmentSection> Sections = new List<calsavikSegmentSection>();
        /// <summary>Restraint spacing of the top and bottom edges (mm): 0 top = continuous, 0 bottom = at supports only.</summary>
        public double TopRestraint;
        public double BottomRestraint;
        /// <summary>phi k4 k6 f'p b (N per mm of bearing) at k1 = 1.</summary>
        public double BearingStrength;
        /// <summary>I-beam bearing capacity (N, k1 = 1) for (intermediate, stiffened, length); null for solid sections.</summary>
        public Func<bool, bool, double, double> IBeamBearing;
        /// <summary>
        /// Multiplies the long-term deflections and the stored permanent deflection.
        /// </summary>
        public double Creep = 2;
        /// <summary>
        /// When set, Limits returns plain span divisors of 300 and 360 with no absolute cap.
        /// </summary>
        public bool GLTAA;
        /// <summary>
        /// Combination factors on floor Q: PsiS for short-term deflection, PsiL for long-term
        /// deflection, PsiC in the snow strength case.
        /// </summary>
        public double PsiS = 0.7;
        public double PsiL = 0.4;
        public double PsiC = 0.4;
        /// <summary>Concentrated floor imposed action (N) placed at each mid-span and cantilever tip.</summary>
        public double FloorPointLoad;
        public List<calsavikAction> Actions = new List<calsavikAction>();
        /// <summary>Positions (mm) where the moments of every strength case are recorded.</summary>
        public List<double> PointsOfInterest = new List<double>();
    }

    internal sealed class calsavikRegion
    {
        public double X0;
        public double X1;
        public int Span;      // 1-based span number; -1 cantilever A, -2 cantilever B
        public double Length => X1 - X0;
    }

    internal sealed class calsavikCaseResult
    {
        public string Name;
        public calsavikCaseKind Kind;
        public bool Strength;
        /// <summary>Multiplies the deflections of a serviceability case (creep).</summary>
        public double DeflectionFactor = 1;
        public double K1;
        public calsavikBeamResult Effects;
        public double[] BearingNoStiffener;
        public double[] BearingStiffened;
    }

    internal sealed class calsavikServiceRow
    {
        public string Case;
        public int Span;
        public double Actual;
        public double Limit;
        /// <summary>
        /// Limit over actual deflection, capped at 99. A deflection below 1e-9 also gives 99.
        /// Example: limit 10 mm and actual -4 mm give 2.5.
        /// </summary>
        public double Ratio => Math.Abs(Actual) < 1e-9 ? 99 : Math.Min(99, Limit / Math.Abs(Actual));
    }

    internal sealed class calsavikPointMoment
    {
        public double X;
        public double M;
        /// <summary>
        /// K1 of the strength case the moment came from. M is the station moment divided by 1e6.
        /// </summary>
        public double K1;
    }

    internal sealed class calsavikMemberCheckResult
    {
        /// <summary>
        /// 99 means nothing has been checked yet. OH1 and OH2 collect the zones of cantilever A and
        /// B, Main collects everything else.
        /// </summary>
        public double StrengthMain = 99;
        public double StrengthOH1 = 99;
        public double StrengthOH2 = 99;
        public double RigidityMain = 99;
        public double RigidityOH1 = 99;
        public double RigidityOH2 = 99;
        /// <summary>
        /// Overwritten each time a new overall minimum appears, so it ends up naming the governing
        /// station or region.
        /// </summary>
        public string GoverningStrength = "";
        public string GoverningRigidity = "";
        public List<calsavikRegion> Regions = new List<calsavikRegion>();
        public List<calsavikCaseResult> Cases = new List<calsavikCaseResult>();
        public List<calsavikServiceRow> Service = new List<calsavikServiceRow>();
        public List<calsavikPointMoment> PointMoments = new List<calsavikPointMoment>();
        /// <summary>Long-term permanent-load deflection (mm) per region, keyed by calsavikRegion.Span.</summary>
        public Dictionary<int, double> PermanentDeflection = new Dictionary<int, double>();
        public double[] BearingNoStiffener;
        public double[] BearingStiffened;
        /// <summary>
        /// MaxMoment starts at 0 and so never goes below it; MinMoment never goes above 0. MaxShear
        /// holds the largest absolute shear.
        /// </summary>
        public double MaxMoment;
        public double MinMoment;
        public double MaxShear;
        public calsavikBeamSolver Solver;
        /// <summary>Effects of the permanent action alone and the creep factor of the member.</summary>
        public calsavikBeamResult Permanent;
        public double Creep;
        /// <summary>Unfactored reactions (N) per support of each action present (G, Q, Qr, Su, Wu); Q takes the worst pattern.</summary>
        public Dictionary<string, double[]> ActionReactions = new Dictionary<string, double[]>();
        public double StrengthRatio => Math.Min(StrengthMain, Math.Min(StrengthOH1, StrengthOH2));
        public double RigidityRatio => Math.Min(RigidityMain, Math.Min(RigidityOH1, RigidityOH2));
    }

    /// <summary>
    /// Runs a member: builds the AS/NZS 1170.0 strength and serviceability combinations (floor
    /// imposed actions pattern-loaded span by span), solves them on one stiffness model and checks
    /// bending (with stability), shear, deflection and bearing.
    /// </summary>
    internal static class calsavikMemberCheck
    {
        public static calsavikMemberCheckResult Run(calsavikMemberModel m)
        {
            // At least one span is needed; Zone also expects a region with Span 1.
            if (m.SupportX == null || m.SupportX.Length < 2)
            {
                throw new calsavikCS_Exception("A member needs at least two supports", "calsavikMemberCheck");
            }
            var breaks = new List<double>();
            foreach (var a in m.Actions)
            {
                foreach (var u in a.Udls)
                {
                    breaks.Add(u.X0);
                    breaks.Add(u.X1);
                }
                foreach (var p in a.Points)
                {
                    breaks.Add(p.X);
                }
            }
            var regions = BuildRegions(m);
            foreach (var r in regions)
            {
                // Mid-span positions go into breaks because FloorPointLoad is later applied there.
                breaks.Add(0.5 * (r.X0 + r.X1));
            }
            breaks.AddRange(m.PointsOfInterest);
            var ei = m.Sections.Select(s => new calsavikEISegment(s.X0, s.X1, s.EI)).ToList();
            // Last argument example: a 6000 mm member gives min(100, 150) = 100, and a 2000 mm
            // member gives 50.
            var solver = new calsavikBeamSolver(m.Length, m.SupportX, ei, breaks, Math.Min(100, m.Length / 40));

            var res = new calsavikMemberCheckResult { Regions = regions, Solver = solver, Creep = m.Creep };
            // Dead load is always solved. The other kinds give null when they carry no loads.
            calsavikBeamResult g = SolveKind(solver, m, calsavikActionKind.Dead, null);
            res.Permanent = g;
            calsavikBeamResult qr = SolveKind(solver, m, calsavikActionKind.RoofLive, null);
            calsavikBeamResult sn = SolveKind(solver, m, calsavikActionKind.Snow, null);
            calsavikBeamResult wu = SolveKind(solver, m, calsavikActionKind.WindUplift, null);
            // One floor live solution per region, in regions order, so bit i of a pattern selects
            // regions[i].
            var qParts = regions.Select(r => SolveKind(solver, m, calsavikActionKind.FloorLive, r)).ToList();
            bool hasQ = m.Actions.Any(a => a.Kind == calsavikActionKind.FloorLive && (a.Udls.Count > 0 || a.Points.Count > 0));
            // With no floor loads the pattern list is empty, so every Q strength and
            // serviceability case is skipped.
            var patterns = hasQ ? Patterns(regions.Count) : new List<int>();
            // All bits set: every region loaded. Used only in the snow combination.
            var qAll = Sum(solver, qParts, (1 << regions.Count) - 1);
            res.ActionReactions["G"] = g.R;
            if (hasQ)
            {
                // Each support takes its own worst pattern, so the values in this array can come
                // from different patterns.
                res.ActionReactions["Q"] = Enumerable.Range(0, solver.SupportX.Length).Select(i => patterns.Max(p => Sum(solver, qParts, p).R[i])).ToArray();
            }
            if (qr != null)
            {
                res.ActionReactions["Qr"] = qr.R;
            }
            if (sn != null)
            {
                res.ActionReactions["Su"] = sn.R;
            }
            if (wu != null)
            {
                res.ActionReactions["Wu"] = wu.R;
            }

            // Strength
            AddStrength(res, solver, m, "1.35G", calsavikCaseKind.Dead, calsavikDuration.Permanent, (g, 1.35));
            foreach (int p in patterns)
            {
                AddStrength(res, solver, m, "1.2G + 1.5Q" + PatternName(regions, p), calsavikCaseKind.DeadLive, calsavikDuration.LongTerm, (g, 1.2), (Sum(solver, qParts, p), 1.5));
            }
            if (m.FloorPointLoad > 0)
            {
                foreach (var r in regions)
                {
                    // Mid-span for a span, x = 0 for cantilever A and the member end for
                    // cantilever B. Example: a span from 3000 to 7000 takes the load at 5000.
                    double x = r.Span > 0 ? 0.5 * (r.X0 + r.X1) : (r.Span == -1 ? 0 : m.Length);
                    var pr = solver.Solve(null, new[] { new calsavikBeamPoint(x, m.FloorPointLoad) });
                    AddStrength(res, solver, m, "1.2G + 1.5Qc (" + RegionName(r) + ")", calsavikCaseKind.DeadLive, calsavikDuration.LongTerm, (g, 1.2), (pr, 1.5));
                }
            }
            if (qr != null)
            {
                AddStrength(res, solver, m, "1.2G + 1.5Qr", calsavikCaseKind.DeadRoofLive, calsavikDuration.ShortTerm, (g, 1.2), (qr, 1.5));
            }
            if (sn != null)
            {
                // qAll is the sum of region solutions with no loads when there is no Q, so the
                // term adds nothing and the name leaves it out.
                AddStrength(res, solver, m, "1.2G + Su" + (hasQ ? " + " + m.PsiC.ToString("0.0#") + "Q" : ""), calsavikCaseKind.DeadSnow, calsavikDuration.MediumTerm, (g, 1.2), (sn, 1.0), (qAll, m.PsiC));
            }
            if (wu != null)
            {
                // Instant duration gives k1 = 1.0. The uplift solution is added at +1.0; any
                // opposing sign must come from the uplift loads themselves.
                AddStrength(res, solver, m, "0.9G - Wu", calsavikCaseKind.DeadWind, calsavikDuration.Instant, (g, 0.9), (wu, 1.0));
            }

            // Serviceability
            var lt = new List<(string, calsavikBeamResult)>();
            var st = new List<(string, calsavikBeamResult)>();
            // Without floor Q the long-term check is G alone; otherwise G is inside every
            // long-term pattern case.
            if (!hasQ)
            {
                lt.Add(("G", g));
            }
            foreach (int p in patterns)
            {
                var qp = Sum(solver, qParts, p);
                lt.Add(("G + " + m.PsiL.ToString("0.0#") + "Q" + PatternName(regions, p), Combine(solver, (g, 1.0), (qp, m.PsiL))));
                st.Add((m.PsiS.ToString("0.0#") + "Q" + PatternName(regions, p), Combine(solver, (qp, m.PsiS))));
            }
            if (qr != null)
            {
                // Roof live and snow use a fixed 0.7 here, not PsiS.
                st.Add(("0.7Qr", Combine(solver, (qr, 0.7))));
            }
            if (sn != null)
            {
                st.Add(("0.7Su", Combine(solver, (sn, 0.7))));
            }
            calsavikTimberCode.Limits(m.Use, m.GLTAA, out double ltDiv, out double ltMax, out double stDiv, out double stMax);
            // Long-term deflections are multiplied by the creep factor; short-term ones are taken
            // at 1.0.
            AddService(res, solver, regions, lt, calsavikCaseKind.LongTerm, m.Creep, ltDiv, ltMax);
            AddService(res, solver, regions, st, calsavikCaseKind.ShortTerm, 1.0, stDiv, stMax);
            foreach (var r in regions)
            {
                // Signed creep times the largest dead-load deflection found in the region.
                res.PermanentDeflection[r.Span] = m.Creep * MaxDeflection(solver, g, r);
            }

            foreach (var row in res.Service)
            {
                double ratio = row.Ratio;
                // The comparison uses the overall minimum before this row is applied, so
                // GoverningRigidity only changes on a new overall low.
                if (ratio < res.RigidityRatio)
                {
                    res.GoverningRigidity = row.Case + ", " + RegionName(regions.First(r => r.Span == row.Span));
                }
                if (row.Span == -1)
                {
                    res.RigidityOH1 = Math.Min(res.RigidityOH1, ratio);
                }
                else if (row.Span == -2)
                {
                    res.RigidityOH2 = Math.Min(res.RigidityOH2, ratio);
                }
                else
                {
                    res.RigidityMain = Math.Min(res.RigidityMain, ratio);
                }
            }

            int ns = m.SupportX.Length;
            res.BearingNoStiffener = new double[ns];
            res.BearingStiffened = new double[ns];
            // The bearing envelope takes the largest required length over strength cases only;
            // serviceability cases have no bearing arrays.
            foreach (var c in res.Cases.Where(c => c.Strength))
            {
                for (int s = 0; s < ns; s++)
                {
                    res.BearingNoStiffener[s] = Math.Max(res.BearingNoStiffener[s], c.BearingNoStiffener[s]);
                    res.BearingStiffened[s] = Math.Max(res.BearingStiffened[s], c.BearingStiffened[s]);
                }
            }
            return res;
        }

        public static List<calsavikRegion> BuildRegions(calsavikMemberModel m)
        {
            var list = new List<calsavikRegion>();
            double[] s = m.SupportX;
            int n = s.Length - 1;
            // A cantilever exists only if the support face, at its centre minus half its width,
            // lies more than 0.5 mm inside the member end. Example: a support at 45 mm with 90 mm
            // width gives 0, so no cantilever A.
            if (s[0] - m.SupportWidth[0] / 2 > 0.5)
            {
                list.Add(new calsavikRegion { X0 = 0, X1 = s[0], Span = -1 });
            }
            for (int i = 1; i < s.Length; i++)
            {
                list.Add(new calsavikRegion { X0 = s[i - 1], X1 = s[i], Span = i });
            }
            if (m.Length - s[n] - m.SupportWidth[n] / 2 > 0.5)
            {
                list.Add(new calsavikRegion { X0 = s[n], X1 = m.Length, Span = -2 });
            }
            return list;
        }

        public static calsavikRegion RegionAt(List<calsavikRegion> regions, double x)
        {
            // A shared boundary goes to the earlier region. An x outside every region falls back
            // to the first or the last one.
            return regions.FirstOrDefault(r => x >= r.X0 && x <= r.X1) ?? (x < regions[0].X0 ? regions[0] : regions[regions.Count - 1]);
        }

        public static string RegionName(calsavikRegion r) => r.Span == -1 ? "cantilever A" : r.Span == -2 ? "cantilever B" : "span " + r.Span;

        /// <summary>All non-empty sets of loaded regions up to six regions, otherwise all, each, alternate and adjacent pairs.</summary>
        private static List<int> Patterns(int n)
        {
            // Bitmask with all n region bits set.
            int all = (1 << n) - 1;
            if (n <= 6)
            {
                // The stable sort puts the all-loaded mask first. Example for n = 3: 7, 1, 2, 3,
                // 4, 5, 6.
                return Enumerable.Range(1, all).OrderByDescending(p => p == all).ToList();
            }
            var set = new List<int> { all };
            int odd = 0;
            int even = 0;
            for (int i = 0; i < n; i++)
            {
                set.Add(1 << i);
                if (i % 2 == 0)
                {
                    odd |= 1 << i;
                }
                else
                {
                    even |= 1 << i;
                }
                if (i > 0)
                {
                    // 3 << (i - 1) loads regions i-1 and i together.
                    set.Add(3 << (i - 1));
                }
                set.Add(all & ~(1 << i));
            }
            // The masks named odd and even hold bits 0, 2, 4… and bits 1, 3, 5… respectively.
            // Distinct removes repeats, such as a single or a pair that equals all when n is
            // small.
            set.Add(odd); set.Add(even);
            return set.Distinct().ToList();
        }

        private static string PatternName(List<calsavikRegion> regions, int p)
        {
            // The fully loaded pattern gets no suffix in the case name.
            if (p == (1 << regions.Count) - 1)
            {
                return "";
            }
            var names = new List<string>();
            for (int i = 0; i < regions.Count; i++)
            {
                if ((p & (1 << i)) != 0)
                {
                    names.Add(RegionName(regions[i]));
                }
            }
            return " (" + string.Join(", ", names) + ")";
        }

        private static calsavikBeamResult SolveKind(calsavikBeamSolver solver, calsavikMemberModel m, calsavikActionKind kind, calsavikRegion only)
        {
            var udls = new List<calsavikBeamUDL>();
            var pts = new List<calsavikBeamPoint>();
            foreach (var a in m.Actions.Where(a => a.Kind == kind))
            {
                foreach (var u in a.Udls)
                {
                    // Each UDL is clipped to the region, and one lying wholly outside it is
                    // dropped.
                    double x0 = only == null ? u.X0 : Math.Max(u.X0, only.X0);
                    double x1 = only == null ? u.X1 : Math.Min(u.X1, only.X1);
                    if (x1 > x0)
                    {
                        udls.Add(new calsavikBeamUDL(x0, x1, u.W));
                    }
                }
                foreach (var p in a.Points)
                {
                    // A point load belongs to a region on the half-open interval X0 <= x < X1, so
                    // a load on a shared support counts once, in the later region. The region
                    // ending within 0.5 mm of the member end also takes a load at its end.
                    if (only == null || (p.X >= only.X0 && (p.X < only.X1 || (only.X1 >= m.Length - 0.5 && p.X <= only.X1))))
                    {
                        pts.Add(p);
                    }
                }
            }
            // Only whole-member, non-dead solves can return null. Region solves are always made,
            // so pattern sums have one entry per region.
            if (only == null && kind != calsavikActionKind.Dead && udls.Count == 0 && pts.Count == 0)
            {
                return null;
            }
            return solver.Solve(udls, pts);
        }

        private static calsavikBeamResult Sum(calsavikBeamSolver solver, List<calsavikBeamResult> parts, int pattern)
        {
            // Starts from a zero result sized like the solver and adds each selected part at
            // factor 1.
            var r = new calsavikBeamResult(solver.StationCount, solver.PointCount, solver.SupportX.Length);
            for (int i = 0; i < parts.Count; i++)
            {
                if ((pattern & (1 << i)) != 0)
                {
                    r.AddScaled(parts[i], 1.0);
                }
            }
            return r;
        }

        private static calsavikBeamResult Combine(calsavikBeamSolver solver, params (calsavikBeamResult r, double f)[] terms)
        {
            var r = new calsavikBeamResult(solver.StationCount, solver.PointCount, solver.SupportX.Length);
            foreach (var t in terms)
            {
                // Null terms are skipped, which lets absent actions such as qr or wu be passed
                // safely.
                if (t.r != null)
                {
                    r.AddScaled(t.r, t.f);
                }
            }
            return r;
        }

        /// <summary>Which ratio an element counts for: -1/-2 for a cantilever and the back span it holds down, else 0.</summary>
        private static int Zone(calsavikMemberModel m, List<calsavikRegion> regions, double x)
        {
            var a = regions.FirstOrDefault(r => r.Span == -1);
            var b = regions.FirstOrDefault(r => r.Span == -2);
            var first = regions.First(r => r.Span == 1);
            var last = regions.Last(r => r.Span > 0);
            // Cantilever A's zone reaches past its support by the lesser of its own length and
            // half the first span. Example: cantilever 0–600 with a 4000 mm first span gives
            // min(600, 2000), so x < 1200 counts as -1. A is tested before B.
            if (a != null && x < a.X1 + Math.Min(a.Length, first.Length / 2))
            {
                return -1;
            }
            if (b != null && x > b.X0 - Math.Min(b.Length, last.Length / 2))
            {
                return -2;
            }
            return 0;
        }

        private static void AddStrength(calsavikMemberCheckResult res, calsavikBeamSolver solver, calsavikMemberModel m, string name, calsavikCaseKind kind, calsavikDuration dur, params (calsavikBeamResult r, double f)[] terms)
        {
            double k1 = calsavikTimberCode.K1(m.NZ, dur);
            var eff = Combine(solver, terms);
            var c = new calsavikCaseResult { Name = name, Kind = kind, Strength = true, K1 = k1, Effects = eff };
            res.Cases.Add(c);
            for (int s = 0; s < solver.StationCount; s++)
            {
                double x = solver.StationX(s);
                // Section and region are taken at the midpoint of the station's element, so a
                // station on a section boundary uses that element's section.
                double xm = solver.ElementMidX(solver.StationElement(s));
                var sec = SectionAt(m, xm);
                var reg = RegionAt(res.Regions, xm);
                double M = eff.M[s];
                double V = eff.V[s];
                res.MaxMoment = Math.Max(res.MaxMoment, M);
                res.MinMoment = Math.Min(res.MinMoment, M);
                res.MaxShear = Math.Max(res.MaxShear, Math.Abs(V));
                double s1;
                // Sagging (M >= 0) compresses the top edge at TopRestraint spacing; a spacing of 0
                // gives S1 = 0 and so k12 = 1. For hogging, bottom restraint spacing is capped at
                // the region length. With no bottom restraint and a continuous top, the
                // tension-edge formula over the region length is used.
                if (M >= 0)
                {
                    s1 = calsavikTimberCode.S1Compression(sec.Depth, sec.Breadth, m.TopRestraint);
                }
                else if (m.BottomRestraint > 0)
                {
                    s1 = calsavikTimberCode.S1Compression(sec.Depth, sec.Breadth, Math.Min(m.BottomRestraint, reg.Length));
                }
                else if (m.TopRestraint <= 0)
                {
                    s1 = calsavikTimberCode.S1Tension(sec.Depth, sec.Breadth, reg.Length);
                }
                else
                {
                    s1 = calsavikTimberCode.S1Compression(sec.Depth, sec.Breadth, reg.Length);
                }
                // The ratio argument of rho_b is fixed at 0.25.
                double k12 = calsavikTimberCode.Stability(m.NZ, calsavikTimberCode.RhoB(sec.E, sec.Fb, 0.25), s1);
                // Example: MCap 10e6, k1 0.8, k12 1 and M 4e6 give 2. Moments below 1 and shears
                // below 1e-3 give 99.
                double rm = Math.Abs(M) < 1 ? 99 : sec.MCap * k1 * k12 / Math.Abs(M);
                double rv = Math.Abs(V) < 1e-3 ? 99 : sec.VCap * k1 / Math.Abs(V);
                double ratio = Math.Min(99, Math.Min(rm, rv));
                int zone = Zone(m, res.Regions, xm);
                if (ratio < res.StrengthRatio)
                {
                    res.GoverningStrength = (rm <= rv ? "bending" : "shear") + ", " + name + ", " + x.ToString("0") + " mm";
                }
                if (zone == -1)
                {
                    res.StrengthOH1 = Math.Min(res.StrengthOH1, ratio);
                }
                else if (zone == -2)
                {
                    res.StrengthOH2 = Math.Min(res.StrengthOH2, ratio);
                }
                else
                {
                    res.StrengthMain = Math.Min(res.StrengthMain, ratio);
                }
            }
            foreach (double x in m.PointsOfInterest)
            {
                // Uses the station nearest to the point of interest.
                int s = Enumerable.Range(0, solver.StationCount).OrderBy(i => Math.Abs(solver.StationX(i) - x)).First();
                res.PointMoments.Add(new calsavikPointMoment { X = x, M = eff.M[s] / 1e6, K1 = k1 });
            }
            int ns = solver.SupportX.Length;
            c.BearingNoStiffener = new double[ns];
            c.BearingStiffened = new double[ns];
            for (int i = 0; i < ns; i++)
            {
                // An outer support counts as an end support only when no cantilever lies beyond
                // it. Every other support is intermediate, which lets BearingFactor raise the
                // capacity of short bearings.
                bool end = (i == 0 && res.Regions[0].Span != -1) || (i == ns - 1 && res.Regions[res.Regions.Count - 1].Span != -2);
                c.BearingNoStiffener[i] = RequiredBearing(m, eff.R[i], k1, end, false);
                // A stiffened bearing is only worked out when an I-beam bearing function is given;
                // otherwise it stays 0.
                c.BearingStiffened[i] = m.IBeamBearing == null ? 0 : RequiredBearing(m, eff.R[i], k1, end, true);
            }
        }

        /// <summary>Shortest bearing length (mm) whose capacity carries the reaction; 9999 when none does.</summary>
        public static double RequiredBearing(calsavikMemberModel m, double reaction, double k1, bool endSupport, bool stiffened)
        {
            // A zero or upward reaction needs no bearing.
            if (reaction <= 0)
            {
                return 0;
            }
            // Tries 1 mm steps up to 600 mm; the I-beam function receives intermediate =
            // !endSupport. Example: BearingStrength 50 N/mm at an end support, k1 0.8, reaction
            // 4000 N: 0.8 × 50 × l ≥ 4000 first holds at l = 100.
            for (int l = 1; l <= 600; l++)
            {
                double cap = m.IBeamBearing != null ? m.IBeamBearing(!endSupport, stiffened, l) : m.BearingStrength * calsavikTimberCode.BearingFactor(l, endSupport) * l;
                if (k1 * cap >= reaction)
                {
                    return l;
                }
            }
            return 9999;
        }

        private static calsavikSegmentSection SectionAt(calsavikMemberModel m, double x)
        {
            // Falls back to Sections[0] when no section covers x.
            calsavikSegmentSection sec = m.Sections[0];
            foreach (var s in m.Sections)
            {
                if (x >= s.X0 && x <= s.X1)
                {
                    sec = s;
                }
            }
            return sec;
        }

        public static double MaxDeflection(calsavikBeamSolver solver, calsavikBeamResult r, calsavikRegion reg)
        {
            double max = 0;
            for (int p = 0; p < solver.PointCount; p++)
            {
                double x = solver.PointX(p);
                // Keeps the signed value of largest magnitude among points within ±0.1 mm of the
                // region; gives 0 if none lie there.
                if (x >= reg.X0 - 0.1 && x <= reg.X1 + 0.1 && Math.Abs(r.D[p]) > Math.Abs(max))
                {
                    max = r.D[p];
                }
            }
            return max;
        }

        private static void AddService(calsavikMemberCheckResult res, calsavikBeamSolver solver, List<calsavikRegion> regions, List<(string name, calsavikBeamResult r)> cases, calsavikCaseKind kind, double factor, double div, double max)
        {
            string prefix = kind == calsavikCaseKind.LongTerm ? "Long term: " : "Short term: ";
            foreach (var c in cases)
            {
                // Serviceability cases are recorded with K1 = 1 and no bearing arrays.
                res.Cases.Add(new calsavikCaseResult { Name = prefix + c.name, Kind = kind, Effects = c.r, DeflectionFactor = factor, K1 = 1 });
            }
            foreach (var reg in regions)
            {
                // A cantilever is checked against twice its length. Example: a 4000 mm floor-joist
                // span gives a long-term limit of min(4000/300 = 13.3, 15) = 13.3 mm.
                double span = reg.Span > 0 ? reg.Length : 2 * reg.Length;
                double limit = calsavikTimberCode.Limit(span, div, max);
                calsavikServiceRow worst = null;
                foreach (var c in cases)
                {
                    double d = factor * MaxDeflection(solver, c.r, reg);
                    // Keeps one row per region: the case with the largest absolute factored
                    // deflection.
                    if (worst == null || Math.Abs(d) > Math.Abs(worst.Actual))
                    {
                        worst = new calsavikServiceRow { Case = prefix + c.name, Span = reg.Span, Actual = d, Limit = limit };
                    }
                }
                if (worst != null)
                {
                    res.Service.Add(worst);
                }
            }
        }
    }
}
