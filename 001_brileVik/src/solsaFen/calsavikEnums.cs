/*
 * Enumerations shared across the engine. Many names are aliases: several spellings of one value,
 * so that any of them parses and compares equal. Enum.ToString on an aliased value returns just
 * one of its names, so text round-trips should not rely on getting back the spelling that was
 * used. Some enums leave gaps in their numbering, and a number cast to the enum there has no name.
 */
namespace solsaFen
{
    /// <summary>
    /// Every spelling of a country maps to one of three values: 0, 1 or 2.
    /// </summary>
    public enum calsavikEnumCountry
    {
        Australia = 0,
        AUS = Australia,
        AUSTRALIA = Australia,
        cAustralia = Australia,
        NewZealand = 1,
        NZ = NewZealand,
        NEWZEALAND = NewZealand,
        cNewZealand = NewZealand,
        eNZLD = NewZealand,
        America = 2
    }

    /// <summary>
    /// The product family of a job or screen, and the unit system. Spellings used by the callers
    /// for one family are aliases of one value.
    /// </summary>
    public enum calsavikEnumSystem
    {
        METRIC = 0,
        Metric = METRIC,
        eMetric = METRIC,
        DesignIT = METRIC,
        HOUSES = 1,
        houses = HOUSES,
        Residential = HOUSES,
        SRE = HOUSES,
        AUS_DesignId = HOUSES,
        SYSTEM_JOIST = HOUSES,
        SystemFloorJoists = HOUSES,
        SystemDeckJoists = HOUSES,
        chhnsFloor = HOUSES,
        chhnsJoists = HOUSES,
        COMMERCIAL = 2,
        Commercial = COMMERCIAL,
        FLOORING = COMMERCIAL,
        eSystemCF = COMMERCIAL,
        EtherSystem = COMMERCIAL,
        Light_Timber_Framing = 3,
        ltf = Light_Timber_Framing,
        ESystemTimberFrame = Light_Timber_Framing,
        /// <summary>
        /// CALSAVIKFireLime is an alias of COMMERCIAL (2), not a value of its own. No name has the
        /// value 4.
        /// </summary>
        CALSAVIKFireLime = COMMERCIAL,
        ESystemSteel = 5,
        DCF = 6
    }

    /// <summary>
    /// The numbering differs from calsavikEnumDeviceType. Here Desktop is 1, but there it is 0, so
    /// converting between the two by number shifts the device by one.
    /// </summary>
    public enum calsavikEnumDevice
    {
        Unknown = 0,
        Desktop,
        Tablet,
        Phone
    }

    public enum calsavikEnumDeviceType
    {
        Desktop = 0,
        Tablet,
        Phone
    }

    /// <summary>Supplier context that selects the company string table.</summary>
    public enum calsavikEnumUserContext
    {
        Undefined = 0,
        USER_SETTINGS = Undefined,
        IUSED = Undefined,
        NTT = 1,
        Meyer = 2,
        US_ELRIDOR = 3
    }

    /// <summary>
    /// SC1 is 1 and SC2 is 2. Class_2_Forming_Cladding_Fitout is 3, the same value as SC3, not SC2.
    /// </summary>
    public enum calsavikEnum_GLTAAServiceClass
    {
        SC1 = 1,
        Class_1_Enclosed = SC1,
        SC2 = 2,
        Class_2_Forming_Cladding_Fitout = 3,
        SC3 = Class_2_Forming_Cladding_Fitout
    }

    public enum calsavikEnum_GLTAAServiceabilityCriteria
    {
        /// <summary>
        /// Standard is the same value as span_16.
        /// </summary>
        span_16 = 0,
        Standard = span_16,
        GLTAA = 1
    }

    /// <summary>
    /// IJoist, I_Beam, Joist and WebMember all share IBeam's value, and circle shares Hollow's
    /// value.
    /// </summary>
    public enum calsavikEnumCrossSection
    {
        Solid = 0,
        SolidOrGlulam = Solid,
        IBeam = 1,
        IJoist = IBeam,
        I_Beam = IBeam,
        Joist = IBeam,
        WebMember = IBeam,
        Hollow = 2,
        circle = Hollow,
        TripleI = 3
    }

    /// <summary>
    /// Geometry's HorizontalSize reads HeightDiameter only for Circle and Square. Every other
    /// value, Ellipse included, uses Width.
    /// </summary>
    public enum calsavikEnumHoleShape
    {
        Circle = 0,
        circle = Circle,
        CIRCULAR = Circle,
        eRoHole = Circle,
        Square = 1,
        square = Square,
        eSqHole = Square,
        Rectangle = 2,
        RECTANGULAR = Rectangle,
        eRecHole = Rectangle,
        Box = Rectangle,
        box = Rectangle,
        Ellipse = 3,
        OVAL = Ellipse
    }

    /// <summary>
    /// Sequential from 0 to 9 in the order listed.
    /// </summary>
    public enum calsavikEnumLoadCases
    {
        STRENGTH_DEAD = 0,
        STRENGTH_DEAD_LIVE,
        STRENGTH_DEAD_ROOFLIVE,
        STRENGTH_DEAD_SNOW,
        STRENGTH_DEAD_WINDUP,
        SERVICIBILITY_DEAD,
        SERVICIBILITY_SHORT,
        SERVICIBILITY_LONG,
        DLSW2Floor,
        DLSW10Floor
    }

    public enum calsavikEnumMaterialCategory
    {
        Timber = 0,
        EngineeredWood,
        Steel
    }

    public enum calsavikEnumFastener
    {
        NotAvailable = 0,
        Available
    }

    public enum calsavikEnumFastenerType
    {
        Nail = 0,
        Screw
    }

    /// <summary>
    /// J1 to J6 are 0 to 5, and JD1 to JD6 are 6 to 11.
    /// </summary>
    public enum calsavikEnumJointGroups
    {
        J1, J2, J3, J4, J5, J6,
        JD1, JD2, JD3, JD4, JD5, JD6
    }

    /// <summary>Calculator screens the app and engine refer to by id; a simple screen's member keeps its screen so it can be opened again.</summary>
    public enum calsavikEnumScreenNames
    {
        Undefined = 0,
        FLOOR_JOIST_CALCULATOR = 1,
        FLOORJOIST_CALCULATOR = FLOOR_JOIST_CALCULATOR,
        JoistCalculator = FLOOR_JOIST_CALCULATOR,
        Floor_PLASTERBOARD_SIMPLE = FLOOR_JOIST_CALCULATOR,
        BEARER_CALCULATOR = 2,
        BearerCalc = BEARER_CALCULATOR,
        Floor_PLASTERBOARD_CMB = BEARER_CALCULATOR,
        LINTEL_LOWER_CALCULATOR = 3,
        LintelLowerCalc = LINTEL_LOWER_CALCULATOR,
        Floor_TIMBER = LINTEL_LOWER_CALCULATOR,
        JOIST_COMPLEX_MULTIPLE = 4,
        SIMPLE_HOLE_DIST_CALC = 5,
        ConcreteBeamsBureau_BEAMS = 6,
        JOIST_ULTIMATE_CONCENTRATED = 7,
        FlooringCommercial = 8,
        cmnBracketEntryScreen = 9,
        FLOORJOISTNOLOAD = 10,
        FLOORJOISTPARALLELLB = 11,
        DECKJOIST = 12,
        DECK_EDGE_JOISTS = 13,
        BEARERNOLOAD = 14,
        BEARERSINGLEUPPER = 15,
        LINTEL = 16,
        LINTELLOADBEARING = 17,
        RAFTER = 18,
        FLOORJOISTNOLOAD_COMM = 19,
        BEARERNOLOAD_COMM = 20
    }

    public enum calsavikEnumSupportType
    {
        EndSupport = 0,
        IntermediateSupport
    }

    public enum calsavikEnumUseAs
    {
        Bearer = 0,
        Lintel
    }

    public enum calsavikSpanType
    {
        Single = 0,
        SingleSpan = Single,
        Continuous = 1,
        ContinuousSpan = Continuous
    }

    /// <summary>
    /// JbVal138_FLoad is an alias of BearerCalculator (1). No name has the value 3 or 4.
    /// </summary>
    public enum eCalculatorType
    {
        JoistCalculator = 0,
        FLOOR_JOIST = JoistCalculator,
        BearerCalculator = 1,
        BEARER = BearerCalculator,
        LinteldesignIT = 2,
        LINTEL_LOWER = LinteldesignIT,
        LintelTable = LinteldesignIT,
        JbVal138_FLoad = BearerCalculator,
        resSingleAndDouble = 5
    }

    /// <summary>
    /// Both is 3, the bitwise OR of SDGroup (1) and Treatment (2). Sections is 4.
    /// </summary>
    public enum eUserSelectionOption
    {
        None = 0,
        SDGroup = 1,
        Treatment = 2,
        Both = 3,
        Sections = 4
    }

    public enum calsavikEnumAlignment
    {
        left = 0,
        center,
        right
    }

    /// <summary>Named only by a using static; holds no members.</summary>
    public static class calsavikValueType
    {
    }
}
