/*
 * Tests the screen data loaded for a country and system: menus, named actions, screens opened with
 * an analysis, how screens react to field changes, the engineering input strings they build and
 * the saved inputs they load. Load builds a fresh collection for each test, and Open turns one of
 * its screen ids into a screen.
 */
using galriTia;
using solsaFen;
using Xunit;

namespace designIT7.Tests.Screens;

public class ScreenDataTests
{
    // The screens as the app opens them: the collection for a country and system, screens built
    // with the current analysis.
    private static chhScrColl_Screens Load(string country, calsavikEnumSystems system, eTargetDevice device = eTargetDevice.desktop)
    {
        return new chhScrColl_Screens(country, system, new Dictionary<string, string>(), device);
    }

    private static calsavikSCR_Screen Open(chhScrColl_Screens screens, string id, string country = "Australia")
    {
        // The analysis always uses the houses system on desktop; only the country follows the
        // argument, whatever system or device the collection was loaded for.
        calsavikCS_Analysis analysis = new calsavikCS_Analysis(country, calsavikEnumSystem.HOUSES, calsavikEnumDevice.Desktop);
        return screens.Screen(id, analysis, null, "");
    }

    [Theory]
    [InlineData("Australia", calsavikEnumSystems.designIT7, 3, "FLOORJOIST_CALCULATOR,BEARER_CALCULATOR,LINTEL_LOWER_CALCULATOR,FJCALC_CONCENTRATED,SCR_DLG_CONCENTRATED")]
    [InlineData("New Zealand", calsavikEnumSystems.DESIGNIT_COMMERCIAL, 1, "FLOORJOIST_CALCULATOR,BEARER_CALCULATOR,FJCALC_CONCENTRATED,SCR_DLG_CONCENTRATED")]
    public void EveryScreenTheMenusAndTheAppNameOpensWithItsFields(string country, calsavikEnumSystems system, int topMenus, string openedByName)
    {
        chhScrColl_Screens screens = Load(country, system);
        calsavikSCRColl_Menu menus = screens.GetMenus();
        List<calsavikSCR_MenuItem> items = new List<calsavikSCR_MenuItem>();
        menus.GetAllMenus(ref items);

        // Counts only the top menus: 3 for Australia's designIT7 data and 1 for New Zealand's
        // commercial data, while items holds every menu entry.
        Assert.Equal(topMenus, menus.SubMenu.Count);
        Assert.NotEmpty(items);
        // Checks each menu entry's screen and also the screens named in openedByName, which are
        // opened by id rather than from a menu; Australia's list adds five ids.
        foreach (string id in items.Select(i => i.ScreenID).Concat(openedByName.Split(',')))
        {
            calsavikSCR_Screen screen = Open(screens, id, country);
            Assert.NotEmpty(screen.InputFields);
            foreach (calsavikSCR_InputField fld in screen.InputFieldsRecursive.Where(f => f.FocusAction != null))
            {
                // Every focus action on a field, nested fields included, must resolve to an action
                // object that carries the same ID.
                Assert.Equal(fld.FocusAction, screens.GetActionObject(fld.FocusAction).ID);
            }
        }
    }

    [Fact]
    public void AnActionMissingFromTheDataIsReportedAndNoActionIsEmpty()
    {
        chhScrColl_Screens screens = Load("Australia", calsavikEnumSystems.designIT7);

        // An unknown id throws with the id in its message, but an empty id gives an action with no
        // file paths.
        calsavikSCR_Exception ex = Assert.Throws<calsavikSCR_Exception>(() => screens.GetActionObject("NO_SUCH_ACTION"));
        Assert.Contains("NO_SUCH_ACTION", ex.Message);
        Assert.Empty(screens.GetActionObject("").FilePaths);
    }

    [Theory]
    [InlineData(eTargetDevice.desktop, "help_spans_supports.svg")]
    [InlineData(eTargetDevice.phone, "help_spans_supports_phone.svg")]
    public void APhoneGetsThePhoneVersionOfAnAction(eTargetDevice device, string image)
    {
        // The same action id resolves to a different image on desktop and on phone.
        Assert.Equal(new[] { image }, Load("New Zealand", calsavikEnumSystems.designIT7, device).GetActionObject("HELP_SPANS_SUPPORTS").FilePaths);
    }

    [Fact]
    public void AFieldCalculatorSetsTheFieldItServesFromItsOwnFields()
    {
        chhScrColl_Screens screens = Load("New Zealand", calsavikEnumSystems.designIT7);
        calsavikSCR_Screen screen = Open(screens, "BEARERNOLOAD", "New Zealand");
        calsavikSCR_InputField flw = screen.FindInputField("FLW");
        calsavikSCR_DisplayAction help = screens.GetActionObject(flw.FocusAction);
        // Links the field to the help action's calculator, so that a change inside the calculator
        // can set the field.
        flw.ActionCalculator = help.InputFieldCalculator;
        help.InputFieldCalculator.FindInputField("CALC_SPAN_A").Value = "3.2";
        calsavikSCR_InputField spanB = help.InputFieldCalculator.FindInputField("CALC_SPAN_B");
        spanB.Value = "4";

        // The change is reported for the calculator's own field, not a field of the screen; the
        // expected 3.6 equals (3.2 + 4) / 2.
        screen.ScreenStateChanged(spanB, false);

        Assert.Equal("3.6", flw.Value);
    }

    [Fact]
    public void ASimpleScreenGivesTheEngineItsInputsOnlyWhenComplete()
    {
        calsavikSCR_Screen screen = Open(Load("Australia", calsavikEnumSystems.designIT7), "FLOORJOISTNOLOAD");
        List<string> errors = new List<string>();

        // While SPAN_M is empty, the inputs come back empty and the one missing field is listed in
        // errors.
        Assert.Equal("", screen.CreateEngineeringInputs(errors));
        Assert.Equal(new[] { "Span (m) needs a value" }, errors);
        screen.FindInputField("SPAN_M").Value = "3.6";
        // Keys and values are joined by ü and pairs by þ; fields the test never sets carry their
        // defaults, such as JOIST_SPACING 450.
        Assert.Equal("SCREENüFLOORJOISTNOLOADþMEMBERüFJþPRODUCTüALLþSPAN_Mü3.6þSPANTYPEüSINGLEþJOIST_SPACINGü450þFLOORDLü40þLIVELOADü1.5",
            screen.CreateEngineeringInputs(null));
    }

    [Theory]
    [InlineData("Rectangular", true)]
    [InlineData("Circular", false)]
    public void TheHoleLengthIsAskedForRectangularHolesOnly(string shape, bool asked)
    {
        calsavikSCR_Screen screen = Open(Load("Australia", calsavikEnumSystems.designIT7), "FLOORJOIST_SIMPLEHOLES");
        calsavikSCR_InputFieldMultiOption holeType = (calsavikSCR_InputFieldMultiOption)screen.FindInputField("HOLETYPE");

        // The option is changed first and the screen told afterwards, so the screen re-evaluates
        // which fields are active.
        holeType.OptionChanged(shape);
        screen.ScreenStateChanged(holeType, false);

        Assert.Equal(asked, screen.FindInputField("HOLE_WIDTH").Active);
    }

    [Fact]
    public void SavedInputsLoadAndAValueNoLongerOfferedIsReported()
    {
        calsavikSCR_Screen screen = Open(Load("Australia", calsavikEnumSystems.designIT7), "RAFTER");

        // Saved entries take the form ID|value; the unknown product throws, yet the other two
        // entries are still applied.
        calsavikSCR_Exception ex = Assert.Throws<calsavikSCR_Exception>(() =>
            screen.LoadSavedDesignInputs(new List<string> { "SPAN_M|4.2", "PRODUCT|NOT_A_PRODUCT", "ROOF_TYPE|Tile roof" }));

        Assert.Contains("NOT_A_PRODUCT", ex.Message);
        Assert.Equal("4.2", screen.FindInputField("SPAN_M").Value);
        // The saved caption "Tile roof" is stored as the field's value TILE.
        Assert.Equal("TILE", screen.FindInputField("ROOF_TYPE").Value);
    }
}
