/*
 * Checks the project job file and the engine's span and load containers. One test builds a job
 * with a calculated joist member and a plain member, writes it to JSON and reads it back with the
 * engine's converters, then compares the fields. The others check the support layout queries, load
 * trimming on a shorter beam, load segmenting, and the exceptions bad inputs raise.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using solsaFen;
using solsaFen.calsavikLoads;
using solsaFen.Engineering_Simple;
using solsaFen.Members;
using solsaFen.Parameters;
using Xunit;

namespace designIT7.Tests.Engine
{
    // The project file and the rules the member containers hold.
    public class EngineJobTests
    {
        private static calsavikCS_SpanSupportCollection TwoSpans()
        {
            // 600 cantilever, supports of 90, spans 3000 and 2400, no right cantilever.
            var s = new calsavikCS_SpanSupportCollection();
            // Length 6270: a 600 cantilever, supports starting at 600, 3690 and 6180, giving spans
            // 3690 - 690 = 3000 and 6180 - 3780 = 2400, with the last support ending at 6270.
            s.AddSupport(6270, 600, 90);
            s.AddSupport(6270, 3690, 90);
            s.AddSupport(6270, 6180, 90);
            return s;
        }

        [Fact]
        public void JobWithTwoMembersRoundTripsThroughTheProjectFile()
        {
            var job = new calsavikCS_Job { ProjectName = "House 1", ProjectCountry = calsavikEnumCountry.Australia, WhichSystem = calsavikEnumSystem.HOUSES };
            var a = new calsavikCS_Analysis(job.ProjectCountry, calsavikEnumSystem.HOUSES, calsavikEnumDevice.Unknown);
            job.ProjectRegion = calsavikColl_Lists.GetRegions(job.ProjectCountry).GetItem("VIC", true);
            job.ProjectWindClass = a.WindClassCollection.GetItem("N2");
            job.ProjectSnowClass = new calsavikCS_SnowLoad(job.ProjectCountry, "AS", 1200);

            calsavikCS_Product joist = a.ProductCollection.Item("MEYJOIST", true);
            var ps = new calsavikCS_ProductAndSection(a.Country, a.Region, 1, joist, joist.GetSection("MJ300 63"));
            // The 6270 length matches the supports TwoSpans lays out, which replace the scenario's
            // span list.
            calsavikCS_ScenarioDesign design = a.CreateScenarioMember(6270m, ps, 450, job.ProjectWindClass, job.ProjectSnowClass, a.Settings);
            design.SpanSupportList = TwoSpans();
            design.AllLoads.LiveLoadUDLColl.Add(new calsavikLiveLoadUDL(new calsavikCS_Position(0, 6270), a.LiveLoadCollection[0]));
            design.AllLoads.PointLoadWallColl.Add(new calsavikPointLoad_Wall { Position = new calsavikCS_Position(2000, 0), RLW = 3.5, Text = "W1" });
            var calc = new calsavikCS_MemberCalculator(calsavikEnumScreenNames.JoistCalculator, a.Country, a.Region, design, DateTime.Now, a.Settings) { MemberCode = "FJ1" };
            calc.DesignInputs.Add(new calsavikCS_DesignInput("Spacing", "450", new calsavikCS_DesignCertFieldData("Spacing", "[0] mm c/c", "Spacing", false, "")));
            calsavikCS_Product lvl = a.ProductCollection.Item("HYSPAN", true);
            // The 2 passed here is what shows as the leading 2/ in the pretty text checked after
            // the round trip.
            var extra = new calsavikCS_Member(a.Country, new calsavikCS_ProductAndSection(a.Country, a.Region, 2, lvl, lvl.GetSection("240 x 45"))) { MemberCode = "L1" };
            extra.Quantities.Add(new calsavikCS_MemberQuantity { NumberOff = 2, Length = 3.6, Treatment = "H2" });
            job.Members.Add(calc);
            job.Members.Add(extra);

            string json = JObject.FromObject(job).ToString();
            // Written through JObject and read with both engine converters; the two members come
            // back as their own types, calculator first and plain member second.
            var back = JsonConvert.DeserializeObject<calsavikCS_Job>(json, new JsonSerializerSettings { Converters = { new calsavikCS_ResultsConverter(), new calsavikCS_WebConverter() } });

            Assert.Equal(("House 1", "VIC", "N2", "AS|1200"), (back.ProjectName, back.ProjectRegion.Id, back.ProjectWindClass.Id, back.ProjectSnowClass.SnowString));
            var c = Assert.IsType<calsavikCS_MemberCalculator>(back.Members[0]);
            var m = Assert.IsType<calsavikCS_Member>(back.Members[1]);
            Assert.Equal("[0] mm c/c", c.DesignInputs[0].CertFieldData.Format);
            var sect = Assert.IsType<calsavikCS_IbeamSection>(c.ProductAndSection().Section);
            Assert.Equal(63f, sect.BreadthDisplay);
            // Spans and loads are compared by their match strings rather than field by field.
            Assert.Equal(design.SpanSupportList.MatchString(), c.ScenarioDesign.SpanSupportList.MatchString());
            Assert.Equal(design.AllLoads.MatchString(), c.ScenarioDesign.AllLoads.MatchString());
            Assert.Equal(450, c.ScenarioDesign.Spacing);
            Assert.Equal("2/240 x 45 hySPAN", m.ProductAndSection().ToStringPretty());
            // Lineal metres are number off times length, 2 × 3.6 = 7.2.
            Assert.Equal(7.2, m.Quantities[0].LinealMeters, 6);
        }

        [Fact]
        public void SpansSupportsAndCantileversFollowTheSupports()
        {
            var s = TwoSpans();
            // Three supports give two spans; the left cantilever is the 600 before the first
            // support, the right one is 0.
            Assert.Equal((3, 2, 600, 0), (s.SupportCount, s.SpanCount, s.CantileverALength, s.CantileverBLength));
            Assert.Equal("3000,2400", s.GetSpanString());
            Assert.Equal(1, s.GetSpanAtPos(1000));
            // Position 1000 is in the first span; 100 lies on the cantilever, which is not a span,
            // so -1.
            Assert.Equal(-1, s.GetSpanAtPos(100));
            Assert.True(s.IsIntermediateSupport(1));
            // Index 1 is the middle support; 3 is not an intermediate one.
            Assert.False(s.IsIntermediateSupport(3));
            Assert.True(s.IsValidFordrawing);
        }

        [Fact]
        public void ShorterBeamDropsTheLoadsPastItsEnd()
        {
            var loads = new calsavikAllLoads();
            // A position is a start and a length: the first load covers 0 to 6000, the second 4000
            // to 6000, the wall is a point at 5000.
            loads.DeadLoadUDLColl.Add(new calsavikDeadLoadUDL(new calsavikCS_Position(0, 6000), 40));
            loads.DeadLoadUDLColl.Add(new calsavikDeadLoadUDL(new calsavikCS_Position(4000, 2000), 50));
            loads.PointLoadWallColl.Add(new calsavikPointLoad_Wall { Position = new calsavikCS_Position(5000, 0) });
            var s = new calsavikCS_SpanSupportCollection();
            s.AddSupport(3500, 0, 90);
            s.AddSupport(3500, 3410, 90);
            // The new layout ends at 3410 + 90 = 3500, so the full-length load is cut back to
            // 3500, while the 4000 to 6000 load and the wall at 5000 are removed, two in all.
            List<string> removed = loads.ChangeBeamLength(s, calsavikEnumCountry.Australia, calsavikEnumSystem.HOUSES);
            Assert.Equal(2, removed.Count);
            Assert.Equal(3500m, loads.DeadLoadUDLColl.Single().RightPosition);
            Assert.Empty(loads.PointLoadWallColl);
        }

        [Fact]
        public void BrokenUpLoadsAddOverEachSegment()
        {
            var loads = new calsavikAllLoads();
            loads.DeadLoadUDLColl.Add(new calsavikDeadLoadUDL(new calsavikCS_Position(0, 3000), 40));
            loads.DeadLoadUDLColl.Add(new calsavikDeadLoadUDL(new calsavikCS_Position(2000, 2000), 50));
            // Overlapping loads are split at each start and end: 0 to 2000 carries 40, 2000 to
            // 3000 carries 40 + 50 = 90, 3000 to 4000 carries 50.
            var segs = loads.BreakUpLoads(calsavikEnumCountry.Australia, null);
            Assert.Equal(new[] { 40.0, 90.0, 50.0 }, segs.Select(x => x.DeadLoad));
            Assert.Equal(2000m, segs[1].Position.StartPos);
        }

        [Fact]
        public void InvalidInputsTakeTheEnginesErrorPath()
        {
            // Built from the country code string rather than the enum.
            var a = new calsavikCS_Analysis("NZ", calsavikEnumSystem.HOUSES, calsavikEnumDevice.Unknown);
            calsavikCS_Product p = a.ProductCollection.Item("MGP8", true);
            // A negative spacing throws the engine exception with this message; a null section
            // throws too.
            var ex = Assert.Throws<calsavikCS_Exception>(() => a.CreateScenarioMember(4000m, new calsavikCS_ProductAndSection(a.Country, a.Region, 1, p, p.FullSizeList[0]), -5, null, null, a.Settings));
            Assert.Equal("An invalid Spacing value was entered", ex.Message);
            Assert.Throws<calsavikCS_Exception>(() => new calsavikCS_ProductAndSection(a.Country, a.Region, 1, p, null));
        }
    }
}
