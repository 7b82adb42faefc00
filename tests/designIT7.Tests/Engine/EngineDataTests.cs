/*
 * Checks the reference data an analysis loads for each country: regions, wind classes, products
 * and sections, steel beams, snow loads, snow zones and cyclone wind classes by region, and client
 * products read from a custom files folder. Each test builds its own analysis or calls the static
 * list methods directly and compares what comes back with fixed values.
 */
using brileVik;
using solsaFen;
using solsaFen.Parameters;
using Xunit;

namespace designIT7.Tests.Engine
{
    // The engine's data rules, through the engine as the app calls it.
    public class EngineDataTests
    {
        [Theory]
        [InlineData(calsavikEnumCountry.Australia, "N3", "Wind Class", 9)]
        [InlineData(calsavikEnumCountry.NewZealand, "Medium", "Wind Zone", 1)]
        public void AnalysisGivesTheCountrysRegionsAndWind(calsavikEnumCountry country, string wind, string windDesc, int regions)
        {
            // A new analysis starts on the region with id All; Australia has 9 regions and calls
            // its wind entries Wind Class, New Zealand has 1 region and calls them Wind Zone.
            var a = new calsavikCS_Analysis(country, calsavikEnumSystem.HOUSES, calsavikEnumDevice.Unknown);
            Assert.Equal("All", a.Region.Id);
            Assert.Equal(regions, calsavikColl_Lists.GetRegions(country).Count);
            Assert.NotNull(a.WindClassCollection.GetItem(wind));
            Assert.Equal(windDesc, a.UIWindDescription);
        }

        [Fact]
        public void SteelBeamIsFoundByIdAndAnUnknownIdIsNot()
        {
            // Built and dropped: any effect it has here comes from its construction, which runs
            // before the steel beam collection is made.
            new calsavikCS_Analysis(calsavikEnumCountry.Australia, calsavikEnumSystem.HOUSES, calsavikEnumDevice.Unknown);
            var beams = new calsavikColl_SteelBeams();
            Assert.Equal(calsavikCS_SteelBeam.SteelBeamType.UB, beams.Find(x => x.ID == "310UB40.4").BeamType);
            Assert.Equal(calsavikCS_SteelBeam.SteelBeamType.PFC, beams.Find(x => x.ID == "150PFC").BeamType);
            // Find gives null for an id that is not in the collection.
            Assert.Null(beams.Find(x => x.ID == "999UB1"));
        }

        [Theory]
        [InlineData(calsavikEnumCountry.Australia, "MEYJOIST", "MJ240 45", true)]
        [InlineData(calsavikEnumCountry.NewZealand, "MGP8", "240 x 45", false)]
        public void ProductsAndSectionsPerCountry(calsavikEnumCountry country, string id, string size, bool ibeam)
        {
            var a = new calsavikCS_Analysis(country, calsavikEnumSystem.HOUSES, calsavikEnumDevice.Unknown);
            // The section at depth 240 is an I-beam section only in the Australian case, and then
            // IBeamItem finds it while SolidItem gives null; the reverse holds for the solid one.
            calsavikCS_Product p = a.ProductCollection.ItemByIDorDescription(id, true, false);
            calsavikCS_Section s = p.FullSizeList.Item(size, true);
            Assert.Equal(240f, s.DepthDisplay);
            Assert.Equal(ibeam, s is calsavikCS_IbeamSection);
            Assert.Equal(ibeam, p.FullSizeList.IBeamItem(size, true) != null);
            Assert.Equal(ibeam, p.FullSizeList.SolidItem(size, true) == null);
            Assert.True(s.Ixx > 0 && s.TotalM3() > 0);
            // The other country's products are not offered.
            var other = new calsavikCS_Analysis(country == calsavikEnumCountry.Australia ? calsavikEnumCountry.NewZealand : calsavikEnumCountry.Australia, calsavikEnumSystem.HOUSES, calsavikEnumDevice.Unknown);
            Assert.Null(other.ProductCollection.Item(id, true));
        }

        [Fact]
        public void ClientProductsAreAddedFromTheCustomFilesFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "engine-client-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "ProductData.xml"),
                "<PRODUCTS><COUNTRY ID=\"NZ\" CLIENT=\"ACME\"><PRODUCT ID=\"ACMELVL\" DESC=\"Acme LVL\" XS=\"Solid\" E=\"12000\" FB=\"40\"><SECTION D=\"200\" B=\"45\"/></PRODUCT></COUNTRY></PRODUCTS>");
            var cfd = new calsavikCS_CustomFileData { CustomFilesPath = dir };
            var plain = new calsavikCS_Analysis(calsavikEnumCountry.NewZealand, calsavikEnumSystem.HOUSES, calsavikEnumDevice.Unknown, cfd);
            // With no client listed the client product is not loaded, though the file is in the
            // folder.
            Assert.Null(plain.ProductCollection.Item("ACMELVL", true));
            // The client is added in lower case and the ACME product still loads, so client names
            // match here regardless of case; the same data object is passed to the second
            // analysis.
            cfd.ClientList.Add("acme");
            var client = new calsavikCS_Analysis(calsavikEnumCountry.NewZealand, calsavikEnumSystem.HOUSES, calsavikEnumDevice.Unknown, cfd);
            calsavikCS_Product p = client.ProductCollection.Item("ACMELVL", true);
            Assert.Equal("ACME", p.ForClient);
            // The section id is built from D and B as 200 x 45.
            Assert.Equal("200 x 45", p.FullSizeList[0].Id);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void TrimmerDefaultAndNextDepthComeFromTheProductData()
        {
            var a = new calsavikCS_Analysis(calsavikEnumCountry.Australia, calsavikEnumSystem.HOUSES, calsavikEnumDevice.Unknown);
            calsavikCS_Product trimmer = a.ProductCollection.ItemByDescription(designITLists.VARIOUSLISTS.GetDefaultProduct(calsavikEnumCountry.Australia));
            Assert.Equal("HYSPAN", trimmer.ProductId);
            int depth = 240, breadth = 45, index = 0;
            // GetNextDepthSize moves depth up by reference: from 240 it lands on 300 and returns
            // true; from 400 there is no deeper size and it returns false.
            Assert.True(trimmer.FullSizeList.GetNextDepthSize(ref depth, ref breadth, ref index));
            Assert.Equal(300, depth);
            depth = 400;
            Assert.False(trimmer.FullSizeList.GetNextDepthSize(ref depth, ref breadth, ref index));
        }

        [Theory]
        [InlineData("N3", 500, 1.06)]
        [InlineData("AS", 1200, 1.5)]
        [InlineData("-", 900, 0)]
        public void SnowLoadFollowsZoneAndAltitude(string zone, int altitude, double kpa)
        {
            // Zones starting with N are taken as New Zealand ones; AS and the no-snow zone - are
            // Australian, and - gives 0.
            var country = zone.StartsWith("N") ? calsavikEnumCountry.NewZealand : calsavikEnumCountry.Australia;
            var snow = new calsavikCS_SnowLoad(country, zone, altitude);
            Assert.Equal(kpa, snow.Ground_SnowLoad_Strength, 3);
            // The stored text reads back to the same load.
            Assert.Equal(snow.ToStringPretty(), new calsavikCS_SnowLoad(country, snow.SnowString).ToStringPretty());
        }

        [Fact]
        public void SnowZonesAndCycloneClassesDependOnTheRegion()
        {
            var regions = calsavikColl_Lists.GetRegions(calsavikEnumCountry.Australia);
            var tas = calsavikColl_Lists.GetSnowZones(calsavikEnumCountry.Australia, regions.GetItem("TAS", true));
            // Tasmania offers only no snow and AT; C2 is a wind class for Queensland but not
            // Victoria, with the region found from lower-case qld.
            Assert.Equal(new[] { "-", "AT" }, tas.Select(z => z.SnowZone));
            Assert.Null(calsavikColl_Lists.GetWindClasses(calsavikEnumCountry.Australia, regions.GetItem("VIC", true)).GetItem("C2"));
            Assert.NotNull(calsavikColl_Lists.GetWindClasses(calsavikEnumCountry.Australia, regions.GetItem("qld", true)).GetItem("C2"));
            Assert.Equal("NE", calsavikColl_Regions.GetQuadatoArea(regions.GetItem("NSW", false)));
        }
    }
}
