/*
 * Checks the engine's design results against hand calculations and fixed expectations. Joist
 * builds a floor joist scenario from a product, a section and clear spans, and Permanent picks its
 * serviceability dead load case, whose matrix results the first tests compare with beam formulas.
 * The other tests run the joist analysis, web hole checks, wall openings, the simple design screen
 * and a bad support layout, all through the one shared Australian houses analysis held in An.
 */
using solsaFen;
using solsaFen.calsavikLoads;
using solsaFen.Engineering_Simple;
using solsaFen.Matrix;
using solsaFen.Parameters;
using Xunit;

namespace designIT7.Tests.Engine
{
    // The design computations, through the engine calls the calculators make.
    public class CalcTests
    {
        /// <summary>
        /// One analysis for the whole class; its product, wind class, live load and settings
        /// collections feed every scenario the tests build.
        /// </summary>
        private static readonly calsavikCS_Analysis An = new calsavikCS_Analysis(calsavikEnumCountry.Australia, calsavikEnumSystem.HOUSES, calsavikEnumDevice.Unknown);

        /// <summary>A joist on 90 mm supports, spans (mm, clear) as given, 40 kg/m² dead and 1.5 kPa live at 450 centres.</summary>
        private static calsavikCS_ScenarioDesign Joist(string product, string section, params int[] spans)
        {
            // Total length is the clear spans plus one 90 mm support at each end and between
            // spans: spans 4000 give 90 × 2 + 4000 = 4180, spans 3000, 3000 give 90 × 3 + 6000 =
            // 6270.
            int len = 90 * (spans.Length + 1) + spans.Sum();
            calsavikCS_Product p = An.ProductCollection.Item(product, true);
            var ps = new calsavikCS_ProductAndSection(An.Country, An.Region, 1, p, p.GetSection(section));
            calsavikCS_ScenarioDesign d = An.CreateScenarioMember((decimal)len, ps, 450, An.WindClassCollection.GetItem("N2"), new calsavikCS_SnowLoad(An.Country, "-", 0), An.Settings);
            var sl = new calsavikCS_SpanSupportCollection();
            int pos = 0;
            // The leading 0 puts the first support at the start; each pass moves by a clear span,
            // adds a 90 mm support and steps over it, so 4000 gives supports at 0 and 4090, and
            // 3000, 3000 gives 0, 3090 and 6180.
            foreach (int s in spans.Prepend(0))
            {
                pos += s;
                sl.AddSupport(len, pos, 90);
                pos += 90;
            }
            d.SpanSupportList = sl;
            d.AllLoads.DeadLoadUDLColl.Add(new calsavikDeadLoadUDL(new calsavikCS_Position(0, len), 40));
            d.AllLoads.LiveLoadUDLColl.Add(new calsavikLiveLoadUDL(new calsavikCS_Position(0, len), An.LiveLoadCollection[0]));
            // Runs once supports and loads are set; the wall opening test adds a wall load later
            // and calls it again.
            d.AllLoads.FinishPointLoad(d.SpanSupportList);
            return d;
        }

        /// <summary>Permanent line load of a 240 x 45 MGP10 joist: 40 kg/m² over 450 mm plus self-weight, kN/m.</summary>
        private const double W = 40 * 9.81e-3 * 0.45 + 500 * 9.81 * 0.24 * 0.045 / 1000;

        private static calsavikLoadCaseBase Permanent(calsavikCS_ScenarioDesign d) => d.LoadCases().First(c => c.LoadCaseId == calsavikEnumLoadCases.SERVICIBILITY_DEAD);

        [Fact]
        public void SingleSpanUniformLoadGivesTheTextbookEffects()
        {
            var d = Joist("MGP10", "240 x 45", 4000);
            var r = Permanent(d).MatrixResults;
            // L is the span between support centres, 4135 - 45 = 4.09. EI is 10000e3 × 0.045 ×
            // 0.24³ / 12 ≈ 518.4, and W is 0.17658 + 0.052974 = 0.229554, so WL²/8 ≈ 0.480, WL/2 ≈
            // 0.469 and 5WL⁴/384EI × 1000 ≈ 1.61.
            double L = 4.09, EI = 10000e3 * 0.045 * Math.Pow(0.24, 3) / 12;
            Assert.Equal(W * L * L / 8, r.Moments.Max(), 3);
            Assert.Equal(W * L / 2, r.Shears.Max(Math.Abs), 3);
            // The end reaction is half the load over the full 4.18 length, supports included:
            // 0.229554 × 4.18 / 2 ≈ 0.480.
            Assert.Equal(W * (L + 0.09) / 2, r.Reactions[0], 3);
            Assert.Equal(5 * W * Math.Pow(L, 4) / (384 * EI) * 1000, r.MaxDDPerSpan.get_SpanDD(1), 2);
        }

        [Fact]
        public void TwoEqualSpansCarryFiveEighthsAtTheInteriorSupport()
        {
            var r = Permanent(Joist("MGP10", "240 x 45", 3000, 3000)).MatrixResults;
            // With supports at 0, 3090 and 6180 each span is 3.09 between centres; the interior
            // support takes 5/8 from each side, 1.25 × W × 3.09 ≈ 0.887.
            Assert.Equal(1.25 * W * 3.09, r.Reactions[1], 2);
        }

        [Theory]
        [InlineData("90 x 45", false)]
        [InlineData("290 x 45", true)]
        public void SmallMemberFailsAndLargeMemberPasses(string section, bool passes)
        {
            var d = Joist("MGP10", section, 3600);
            string msg = null;
            d.AnalyseFloorJoist(true, ref msg);
            // Passing means both the lowest strength and lowest rigidity ratios reach 1; the OH1
            // strength ratio reads 99 for either size.
            Assert.Equal(passes, d.Results.LowestStrengthRatio >= 1 && d.Results.LowestRigidityRatio >= 1);
            Assert.Equal(99, d.Results.LowestOH1StrengthRatio);
        }

        [Fact]
        public void BearingNeededFollowsTheEndReaction()
        {
            var d = Joist("MGP10", "240 x 45", 4000);
            string msg = null;
            d.AnalyseFloorJoist(true, ref msg);
            int a = 0, b = 0;
            d.Results.Reactions.GetBearing(1, ref a, ref b);
            // The worst reaction at support 1 over all load cases, each times 1000 and divided by
            // the K1 of the load case with the same description.
            double worst = d.Results.Reactions.GetLoadCaseSupportReactions(1).Max(x => x.Reaction * 1000 / d.Results.LoadCaseCollection.First(c => c.Description == x.Description).K1);
            // The bearing in a must equal that reaction over 0.9 × 10 × 45, 45 being the section
            // breadth, with up to 1 allowed above for rounding up; b stays 0.
            Assert.InRange(a, worst / (0.9 * 10 * 45), worst / (0.9 * 10 * 45) + 1);
            Assert.Equal(0, b);
        }

        [Fact]
        public void WebHoleNearTheSupportFailsAndAtMidspanPasses()
        {
            // Length 4680 with supports at 0 and 4590: one 100 round hole near midspan at 2300,
            // one at 250 close to the left support.
            var d = Joist("MEYJOIST", "MJ240 45", 4500);
            d.SpanSupportList.Member_Holes.Add(new calsavikMemberHole(2300, calsavikEnumHoleShape.Circle, 100, 100));
            d.SpanSupportList.Member_Holes.Add(new calsavikMemberHole(250, calsavikEnumHoleShape.Circle, 100, 100));
            int[] failed = null;
            string msg = null;
            Assert.True(d.AnalyseFloorJoistHole(ref failed, ref msg));
            Assert.Equal(new[] { 0, 2 }, failed);

            var holes = An.CreatehyJOISTHoleDesign();
            // For a 4.5 span and a 100 round hole the minimum distance lies at least 200 inside
            // each end of the 2250 half span; a 200 hole on the same section throws the engine
            // exception.
            holes.Distance_RoundHole(4.5, An.ProductCollection.Item("MEYJOIST", true), "MJ240 45", calsavikCS_hyJOISTHoles.calsavikEnum_HoleShape.RoundHole, 100);
            Assert.InRange(holes.MinimumDistance, 200, 2250 - 200);
            Assert.Throws<calsavikCS_Exception>(() => holes.Distance_RoundHole(4.5, An.ProductCollection.Item("MEYJOIST", true), "MJ240 45", calsavikCS_hyJOISTHoles.calsavikEnum_HoleShape.RoundHole, 200));
        }

        [Fact]
        public void WallOpeningPutsHalfTheOpeningOnTheJambJoist()
        {
            var d = Joist("MGP10", "240 x 45", 4000);
            d.AllLoads.PointLoadWallColl.Add(new calsavikPointLoad_Wall { Position = new calsavikCS_Position(1500, 0), RLW = 3, RoofMass = 40, Text = "W1" });
            d.AllLoads.FinishPointLoad(d.SpanSupportList);
            calsavikCS_MaxDDPerSpan plain = null, jamb = null;
            // Deflections with no opening go into plain first, before the opening is set on the
            // wall and RunPointLoads fills jamb.
            d.PointLoad_DeflDiff_WithRLW(ref plain);
            var wall = d.AllLoads.PointLoadWallColl[0];
            wall.Opening = 1350;
            wall.TestThisOpening = true;
            d.RunPointLoads(ref jamb);
            // The equivalent RLW is 3 × (450 + 1350) / 900 = 3 × 2 = 6, half the spacing plus half
            // the opening over the spacing; the wall's own RLW stays 3.
            Assert.Equal(3 * (450 + 1350) / 900.0, wall.Opening_Equiv_RLW, 6);
            Assert.True(jamb.get_SpanDD(1) > plain.get_SpanDD(1));
            Assert.Equal(3, wall.RLW);
        }

        [Fact]
        public void SimpleDesignKeepsThePassingSizesAndTheBestPerDepth()
        {
            var simple = An.CreateSimpleDesign(An.WindClassCollection.GetItem("N2"), new calsavikCS_SnowLoad(An.Country, "-", 0));
            // All receives every candidate result, 14 here with at least one failing;
            // AllPassedResults keeps only those with both ratios at least 1.
            simple.AnalyseMember("SCREENüFLOORJOISTNOLOADþMEMBERüFJþPRODUCTüMGP10þSPAN_Mü3.6þSPANTYPEüSINGLEþJOIST_SPACINGü450þFLOORDLü40þLIVELOADü1.5", out var all, false);
            Assert.Equal(14, all.Count);
            Assert.Contains(all, r => !r.Passed);
            Assert.All(simple.AllPassedResults, r => Assert.True(r.CapacityRatio >= 1 && r.RigidityRatioRaw >= 1));
            // RefinedResults holds one result per depth option; at depth 290 the kept result has
            // breadth 35, and a member made from a refined result carries the span input as given.
            Assert.Equal(simple.GetDepthOptions().Count, simple.RefinedResults.Count);
            Assert.Equal(35f, simple.GetDepthResults(290).Intersect(simple.RefinedResults).Single().ProductAndSection.Section.BreadthDisplay);
            var member = simple.CreateMember(simple.RefinedResults[0]);
            Assert.Contains(member.DesignInputs, i => i.FieldName == "SPAN_M" && i.FieldValue == "3.6");
        }

        [Fact]
        public void ZeroSpanIsRefused()
        {
            var d = Joist("MGP10", "240 x 45", 3000, 3000);
            // Supports at 0 and 90, each 90 wide, leave a zero clear span between them before the
            // 2910 span; the analysis refuses this with the engine exception.
            var sl = new calsavikCS_SpanSupportCollection();
            sl.AddSupport(3180, 0, 90);
            sl.AddSupport(3180, 90, 90);
            sl.AddSupport(3180, 3090, 90);
            d.SpanSupportList = sl;
            string msg = null;
            Assert.Throws<calsavikCS_Exception>(() => d.AnalyseFloorJoist(true, ref msg));
        }
    }
}
