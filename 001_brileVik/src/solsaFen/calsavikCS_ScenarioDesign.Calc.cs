/*
 * Analyses the design member. BuildModel turns the span and support list, product and section,
 * settings and loads into a kernel model, and calsavikMemberCheck.Run solves it. FillResults
 * copies ratios, deflection rows, action reactions, load cases, support reactions and point
 * moments into Results. AnalyseFloorJoist and AnalyseBearer record the member use in mLastUse, and
 * the hole, load-case, stiffness and point-load runs reuse it through UseForRun. The point-load
 * runs work on a clone of AllLoads and restore the original reference in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using solsaFen.Calc;
using solsaFen.calsavikLoads;
using solsaFen.Matrix;
using solsaFen.Results;

namespace solsaFen
{
    public partial class calsavikCS_ScenarioDesign
    {
        /// <summary>
        /// Null until AnalyseFloorJoist or AnalyseBearer runs; until then UseForRun picks the use
        /// from Spacing.
        /// </summary>
        private calsavikMemberUse? mLastUse;
        /// <summary>
        /// Makes the uplift warning appear at most once per instance.
        /// </summary>
        private bool mUpliftReported;

        /// <summary>Roof load on the member's roof area, kPa: the largest roof mass it carries.</summary>
        public double qRoof
        {
            get
            {
                // Candidate masses are: roof UDL values, the roof mass of walls with a roof load
                // width above 0, and the roof mass of concentrated roof loads.
                var masses = AllLoads.RMLoadUDLColl.Select(u => u.Value).Concat(AllLoads.PointLoadWallColl.Where(w => w.RLW > 0).Select(w => w.RoofMass))
                    .Concat(AllLoads.PointLoadRoofConcentratedColl.Select(r => (double)r.RoofMass));
                // The largest mass times Gravity over 1000; with no roof loads the result is 0.
                return masses.DefaultIfEmpty(0).Max() * calsavikDesignModel.Gravity / 1000.0;
            }
        }

        public void AnalyseFloorJoist(bool CheckOutriggers, ref string Message)
        {
            // Runs the member as a floor joist and reports through Results and Message.
            Analyse(calsavikMemberUse.FloorJoist, ref Message);
        }

        public void AnalyseBearer(calsavikEnumUseAs UseAs, ref string Message)
        {
            // A lintel gets its own use; every other UseAs runs as a bearer.
            Analyse(UseAs == calsavikEnumUseAs.Lintel ? calsavikMemberUse.Lintel : calsavikMemberUse.Bearer, ref Message);
        }

        /// <summary>
        /// Checks the holes of SpanSupportList.Member_Holes against the hole rules and the member's
        /// load cases. FailedHoleNos gets a slot 0 and then the 1-based numbers of failing holes;
        /// false (with Message) when the member cannot be analysed.
        /// </summary>
        public bool AnalyseFloorJoistHole(ref int[] FailedHoleNos, ref string Message)
        {
            try
            {
                // Holes are converted first so their edges can be added to the model.
                var holes = SpanSupportList.Member_Holes.Select(ToHole).ToList();
                var model = BuildModel(UseForRun());
                foreach (var h in holes)
                {
                    // Both edges of each hole become points of interest, at X ± W/2. For example,
                    // a hole at 1500 that is 200 wide gives 1400 and 1600.
                    model.PointsOfInterest.Add(h.X - h.W / 2);
                    model.PointsOfInterest.Add(h.X + h.W / 2);
                }
                var run = calsavikMemberCheck.Run(model);
                // Replaces the earlier results rather than appending.
                FillResults(run, false);
                // The leading 0 fills slot 0, so hole numbers start at slot 1.
                var failed = new List<int> { 0 };
                var placement = calsavikHoleRules.Placement(holes, HoleClearance(Section()), MaxHoleHeight(Section()), SupportFaces(SpanSupportList), PointLoadPositions(), (double)TotalLength);
                var ratios = calsavikHoleRules.Strength(run, holes, h => HoleCapacity(h));
                for (int i = 0; i < holes.Count; i++)
                {
                    // A hole fails on a strength ratio below 1 or on any placement breach naming
                    // its index. If holes 0 and 2 fail, the array is {0, 1, 3}.
                    if (ratios[i] < 1 || placement.Any(p => p.hole == i))
                    {
                        failed.Add(i + 1);
                    }
                }
                FailedHoleNos = failed.ToArray();
                // Message stays empty unless a hole failed. It lists distinct placement messages
                // first, then lines like "Hole 3: strength ratio 0.85".
                Message = failed.Count > 1 ? string.Join("\n", placement.Select(p => p.msg).Distinct()
                    .Concat(ratios.Select((r, i) => (r, i)).Where(h => h.r < 1).Select(h => "Hole " + (h.i + 1) + ": strength ratio " + h.r.ToString("0.00")))) : "";
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including BuildModel's validation errors, comes back as false
                // with its message.
                Message = ex.Message;
                return false;
            }
        }

        /// <summary>The governing load case of each kind, the permanent-load case and the creep (DLSW) case.</summary>
        public IEnumerable<calsavikLoadCaseBase> LoadCases()
        {
            // Builds and solves a fresh model on every call; nothing is reused from Results.
            var run = calsavikMemberCheck.Run(BuildModel(UseForRun()));
            var list = new List<calsavikLoadCaseBase>();
            // One entry per case kind, in enum order of the kind.
            foreach (var grp in run.Cases.GroupBy(c => c.Kind).OrderBy(g => g.Key))
            {
                // Short- and long-term kinds keep the case with the largest absolute deflection;
                // every other kind keeps the case with the largest absolute moment.
                var c = grp.Key == calsavikCaseKind.ShortTerm || grp.Key == calsavikCaseKind.LongTerm
                    ? grp.OrderByDescending(x => x.Effects.D.Max(Math.Abs)).First()
                    : grp.OrderByDescending(x => x.Effects.M.Max(Math.Abs)).First();
                list.Add(LoadCase(run, LoadCaseId(c.Kind), c.Name, c.Effects, c.DeflectionFactor));
            }
            // The permanent action gets factor 1, and then the same effects scaled by the creep
            // factor. For example, Creep 2.0 names the case "G x 2.0".
            list.Add(LoadCase(run, calsavikEnumLoadCases.SERVICIBILITY_DEAD, "G", run.Permanent, 1.0));
            list.Add(LoadCase(run, calsavikEnumLoadCases.DLSW2Floor, "G x " + run.Creep.ToString("0.0"), run.Permanent, run.Creep));
            return list;
        }

        /// <summary>Long-term permanent deflections with the walls as they are.</summary>
        public void PointLoad_DeflDiff_WithRLW(ref calsavikCS_MaxDDPerSpan MaxDD)
        {
            // Uses the wall loads as they are stored.
            MaxDD = PermanentDeflections(calsavikMemberCheck.Run(BuildModel(UseForRun())));
        }

        /// <summary>Long-term permanent deflections with no roof load on the walls under test.</summary>
        public void PointLoad_DeflDiff_NoRLW(ref calsavikCS_MaxDDPerSpan MaxDD)
        {
            // The original reference is kept so the finally block can put it back, even when the
            // run throws.
            var keep = AllLoads;
            try
            {
                // RLW is zeroed on the clone's walls.
                AllLoads = keep.Clone();
                foreach (var w in AllLoads.PointLoadWallColl.Where(w => w.TestThisOpening))
                {
                    w.RLW = 0;
                }
                MaxDD = PermanentDeflections(calsavikMemberCheck.Run(BuildModel(UseForRun())));
            }
            finally
            {
                AllLoads = keep;
            }
        }

        /// <summary>Stiffness EI (kN·m²) of each span (1-based) and of the two cantilevers.</summary>
        public void PointLoadDynamicForOpenings(ref double[] EIEQ, ref double EIEQOH1, ref double EIEQOH2, ref string Message)
        {
            // Regions come from the same model whose sections are read below.
            var model = BuildModel(UseForRun());
            var regions = calsavikMemberCheck.BuildRegions(model);
            // Sized SpanCount()+1 so spans can be indexed from 1.
            EIEQ = new double[SpanCount() + 1];
            EIEQOH1 = 0;
            EIEQOH2 = 0;
            foreach (var r in regions)
            {
                // The region's midpoint picks the section. Last() lets a section added later, such
                // as a cantilever's, win where it overlaps the main one.
                double x = 0.5 * (r.X0 + r.X1);
                // Dividing by 1e9 turns N·mm² into kN·m². For example, 2.5e12 becomes 2500.
                double ei = model.Sections.Where(s => x >= s.X0 && x <= s.X1).Last().EI / 1e9;
                // Span -1 is cantilever A and -2 is cantilever B, as in the other region loops.
                if (r.Span == -1)
                {
                    EIEQOH1 = ei;
                }
                else if (r.Span == -2)
                {
                    EIEQOH2 = ei;
                }
                else if (r.Span < EIEQ.Length)
                {
                    EIEQ[r.Span] = ei;
                }
            }
            // The fields get a copy, so changes to the caller's array do not reach them.
            this.EIEQ = (double[])EIEQ.Clone();
            this.EIEQOH1 = EIEQOH1;
            this.EIEQOH2 = EIEQOH2;
            Message = "";
        }

        /// <summary>
        /// Runs the member with each wall under test carrying the roof over half its opening as well
        /// as its own spacing: the wall's roof load width becomes Opening_Equiv_RLW =
        /// RLW (s + opening) / 2s. The results are added to Results; MaxDD gets the long-term
        /// permanent deflections. True when every ratio passes.
        /// </summary>
        public bool RunPointLoads(ref calsavikCS_MaxDDPerSpan MaxDD)
        {
            var keep = AllLoads;
            try
            {
                AllLoads = keep.Clone();
                for (int i = 0; i < AllLoads.PointLoadWallColl.Count; i++)
                {
                    var w = AllLoads.PointLoadWallColl[i];
                    var orig = keep.PointLoadWallColl[i];
                    // Adjacent loads on the clone are cleared for every wall, tested or not.
                    w.G42Adjacent = 0;
                    w.G45Adjacent = 0;
                    if (!w.TestThisOpening || w.Opening <= 0)
                    {
                        continue;
                    }
                    // share = (s + opening) / 2s. For example, spacing 600 with a 1800 opening
                    // gives 2400 / 1200 = 2.0, so RLW doubles. Without spacing, the share is 1.
                    double share = Spacing > 0 ? (Spacing + w.Opening) / (2.0 * Spacing) : 1.0;
                    // Written on the kept wall, not the clone, so it survives AllLoads being
                    // restored.
                    orig.Opening_Equiv_RLW = w.RLW * share;
                    // Tributary width: the spacing in metres, or the wall's FLW when there is no
                    // spacing.
                    double t = Spacing > 0 ? Spacing / 1000.0 : w.FLW;
                    // Extra dead load from the added roof width: (equivalent RLW − RLW) × roof
                    // mass × Gravity / 1000 × t.
                    orig.G42Adjacent = (orig.Opening_Equiv_RLW - w.RLW) * w.RoofMass * calsavikDesignModel.Gravity / 1000.0 * t;
                    // Extra roof live load on the added width, stored on the kept wall as well.
                    orig.G45Adjacent = (orig.Opening_Equiv_RLW - w.RLW) * calsavikTimberCode.RoofLive(w.RLW * t) * t;
                    // The clone's wall now carries the equivalent roof width in the run.
                    w.RLW = orig.Opening_Equiv_RLW;
                }
                var run = calsavikMemberCheck.Run(BuildModel(UseForRun()));
                // Appends to the existing Results instead of replacing them.
                FillResults(run, true);
                MaxDD = PermanentDeflections(run);
                // Both checks must pass: strength at 1 or more, and rigidity by Passes.
                return run.StrengthRatio >= 1 && Passes(run.RigidityRatio);
            }
            finally
            {
                AllLoads = keep;
            }
        }

        private calsavikMemberUse UseForRun()
        {
            // Before any Analyse call, a member with spacing runs as a floor joist, and otherwise
            // as a bearer.
            return mLastUse ?? (Spacing > 0 ? calsavikMemberUse.FloorJoist : calsavikMemberUse.Bearer);
        }

        /// <summary>Australian rigidity ratios are compared with 1 after rounding to one decimal, as the calculators do.</summary>
        private bool Passes(double ratio)
        {
            // For example, 0.96 rounds to 1.0 and passes in Australia but fails in New Zealand.
            return (Country == calsavikEnumCountry.Australia ? Math.Round(ratio, 1) : ratio) >= 1.0;
        }

        private void Analyse(calsavikMemberUse use, ref string Message)
        {
            // Remembered so later runs (holes, load cases, point loads) use the same member use.
            mLastUse = use;
            var run = calsavikMemberCheck.Run(BuildModel(use));
            // Each Analyse starts from empty results.
            Results = new calsavikCS_MatrixCollatedScenarioResults();
            FillResults(run, false);
            // The most negative reaction over every support and case, or null when none is below
            // 0.
            var lift = Results.Reactions.SelectMany(x => x).Where(x => x.Reaction < 0).OrderBy(x => x.Reaction).FirstOrDefault();
            // Only the first uplift found on this instance is reported.
            if (lift != null && !mUpliftReported)
            {
                mUpliftReported = true;
                SendScreenMessage("The member lifts off support " + (char)('A' + lift.SuNo - 1) + " (" + lift.Reaction.ToString("0.00") + " kN in " + lift.Description + "): tie it down to the support.");
            }
            // Summarises the lowest ratios and where each comes from, to two decimals.
            Message = "Strength " + run.StrengthRatio.ToString("0.00") + " (" + run.GoverningStrength + "); rigidity " + run.RigidityRatio.ToString("0.00") + " (" + run.GoverningRigidity + ")";
        }

        /// <summary>The kernel model of this design: supports at their centres, sections, loads, bearing and restraint.</summary>
        internal calsavikMemberModel BuildModel(calsavikMemberUse use)
        {
            var sl = SpanSupportList;
            // Each validation failure throws calsavikCS_Exception tagged "BuildModel".
            if (ProductAndSection == null || ProductAndSection.Product == null || ProductAndSection.Section == null)
            {
                throw new calsavikCS_Exception("Product and Section cannot be empty", "BuildModel");
            }
            if (sl.SupportCount < 2)
            {
                throw new calsavikCS_Exception("The member needs at least two supports", "BuildModel");
            }
            // Spans is read from its second entry on, here and for maxSpan.
            if (sl.Spans.Skip(1).Any(s => s.Length <= 0) || sl.SupportsZeroBased.Any(s => s.Length <= 0))
            {
                throw new calsavikCS_Exception("A span or support of zero length was entered", "BuildModel");
            }
            // Every use except floor joist is built as a beam.
            bool beam = use != calsavikMemberUse.FloorJoist;
            var supports = sl.SupportsZeroBased;
            // Supports sit at their midpoints, with their widths kept for bearing.
            var m = new calsavikMemberModel
            {
                NZ = calsavikDesignModel.IsNZ(Country),
                Use = use,
                Length = (double)sl.TotalLengthSpansAndSupports,
                SupportX = supports.Select(s => (double)s.Pos.MidPoint).ToArray(),
                SupportWidth = supports.Select(s => (double)s.Length).ToArray(),
                GLTAA = Settings != null && Settings.GLTAAMode,
                Creep = calsavikTimberCode.Creep(Settings != null && Settings.GLTAAMode ? Settings.GLTAAServiceClass : 1),
                TopRestraint = beam ? 600 : 0,
                BottomRestraint = !beam && CeilingAttached ? 600 : 0
            };
            // The longest span is passed to Section.
            double maxSpan = (double)sl.Spans.Skip(1).Max(s => s.Length);
            var main = calsavikDesignModel.Section(ProductAndSection, Settings, 0, m.Length, beam ? 1 : 10, Spacing, maxSpan);
            // Adds CommercialFloorEIX per metre of spacing. For example, 600 spacing adds 0.6 ×
            // CommercialFloorEIX.
            if (CommercialFloorEIX > 0 && Spacing > 0)
            {
                main.EI += CommercialFloorEIX * Spacing / 1000.0;
            }
            m.Sections.Add(main);
            // Cantilevers hang off the first and last supports, after the main section is in
            // place.
            calsavikDesignModel.Cantilever(m, main, sl.OHA, true, m.SupportX[0], Settings, Products, Country, Region);
            calsavikDesignModel.Cantilever(m, main, sl.OHB, false, m.SupportX[m.SupportX.Length - 1], Settings, Products, Country, Region);
            // Self weight goes on as dead load over the whole length.
            calsavikDesignModel.Add(calsavikDesignModel.Get(m, calsavikActionKind.Dead), 0, m.Length, calsavikDesignModel.SelfWeight(ProductAndSection));
            calsavikDesignModel.AddLoads(m, AllLoads, Spacing, WindClass, SnowLoad, beam);
            calsavikDesignModel.Bearing(m, ProductAndSection, Settings);
            return m;
        }

        private void FillResults(calsavikMemberCheckResult run, bool append)
        {
            // Creates Results if none exist yet, so appending runs also work the first time.
            var r = Results ?? (Results = new calsavikCS_MatrixCollatedScenarioResults());
            int ns = SpanSupportList.SupportCount;
            // Reactions are rebuilt when not appending or when the support count has changed since
            // the last fill.
            if (!append || r.Reactions == null || r.Reactions.Count != ns)
            {
                r.Reactions = new calsavikCS_LoadCaseReactions(ns);
            }
            if (!append || r.LoadCaseCollection == null)
            {
                r.LoadCaseCollection = new calsavikColl_LoadCases();
            }
            if (!append || r.PointLoadResults == null)
            {
                r.PointLoadResults = new List<calsavikCS_PointLoadResults>();
            }
            r.ProductAndSection = ProductAndSection;
            // Strength ratios are copied as they are; rigidity ratios are converted to decimal.
            r.LowestStrengthRatio = run.StrengthMain;
            r.LowestOH1StrengthRatio = run.StrengthOH1;
            r.LowestOH2StrengthRatio = run.StrengthOH2;
            r.LowestRigidityRatio = (decimal)run.RigidityMain;
            r.LowestOH1RigRatio = (decimal)run.RigidityOH1;
            r.LowestOH2RigRatio = (decimal)run.RigidityOH2;
            r.GoverningStrength = run.GoverningStrength;
            r.GoverningRigidity = run.GoverningRigidity;
            r.ServiceabilityRows = ServiceRows(run);
            r.ActionReactions = ActionRows(run);
            FillCases(run, r.LoadCaseCollection, r.Reactions);
            // Point moments are grouped by position and k1, and each group keeps its largest |M|,
            // with the position rounded to the mm.
            foreach (var grp in run.PointMoments.GroupBy(p => new { p.X, p.K1 }))
            {
                var worst = grp.OrderByDescending(p => Math.Abs(p.M)).First();
                r.PointLoadResults.Add(new calsavikCS_PointLoadResults { Position = (decimal)Math.Round(worst.X), SupportM = Math.Round(worst.M, 3), kOne = worst.K1 });
            }
        }

        /// <summary>
        /// Span -1 becomes "Cantilever A" and -2 "Cantilever B"; values are rounded to 2 decimals.
        /// </summary>
        internal static List<calsavikCS_ServiceabilityRow> ServiceRows(calsavikMemberCheckResult run)
        {
            return run.Service.Select(s => new calsavikCS_ServiceabilityRow
            {
                Case = s.Case,
                Location = s.Span == -1 ? "Cantilever A" : s.Span == -2 ? "Cantilever B" : "Span " + s.Span,
                Actual = Math.Round(s.Actual, 2),
                Limit = Math.Round(s.Limit, 2)
            }).ToList();
        }

        /// <summary>Every case of a run into the load case list, and the design reactions with the bearing they need.</summary>
        internal static void FillCases(calsavikMemberCheckResult run, calsavikColl_LoadCases cases, calsavikCS_LoadCaseReactions reactions)
        {
            var solver = run.Solver;
            int ns = solver.SupportX.Length;
            foreach (var c in run.Cases)
            {
                // Every case is listed: moment converted to kN·m (/1e6), shear to kN (/1e3),
                // deflection scaled by the case's factor.
                cases.Add(new calsavikCS_LoadCase
                {
                    LoadCaseId = LoadCaseId(c.Kind),
                    Description = c.Name,
                    IsStrength = c.Strength,
                    K1 = c.K1,
                    MaxMoment = Math.Round(c.Effects.M.Max(Math.Abs) / 1e6, 3),
                    MaxShear = Math.Round(c.Effects.V.Max(Math.Abs) / 1e3, 3),
                    MaxDeflection = Math.Round(c.DeflectionFactor * c.Effects.D.Max(Math.Abs), 2)
                });
                // Only strength cases add support reactions.
                if (!c.Strength)
                {
                    continue;
                }
                for (int s = 0; s < ns; s++)
                {
                    // At node n, the end shear of the element to its left is V[2n-1] and the start
                    // shear of the element to its right is V[2n]. The end nodes have no element on
                    // one side, which gives 0.
                    int node = solver.NodeAt(solver.SupportX[s]);
                    double left = node > 0 ? -c.Effects.V[2 * node - 1] : 0;
                    double right = node < solver.ElementCount ? c.Effects.V[2 * node] : 0;
                    reactions.AddReaction(s + 1, new calsavikCS_LoadCaseReaction
                    {
                        LoadCaseId = LoadCaseId(c.Kind),
                        Description = c.Name,
                        Reaction = Math.Round(c.Effects.R[s] / 1000, 2),
                        ReactionA = Math.Round(left / 1000, 2),
                        ReactionB = Math.Round(right / 1000, 2),
                        BearingA = (int)Math.Ceiling(c.BearingNoStiffener[s]),
                        BearingB = (int)Math.Ceiling(c.BearingStiffened[s]),
                        Br = (short)Math.Min(short.MaxValue, Math.Ceiling(c.BearingNoStiffener[s])),
                        WB = (short)Math.Min(short.MaxValue, Math.Ceiling(c.BearingStiffened[s]))
                    });
                }
            }
        }

        internal static List<calsavikCS_ReactionRow> ActionRows(calsavikMemberCheckResult run)
        {
            // i is the zero-based support index; N becomes kN at 2 decimals.
            return run.ActionReactions.SelectMany(kv => kv.Value.Select((v, i) => new calsavikCS_ReactionRow { Support = i + 1, Action = kv.Key, Reaction = Math.Round(v / 1000, 2) })).ToList();
        }

        internal static calsavikEnumLoadCases LoadCaseId(calsavikCaseKind kind)
        {
            switch (kind)
            {
                case calsavikCaseKind.Dead: return calsavikEnumLoadCases.STRENGTH_DEAD;
                case calsavikCaseKind.DeadLive: return calsavikEnumLoadCases.STRENGTH_DEAD_LIVE;
                case calsavikCaseKind.DeadRoofLive: return calsavikEnumLoadCases.STRENGTH_DEAD_ROOFLIVE;
                case calsavikCaseKind.DeadSnow: return calsavikEnumLoadCases.STRENGTH_DEAD_SNOW;
                case calsavikCaseKind.DeadWind: return calsavikEnumLoadCases.STRENGTH_DEAD_WINDUP;
                case calsavikCaseKind.ShortTerm: return calsavikEnumLoadCases.SERVICIBILITY_SHORT;
                // Every other kind maps to long-term serviceability.
                default: return calsavikEnumLoadCases.SERVICIBILITY_LONG;
            }
        }

        private static calsavikLoadCaseBase LoadCase(calsavikMemberCheckResult run, calsavikEnumLoadCases id, string name, calsavikBeamResult e, double factor)
        {
            var solver = run.Solver;
            var lc = new calsavikLoadCaseBase(id) { Description = name };
            var mr = lc.MatrixResults;
            for (int s = 0; s < solver.StationCount; s++)
            {
                mr.Positions.Add(solver.StationX(s));
                mr.Moments.Add(e.M[s] / 1e6);
                mr.Shears.Add(e.V[s] / 1e3);
                // Stations 2e and 2e+1 are the start and end of element e, read at nodes e and
                // e+1. Node k's deflection is D[2k]. For example, s = 3 reads D[4].
                mr.Deflections.Add(factor * e.D[2 * (s / 2 + s % 2)]);
            }
            // Reactions in kN.
            mr.Reactions.AddRange(e.R.Select(x => x / 1000));
            foreach (var r in run.Regions)
            {
                // The region's largest deflection, scaled by the same factor as the station
                // deflections.
                double d = factor * calsavikMemberCheck.MaxDeflection(solver, e, r);
                if (r.Span == -1)
                {
                    mr.MaxDDPerSpan.OH1DD = d;
                }
                else if (r.Span == -2)
                {
                    mr.MaxDDPerSpan.OH2DD = d;
                }
                else
                {
                    mr.MaxDDPerSpan.set_SpanDD(r.Span, d);
                }
            }
            return lc;
        }

        private static calsavikCS_MaxDDPerSpan PermanentDeflections(calsavikMemberCheckResult run)
        {
            var dd = new calsavikCS_MaxDDPerSpan();
            foreach (var kv in run.PermanentDeflection)
            {
                // Keys -1 and -2 are the cantilevers; every other key is a span number.
                if (kv.Key == -1)
                {
                    dd.OH1DD = kv.Value;
                }
                else if (kv.Key == -2)
                {
                    dd.OH2DD = kv.Value;
                }
                else
                {
                    dd.set_SpanDD(kv.Key, kv.Value);
                }
            }
            return dd;
        }

        internal static calsavikHole ToHole(calsavikMemberHole h)
        {
            // A rectangle uses its own width; every other shape is as wide as its height or
            // diameter.
            bool round = h.HoleShape == calsavikEnumHoleShape.Circle;
            double size = (double)h.HeightDiameter;
            double width = h.HoleShape == calsavikEnumHoleShape.Rectangle ? (double)h.Width : size;
            return new calsavikHole((double)h.CentrePosition, size, width, round);
        }

        /// <summary>Largest opening height: the I-joist's maximum, a third of a solid section's depth.</summary>
        internal static double MaxHoleHeight(calsavikCS_Section s)
        {
            // For example, a solid section 240 deep allows 80.
            return s is calsavikCS_IbeamSection ib ? ib.MaximumHoleHeight : s.DepthDisplay / 3.0;
        }

        /// <summary>Clearance of an opening from supports and point loads: the depth of a solid section, twice the web opening of an I-joist.</summary>
        internal static Func<calsavikHole, double> HoleClearance(calsavikCS_Section s)
        {
            if (s is calsavikCS_IbeamSection)
            {
                // I-joists use the web clearance rule for each hole.
                return calsavikHoleRules.WebClearance;
            }
            double d = s.DepthDisplay;
            // A solid section's clearance is its depth, whatever the hole.
            return h => d;
        }

        /// <summary>Faces of every support (mm).</summary>
        internal static List<(double, double)> SupportFaces(calsavikCS_SpanSupportCollection sl)
        {
            // Each support gives its start and right-hand positions.
            return sl.SupportsZeroBased.Select(s => ((double)s.Pos.StartPos, (double)s.Pos.RightPosition)).ToList();
        }

        private IEnumerable<double> PointLoadPositions()
        {
            return AllLoads.PointLoadColl.Select(p => (double)p.PositionFromLeft);
        }

        /// <summary>Moment and shear capacity (N mm, N; k1 = 1) of the member at an opening.</summary>
        internal (double m, double v) HoleCapacity(calsavikHole h)
        {
            return HoleCapacity(ProductAndSection, Settings, h);
        }

        internal static (double m, double v) HoleCapacity(calsavikCS_ProductAndSection ps, calsavikCS_Settings settings, calsavikHole h)
        {
            // At least one piece, so the per-piece division below never divides by zero.
            int n = Math.Max(1, ps.NumSections);
            // Full section capacities, with zero passed for length, spacing and span.
            var full = calsavikDesignModel.Section(ps, settings, 0, 0, 1, 0, 0);
            double phi = calsavikDesignModel.Phi(ps.Product, calsavikDesignModel.IsNZ(ps.Country));
            double k6 = calsavikDesignModel.K6(settings);
            if (ps.Section is calsavikCS_IbeamSection ib)
            {
                // Bending capacity of one flange: φ·k6·Fb × breadth × flange depth² / 6.
                double flange = phi * k6 * ps.Product.Fb * ib.BreadthDisplay * ib.FlangeDepth * ib.FlangeDepth / 6;
                // Moment uses the full-section capacity. Shear is checked per piece over the web
                // height (depth minus two flanges) and multiplied by n.
                return (full.MCap, n * calsavikHoleRules.IBeamShear(full.VCap / n, ib.DepthDisplay - 2 * ib.FlangeDepth, h, flange));
            }
            // A solid section of n pieces acts as one of breadth × n.
            calsavikHoleRules.SolidCapacities(ps.Section.BreadthDisplay * n, ps.Section.DepthDisplay, h, phi * k6 * ps.Product.Fb, phi * k6 * ps.Product.Fs, out double mc, out double vc);
            return (mc, vc);
        }
    }
}
