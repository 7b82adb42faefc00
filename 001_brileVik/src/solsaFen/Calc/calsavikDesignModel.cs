/*
 * Converts products, sections, loads and overhang details into a member model for the beam kernel,
 * in mm, N and N/mm. Section and Combine give segment sections carrying stiffness and moment and
 * shear capacities, and Bearing adds the member's bearing capacities. AddLoads cuts the member at
 * every UDL end, evaluates the loads covering each piece's midpoint and appends downward UDLs and
 * point loads to one action per load kind, fetched or created by Get. Cantilever appends
 * strengthened sections over and behind an overhang. Add and Point drop zero loads, so an action
 * may end up with none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using solsaFen.calsavikLoads;
using solsaFen.Parameters;

namespace solsaFen.Calc
{
    /// <summary>
    /// Turns the engine's products, sections and loads into the kernel's model. Units: mm, N,
    /// N/mm; masses kg/m² and load widths m as the loads hold them.
    /// </summary>
    internal static class calsavikDesignModel
    {
        public const double Gravity = 9.81;
        /// <summary>Share of plywood plies running along the member when it bends on edge.</summary>
        private const double PlyParallelShare = 0.5;

        public static bool IsNZ(calsavikEnumCountry c) => c == calsavikEnumCountry.NewZealand;

        /// <summary>The product's capacity factor, else the code's.</summary>
        public static double Phi(calsavikCS_Product p, bool nz) => p.Phi > 0 ? p.Phi : calsavikTimberCode.Phi(nz);

        /// <summary>The settings' high-temperature factor k6, else 1.</summary>
        public static double K6(calsavikCS_Settings settings) => settings != null && settings.K6HighTempFactor > 0 ? settings.K6HighTempFactor : 1.0;

        /// <summary>Section of n plies of a product from x0 to x1 (k1 and stability applied later).</summary>
        public static calsavikSegmentSection Section(calsavikCS_ProductAndSection ps, calsavikCS_Settings settings, double x0, double x1, int nMem, double spacing, double span)
        {
            var p = ps.Product;
            var s = ps.Section;
            // A count of zero or less is treated as one section.
            int n = Math.Max(1, ps.NumSections);
            bool nz = IsNZ(ps.Country);
            double phi = Phi(p, nz);
            double k6 = K6(settings);
            var seg = new calsavikSegmentSection { X0 = x0, X1 = x1, Depth = s.DepthDisplay, Breadth = s.BreadthDisplay * n, E = p.E.X, Fb = p.Fb };
            if (s is calsavikCS_IbeamSection ib)
            {
                // Positive listed values are scaled by 1e9, 1e6 and 1e3 into N mm², N mm and N;
                // otherwise they come from E, fb, fs and the section properties.
                seg.EI = n * (ib.EI > 0 ? ib.EI * 1e9 : p.E.X * ib.Ixx);
                seg.MCap = n * k6 * (ib.MomentCapacity > 0 ? ib.MomentCapacity * 1e6 : phi * p.Fb * ib.Zxx);
                seg.VCap = n * k6 * (ib.ShearCapacity > 0 ? ib.ShearCapacity * 1e3 : phi * p.Fs * ib.WebThickness * ib.DepthDisplay);
            }
            else
            {
                // Sawn means not glulam and a menu group containing "sawn" in any case; a null
                // group counts as not sawn.
                bool sawn = !p.IsGlulam() && (p.MenuGroup ?? "").IndexOf("sawn", StringComparison.OrdinalIgnoreCase) >= 0;
                double k9 = calsavikTimberCode.K9(nz, sawn, n, nMem, spacing, span);
                seg.EI = n * p.E.X * s.Ixx;
                seg.MCap = n * phi * k6 * k9 * p.Fb * s.Zxx;
                // Two-thirds of the area as the shear area, so average shear stress is two-thirds
                // of the peak on a rectangle.
                seg.VCap = n * phi * k6 * p.Fs * 2.0 / 3.0 * s.Area;
            }
            return seg;
        }

        /// <summary>
        /// Sums stiffness, capacities and breadth; the depth is the larger one, and E and fb are
        /// taken from a.
        /// </summary>
        public static calsavikSegmentSection Combine(calsavikSegmentSection a, calsavikSegmentSection b, double x0, double x1)
        {
            return new calsavikSegmentSection
            {
                X0 = x0, X1 = x1, EI = a.EI + b.EI, MCap = a.MCap + b.MCap, VCap = a.VCap + b.VCap,
                Depth = Math.Max(a.Depth, b.Depth), Breadth = a.Breadth + b.Breadth, E = a.E, Fb = a.Fb
            };
        }

        /// <summary>Self-weight of n plies, N/mm.</summary>
        public static double SelfWeight(calsavikCS_ProductAndSection ps) => ps.Product.Density * ps.Section.Area * Math.Max(1, ps.NumSections) * Gravity * 1e-9;

        /// <summary>Bearing capacity functions of the member at k1 = 1.</summary>
        public static void Bearing(calsavikMemberModel m, calsavikCS_ProductAndSection ps, calsavikCS_Settings settings)
        {
            int n = Math.Max(1, ps.NumSections);
            double k6 = K6(settings);
            double phi = Phi(ps.Product, m.NZ);
            // Capacity per unit bearing length: n phi k6 fp times the effective breadth.
            m.BearingStrength = n * phi * k6 * ps.Product.Fp * ps.Section.BreadthEffective;
            if (ps.Section is calsavikCS_IbeamSection ib && ib.Capacities != null && ib.Capacities.CapacitiesSet())
            {
                var caps = ib.Capacities;
                m.IBeamBearing = (intermediate, stiffened, length) =>
                {
                    var type = intermediate ? calsavikEnumSupportType.IntermediateSupport : calsavikEnumSupportType.EndSupport;
                    var rows = intermediate ? caps.IntermediateCapacities : caps.EndCapacities;
                    // A bearing shorter than the shortest tabulated row returns 0.
                    if ((decimal)length < rows.Min(r => r.Bearing))
                    {
                        return 0;
                    }
                    double kn = stiffened ? caps.GetCapacityForBearing_WebSitffener(type, (decimal)length) : caps.GetCapacityForBearing_NoSitffener(type, (decimal)length);
                    // The tabulated capacity is scaled by 1000 into N, then by the count of
                    // sections and k6.
                    return n * k6 * kn * 1000;
                };
            }
        }

        /// <summary>
        /// The actions of a member's loads: floor loads over the spacing (or over the floor load
        /// width of a beam), roof loads over the roof load width, walls and point loads.
        /// </summary>
        public static void AddLoads(calsavikMemberModel m, calsavikAllLoads loads, double spacing, calsavikCS_WindClass wind, calsavikCS_SnowLoad snow, bool beam)
        {
            var g = Get(m, calsavikActionKind.Dead);
            var q = Get(m, calsavikActionKind.FloorLive);
            var qr = Get(m, calsavikActionKind.RoofLive);
            var su = Get(m, calsavikActionKind.Snow);
            var wu = Get(m, calsavikActionKind.WindUplift);
            // Snow and uplift pressures stay 0 when snow or a wind speed is absent, which zeroes
            // their loads below.
            double sg = snow != null && snow.HasSnow ? calsavikTimberCode.RoofSnow(snow.Ground_SnowLoad_Strength) : 0;
            double pu = wind != null && wind.UltimateSpeed > 0 ? calsavikTimberCode.RoofUplift(wind.UltimateSpeed) : 0;

            // The sorted set drops exact duplicate cut positions; every UDL end, clamped to the
            // member, cuts a piece.
            var cuts = new SortedSet<double> { 0, m.Length };
            foreach (calsavikLoadUDLBase u in loads.LiveLoadUDLColl.Cast<calsavikLoadUDLBase>().Concat(loads.DeadLoadUDLColl).Concat(loads.RLWLoadUDLColl)
                         .Concat(loads.RMLoadUDLColl).Concat(loads.FLWLoadUDLColl).Concat(loads.WallLoadUDLColl))
            {
                if (u.Position == null)
                {
                    continue;
                }
                cuts.Add(Clamp(m, (double)u.StartPosition));
                cuts.Add(Clamp(m, (double)u.RightPosition));
            }
            // Total roof area from every roof load width times its position length, whether or not
            // it touches the member; it sets the roof live pressure.
            double roofArea = loads.RLWLoadUDLColl.Sum(u => u.Value * (double)(u.Position?.Length ?? 0) / 1000);
            double[] c = cuts.ToArray();
            for (int i = 0; i + 1 < c.Length; i++)
            {
                double a = c[i];
                double b = c[i + 1];
                double x = 0.5 * (a + b);
                // Pieces under 0.5 mm are skipped, as the kernel drops nodes that close together.
                if (b - a < 0.5)
                {
                    continue;
                }
                // A beam's width is its floor load widths covering x, summed and converted from m
                // to mm; a joist uses the spacing.
                double width = beam ? 1000 * Sum(loads.FLWLoadUDLColl, x, u => u.Value) : spacing;
                // Masses times gravity and 1e-3 give pressures; times a width in mm and 1e-3 they
                // give N/mm.
                double dead = Sum(loads.DeadLoadUDLColl, x, u => u.Value) * Gravity * 1e-3;
                // Only the heaviest live load covering x counts; live loads are not summed.
                var ll = loads.LiveLoadUDLColl.Where(u => Covers(u, x) && u.Value != null).OrderByDescending(u => u.Value.UDL).FirstOrDefault();
                double rlw = Sum(loads.RLWLoadUDLColl, x, u => u.Value);
                double rm = loads.RMLoadUDLColl.Where(u => Covers(u, x)).Select(u => u.Value).DefaultIfEmpty(0).Max();
                // Dead load: floor dead over the width, roof width times the largest roof mass
                // covering x, plus wall line loads.
                Add(g, a, b, dead * width * 1e-3 + rlw * rm * Gravity * 1e-3 + Sum(loads.WallLoadUDLColl, x, u => u.Value));
                if (ll != null)
                {
                    Add(q, a, b, ll.Value.UDL * width * 1e-3);
                }
                Add(qr, a, b, rlw * calsavikTimberCode.RoofLive(roofArea));
                Add(su, a, b, rlw * sg);
                // Uplift is entered negative, against the downward-positive convention.
                Add(wu, a, b, -rlw * pu);
            }
            // Combination factors, and a joist's floor point load, come from the heaviest live
            // load on the whole member.
            var live = loads.LiveLoadUDLColl.Where(u => u.Value != null).Select(u => u.Value).OrderByDescending(v => v.UDL).FirstOrDefault();
            if (live != null)
            {
                m.PsiS = live.PsiS; m.PsiL = live.PsiL; m.PsiC = live.PsiC;
                if (!beam)
                {
                    m.FloorPointLoad = live.PointLoad * 1000;
                }
            }

            foreach (var w in loads.PointLoadWallColl)
            {
                double x = Clamp(m, (double)w.PositionFromLeft);
                // A joist takes a wall over its spacing; a beam over the wall's load width, or, for a
                // wall carrying floor loads only (whose FLW is the floor it carries), over its own FLW.
                double ownFlw = Sum(loads.FLWLoadUDLColl, x, u => u.Value);
                double t = !(beam || w.IsBearer || spacing <= 0) ? spacing / 1000 : w.FloorMass > 0 && ownFlw > 0 ? ownFlw : w.FLW;
                double roofDead = w.RLW * w.RoofMass * Gravity * 1e-3;
                double floorDead = w.FloorMass > 0 ? w.FLW * w.FloorMass * Gravity * 1e-3 : 0;
                double floorLive = w.FloorMass > 0 && !string.IsNullOrEmpty(w.PerpLiveLoad) ? w.FLW * new calsavikCS_LiveLoad(w.PerpLiveLoad).UDL : 0;
                double wall = w.TheWall == null ? 0 : w.TheWall.WallLoad;
                // Loads per metre times the tributary t in m give kN, and 1000 turns them into N.
                Point(g, x, (roofDead + floorDead + wall) * t * 1000);
                Point(q, x, floorLive * t * 1000);
                // Roof live pressure here comes from this wall's own tributary roof area.
                Point(qr, x, w.RLW * calsavikTimberCode.RoofLive(w.RLW * t) * t * 1000);
                Point(su, x, w.RLW * sg * t * 1000);
                Point(wu, x, -w.RLW * pu * t * 1000);
                Point(g, x, w.G42Adjacent * 1000);
                Point(qr, x, w.G45Adjacent * 1000);
                m.PointsOfInterest.Add(x);
            }
            foreach (var r in loads.PointLoadRoofConcentratedColl)
            {
                double x = Clamp(m, (double)r.PositionFromLeft);
                double area = (double)r.Area;
                // Mass times area times gravity is already in N; the other loads are scaled by
                // 1000.
                Point(g, x, area * r.RoofMass * Gravity);
                Point(qr, x, area * calsavikTimberCode.RoofLive(area) * 1000);
                Point(su, x, area * sg * 1000);
                Point(wu, x, -area * pu * 1000);
                m.PointsOfInterest.Add(x);
            }
            foreach (var f in loads.PointLoadFloorConcentratedColl)
            {
                double x = Clamp(m, (double)f.PositionFromLeft);
                double area = (double)f.Area;
                Point(g, x, area * f.FloorMass * Gravity);
                if (f.LiveLoad != null)
                {
                    Point(q, x, area * f.LiveLoad.UDL * 1000);
                }
                m.PointsOfInterest.Add(x);
            }
        }

        public static calsavikAction Get(calsavikMemberModel m, calsavikActionKind kind)
        {
            // Only the first action of a kind is used, so every kind gets one action per model.
            var a = m.Actions.FirstOrDefault(x => x.Kind == kind);
            if (a == null)
            {
                a = new calsavikAction(kind);
                m.Actions.Add(a);
            }
            return a;
        }

        private static double Clamp(calsavikMemberModel m, double x) => Math.Max(0, Math.Min(m.Length, x));

        /// <summary>
        /// Both ends count, so loads meeting at a cut both cover it; AddLoads tests piece
        /// midpoints, which avoids that case.
        /// </summary>
        private static bool Covers(calsavikLoadUDLBase u, double x) => u.Position != null && x >= (double)u.StartPosition && x <= (double)u.RightPosition;

        private static double Sum<T>(IEnumerable<T> list, double x, Func<T, double> value) where T : calsavikLoadUDLBase => list.Where(u => Covers(u, x)).Sum(value);

        public static void Add(calsavikAction a, double x0, double x1, double w)
        {
            if (w != 0)
            {
                a.Udls.Add(new calsavikBeamUDL(x0, x1, w));
            }
        }

        public static void Point(calsavikAction a, double x, double p)
        {
            if (p != 0)
            {
                a.Points.Add(new calsavikBeamPoint(x, p));
            }
        }

        /// <summary>
        /// Section over a cantilever from its tip back into the span by twice its length: an
        /// outrigger (beside: it alone over the cantilever; inside: with the member) or plywood
        /// nailed to one side per reinforcement step.
        /// </summary>
        public static void Cantilever(calsavikMemberModel m, calsavikSegmentSection main, calsavikSpanItem oh, bool left, double supportX, calsavikCS_Settings settings, calsavikColl_Products products, calsavikEnumCountry country, calsavikCS_Region region)
        {
            double len = (double)oh.Length;
            // Overhangs of 0.5 mm or less add no section.
            if (len <= 0.5)
            {
                return;
            }
            double back = 2 * len;
            double tip0 = left ? 0 : supportX;
            double tip1 = left ? supportX : m.Length;
            // A strengthened zone runs twice the overhang back from the support: a right overhang
            // at 4000 of 5000 mm gives tip 4000 to 5000 and zone 2000 to 4000.
            double z0 = left ? supportX : Math.Max(0, supportX - back);
            double z1 = left ? Math.Min(m.Length, supportX + back) : supportX;
            if (oh.Outrigger?.ProdSect?.Product != null && oh.Outrigger.ProdSect.Section != null)
            {
                // The outrigger is sized as a single member with zero spacing over a span equal to
                // the overhang.
                var o = Section(oh.Outrigger.ProdSect, settings, 0, 0, 1, 0, len);
                bool inside = oh.Outrigger.Positioning == calsavikOutrigger.ePositioning.Inside;
                // Inside, the outrigger and member act together over the tip; beside, the
                // outrigger alone carries it.
                m.Sections.Add(inside ? Combine(main, o, tip0, tip1) : new calsavikSegmentSection { X0 = tip0, X1 = tip1, EI = o.EI, MCap = o.MCap, VCap = o.VCap, Depth = o.Depth, Breadth = o.Breadth, E = o.E, Fb = o.Fb });
                m.Sections.Add(Combine(main, o, z0, z1));
            }
            else if (oh.ReinforcementCounter > 0)
            {
                // Plywood nearest 17 mm thick; a missing sheet or product returns without adding
                // anything.
                var plies = designITLists.VARIOUSLISTS.GetPlyWoodSections(country, region).OfType<calsavikCS_PlywoodSection>().OrderBy(p => Math.Abs(p.Thickness - 17)).ToList();
                var ply = plies.FirstOrDefault();
                var prod = ply == null ? null : products?.Item(ply.ProductId, true);
                if (ply == null || prod == null)
                {
                    return;
                }
                bool nz = IsNZ(country);
                // Effective thickness: ply thickness, times the parallel share, times the step
                // count; 17 mm with two steps gives 17 mm.
                double t = ply.Thickness * PlyParallelShare * oh.ReinforcementCounter;
                double d = main.Depth;
                double phi = Phi(prod, nz);
                // Rectangle of thickness t and the member's depth d: EI = E t d³ / 12, moment
                // capacity phi fb t d² / 6, shear 2/3 phi fs t d.
                var r = new calsavikSegmentSection { EI = prod.E.X * t * d * d * d / 12, MCap = phi * prod.Fb * t * d * d / 6, VCap = phi * prod.Fs * 2.0 / 3.0 * t * d, Depth = d };
                // One section covers both the tip and the zone behind the support.
                m.Sections.Add(Combine(main, r, Math.Min(tip0, z0), Math.Max(tip1, z1)));
            }
        }
    }
}
