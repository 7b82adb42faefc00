/*
 * Turns the current screen inputs into a designed floor joist, bearer or lintel member and, unless
 * a check stops it, adds that member to the view model's list of calculator members. Each Run
 * method follows the same steps. It reads the product, section, spacing and ceiling option from
 * screen fields and checks minimum bearing. It then builds analysis settings and a scenario design
 * from the current job, gives the design cloned spans and loads, analyses it, and checks rigidity,
 * strength and support bearing. Finally it builds a member record with input fields, design inputs
 * and installation notes. The fields ProductAndSection, Spacing, CeilingAttached and Settings are
 * shared state written during a run and read by later helpers such as the moment-capacity methods,
 * so those helpers only give meaningful results after a run has set them. When the model is built
 * with a common joist, the joist run also compares permanent load deflections against that joist
 * before accepting the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using solsaFen;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Views;
using System.Threading.Tasks;
using Members = solsaFen.Members;
using Results = solsaFen.Results;
using Engineering_Simple = solsaFen.Engineering_Simple;
using Loads = solsaFen.calsavikLoads;

namespace designIT7.Models
{
    /// <summary>
    /// Holds one calculator session for a screen. The view model supplies spans, supports and
    /// loads, and the Run methods write finished members back to it. Methods are async where they
    /// may show a question, message or popup. Any exception inside a Run method is passed to
    /// Globals.HandleException and turned into a null result.
    /// </summary>
    public class CalculatorModel
    {
        /// <summary>
        /// Image bytes of the span and support drawing. Every member created here gets them as an
        /// image design input through AddCalculatorDesignInputs.
        /// </summary>
        private byte[] mSpansSupportImage;
        /// <summary>
        /// Source of the screen fields, loads, system choice and commercial flooring data, and
        /// owner of the member list that results are added to.
        /// </summary>
        private ViewModels.ScreenViewModel mViewModel;
        /// <summary>
        /// The view model's span and support collection itself. Analyses receive a Clone of it in
        /// AddSpansAndLoads, while the bearing, cantilever and input-string checks read this object
        /// directly.
        /// </summary>
        private calsavikCS_SpanSupportCollection SpanSuppColl;
        /// <summary>
        /// Set by PopulateScreenInputs or SetProductSection. Read by the Run methods,
        /// DetermineTrimmers1 and the moment-capacity methods.
        /// </summary>
        private calsavikCS_ProductAndSection ProductAndSection;
        /// <summary>
        /// Compared with the GLTAA value on each run to switch the settings into that mode.
        /// </summary>
        public calsavikEnum_GLTAAServiceabilityCriteria GLDesignCriteria;
        /// <summary>
        /// Only Class_2_Forming_Cladding_Fitout maps to service class 3 on the settings; every
        /// other value maps to 1.
        /// </summary>
        public calsavikEnum_GLTAAServiceClass GLTAAClass;
        /// <summary>
        /// Rebuilt at the start of each Run method from the job's country and region.
        /// Do_Unsheathed_floor_joist passes it to the capacity functions, so a run must set it
        /// before that method is called.
        /// </summary>
        public calsavikCS_Settings Settings;
        /// <summary>
        /// Parsed from JOIST_SPACING. It is 0 when the field is missing or not a number, and then
        /// CreateMemberStart writes no spacing design input.
        /// </summary>
        public int Spacing { get; set; }
        /// <summary>
        /// Set from CEILING_ATTACHED_CHK. It is passed into the scenario design and the joist input
        /// string, and when true it adds a lateral restraint design input.
        /// </summary>
        public bool CeilingAttached { get; set; }
        /// <summary>
        /// True only when the first constructor received a non-null common joist. It inverts the
        /// joist analysis flag and turns on the differential deflection check.
        /// </summary>
        private bool mIsPostProcess;
        /// <summary>
        /// Dead load deflection load case of the common joist, used as the baseline in
        /// PostProcessDifferentialDeflectionCheck.
        /// </summary>
        private solsaFen.Matrix.calsavikLoadCaseBase mCommonJoistDeadLoadDeflectionLoadCase;
        /// <summary>
        /// Common joist this member is compared with. CheckIfPostProcess and CheckForOutrigger also
        /// read it to decide whether to stop or warn.
        /// </summary>
        private solsaFen.Members.calsavikCS_MemberCalculator mCommonJoist;
        public solsaFen.Members.calsavikCS_MemberCalculator CommonJoist { get { return mCommonJoist; } }


        /// <summary>
        /// Sets up post-process mode only when CommonJoist is not null. With a null joist the load
        /// case argument is ignored, and the model behaves like one built with the two-argument
        /// constructor.
        /// </summary>
        public CalculatorModel(ViewModels.ScreenViewModel viewmodel, byte[] SpansSupportImage, Members.calsavikCS_MemberCalculator CommonJoist, solsaFen.Matrix.calsavikLoadCaseBase CommonJoistDeadLoadDeflectionLoadCase)
        {
             mViewModel = viewmodel;
            mSpansSupportImage = SpansSupportImage;
            // Keeps a reference to the view model's span and support collection rather than taking
            // a separate one.
            SpanSuppColl = viewmodel.SpanSuppColl;
            if (CommonJoist != null)
            {
                mIsPostProcess = true;
                mCommonJoistDeadLoadDeflectionLoadCase = CommonJoistDeadLoadDeflectionLoadCase;
                mCommonJoist = CommonJoist;
            }

        }

        /// <summary>
        /// Builds a model with no common joist, so mIsPostProcess stays false and no differential
        /// deflection check runs.
        /// </summary>
        public CalculatorModel(ViewModels.ScreenViewModel viewmodel, byte[] SpansSupportImage)
        {
            mViewModel = viewmodel;
            mSpansSupportImage = SpansSupportImage;
            SpanSuppColl = viewmodel.SpanSuppColl;

        }
        /// <summary>
        /// Returns true when the run must stop. With no common joist, any roof concentrated, floor
        /// concentrated or RLW UDL load means the member depended on a common joist that cannot be
        /// found, so the user is told and the caller returns null. When a common joist is present
        /// it always returns false.
        /// </summary>
        private async Task<bool> CheckIfPostProcess()
        {
            bool retval = false;
            if (mCommonJoist == null)
            {
                if (mViewModel.AllLoads.PointLoadRoofConcentratedColl.Count > 0)
                {
                    retval = true;
                }
                if (mViewModel.AllLoads.PointLoadFloorConcentratedColl.Count > 0)
                {
                    retval = true;
                }
                if (mViewModel.AllLoads.RLWLoadUDLColl.Count > 0)
                {
                    retval = true;
                }
                // The message is shown once, after all three load lists have been checked, however
                // many of them have entries.
                if (retval)
                {
                    await Globals.AskQuestion("This member was designed in conjunction with a common joist in order to verify differential deflection. The common joist" +
                        " cannot be identified and therefore this member cannot be re-designed", "Ok", "", ""); 
                }
            }

            return retval;
        }
        /// <summary>
        /// Designs a floor joist from the screen and returns the created member. It returns null
        /// when the run stops early, bearing is inadequate, or an exception is handled. After the
        /// differential deflection check, a rejected member is still returned but is not added to
        /// the view model's list. Inputs are read before bearing is validated, spans and loads are
        /// assigned before the outrigger and trimmer checks, and outrigger choices are applied
        /// before analysis so the results include them.
        /// </summary>
        public async Task<Members.calsavikCS_MemberCalculator> RunJoistMatrix() 
        {
            try
            {
                var Red = Colors.Red;
                // Collects pass flags for the main span and each cantilever. The differential
                // deflection check can later change them and set MemberPassed back to true.
                clsMemberStatus MemberStatus = new clsMemberStatus();
                Members.calsavikCS_MemberCalculator Member = null;
                // Plywood reinforcement level for each cantilever. The reinforcement loop raises
                // it one enum step each time that cantilever still fails.
                var ReinforcementCntrA = calsavikCS_ScenarioDesign.ePlyWoodReinforcement.None;
                var ReinforcementCntrB = calsavikCS_ScenarioDesign.ePlyWoodReinforcement.None;
                // All ratios are compared as decimals against 1, the pass threshold used
                // throughout this method.
                var VAL_ONE = Convert.ToDecimal(1);
                string Msg = null;
                // Stopping here happens before any screen input is read, so ProductAndSection and
                // the other shared fields keep their previous values.
                if (await CheckIfPostProcess())
                {
                    return null;
                }
                // Total length of spans and supports, truncated to a whole number before being
                // passed to the scenario design.
                int totlen = (int)(SpanSuppColl.TotalLengthSpansAndSupports);

                // Must run before anything below reads ProductAndSection, Spacing or
                // CeilingAttached.
                await PopulateScreenInputs();
                calsavikCS_Product prod = ProductAndSection.Product;
                var Section = ProductAndSection.Section;
                // A null product, or any support shorter than the product's minimum bearing, ends
                // the run with null.
                if (!await ValidateBearingForProduct(prod))
                {
                    return null;
                }
                short d;
                var GTAAService = default(int);
                if (GLTAAClass == calsavikEnum_GLTAAServiceClass.Class_2_Forming_Cladding_Fitout)
                {
                    GTAAService = 3;
                }
                else
                {
                    GTAAService = 1;
                }

                int numSections = ProductAndSection.NumSections;
                // Joist runs take the snow and wind classes from the current job element, whereas
                // the bearer and lintel runs take them from the job's project values.
                var Snowload = Globals.CurrentJobElement.CurrentSnowClass; //CSnowLoadClass
                var WindLoad = Globals.CurrentJobElement.CurrentWindClass; //CWindClass
                 // Each run replaces Settings with a fresh object for the current country and
                 // region before setting the serviceability mode and class.
                 Settings = new calsavikCS_Settings(Globals.CurrentJobElement.CurrentCountry, Globals.CurrentJobElement.CurrentRegion);
                Settings.GLTAAMode = GLDesignCriteria == calsavikEnum_GLTAAServiceabilityCriteria.GLTAA;
                Settings.GLTAAServiceClass = GTAAService;
                // Creates the scenario design through the current analysis from the truncated
                // total length, product and section, spacing, wind and snow classes and settings.
                calsavikCS_ScenarioDesign thisdit6Member = Globals.CurrentJobElement.CurrentAnalysis.CreateScenarioMember((decimal)totlen, ProductAndSection, 
                    Spacing, WindLoad, Snowload, Settings);
                // Messages raised during the analysis are shown as alerts by
                // HandleScenarioMessage.
                thisdit6Member.ScreenMessageEvent += new calsavikCS_ScenarioDesign.MessageEvent(HandleScenarioMessage); 
                thisdit6Member.CeilingAttached = CeilingAttached;
                // Commercial floor systems pass the flooring stiffness from the view model into
                // the joist design.
                if (mViewModel.WhichSystem == calsavikEnumSystem.eSystemCF)
                {
                    thisdit6Member.CommercialFloorEIX = (double)mViewModel.mCommercialFlooring.FlooringEIX;
                }
                
                // Only glulam products with a positive precamber radius show this notice. The run
                // continues once it is dismissed.
                if (prod.IsGlulam() && prod.PrecamberRadius > 0)
                {
                    Msg = "designIT will consider pre-camber in the determination of permanent load deflection in single span members.\nFor continuous span members designers/specifiers should account for pre-camber in detailing and specification";
                    await Globals.MessageBox("Calculator", Msg);
                }

                // Gives the design its spans and loads. The outrigger, trimmer and analysis steps
                // below read the design's lists.
                AddSpansAndLoads(ref thisdit6Member);
                OutriggerEventArgs ORStuff = new OutriggerEventArgs();
                // The outrigger choice applies only to I-beam products with at least one
                // cantilever. A cancelled or failed check sets OHOk false and ends the run with
                // null.
                if ((prod.CrossSection == calsavikEnumCrossSection.IBeam) & (thisdit6Member.CantileverALength() > 0 | thisdit6Member.CantileverBLength() > 0))
                {
                    await CheckForOutrigger(thisdit6Member, ORStuff);
                    if (!ORStuff.OHOk)
                    {
                        return null;
                    }
                }
                // A trimmer section is chosen whenever either cantilever exists, for any
                // cross-section.
                if (SpanSuppColl.CantileverALength > 0 | SpanSuppColl.CantileverBLength > 0)
                {
                    DetermineTrimmers1(ref thisdit6Member);
                }
                // When a cantilever carries loads that call for a reinforcement check, its
                // outrigger is cleared and its reinforcement is reset to None, so the loop below
                // starts from a bare joist. Otherwise any chosen outrigger is applied.
                if (ORStuff.CheckOH1Reinforcement)
                {
                    thisdit6Member.SetCantileverAOutrigger( null);
                    thisdit6Member.SetCantileverAPlywoodReinforcement(calsavikCS_ScenarioDesign.ePlyWoodReinforcement.None);
                }
                else if (ORStuff.OH1OR != null)
                {
                    thisdit6Member.SetCantileverAOutrigger(ORStuff.OH1OR);
                }
                if (ORStuff.CheckOH2Reinforcement)
                {
                    thisdit6Member.SetCantileverBOutrigger(null);
                    thisdit6Member.SetCantileverBPlywoodReinforcement(calsavikCS_ScenarioDesign.ePlyWoodReinforcement.None);
                }
                else if (ORStuff.OH2OR != null)
                {
                    thisdit6Member.SetCantileverBOutrigger(ORStuff.OH2OR);
                }
                // OHFailedA and OHFailedB stay true once a cantilever has failed in any pass.
                // QuestionAsked limits the reinforcement prompt to one showing.
                bool OHFailedA = false;
                bool OHFailedB = false;
                bool QuestionAsked = false;
                // Reinforcement loop. Each pass analyses the joist, and for each flagged
                // cantilever that fails rigidity or strength it steps that cantilever's plywood
                // reinforcement up one level so the next pass analyses the stronger option. The
                // first failure asks whether to try reinforcement, and declining ends the loop.
                if (ORStuff.CheckOH1Reinforcement | ORStuff.CheckOH2Reinforcement)
                {
                    bool bExitLoop = false;
                    do
                    {
                        // The analysis flag is the inverse of post-process mode, so a joist
                        // compared against a common joist is analysed with false.
                        thisdit6Member.AnalyseFloorJoist(!mIsPostProcess, ref Msg);
                        // Set to true at the start of each pass; the checks below record which
                        // part failed.
                        MemberStatus.MemberPassed = true;
                        bExitLoop = true;
                        decimal RigA;
                        decimal RigB;
                        decimal RigC;

                        // Australian jobs round ratios to one decimal before comparing, so 0.96
                        // becomes 1.0 and passes while 0.94 becomes 0.9 and fails. Other countries
                        // compare the raw ratios. Inside this loop the country comes from the
                        // job's project country.
                        if (Globals.CurrentJobElement.CurrentJob.ProjectCountry == calsavikEnumCountry.Australia)
                        {
                            RigA = (decimal)(Math.Round(thisdit6Member.Results.LowestRigidityRatio, 1));
                            RigB = (decimal)(Math.Round(thisdit6Member.Results.LowestOH1RigRatio, 1));
                            RigC = (decimal)(Math.Round(thisdit6Member.Results.LowestOH2RigRatio, 1));

                        }
                        else
                        {
                            RigA = (decimal)(thisdit6Member.Results.LowestRigidityRatio);
                            RigB = (decimal)(thisdit6Member.Results.LowestOH1RigRatio);
                            RigC = (decimal)(thisdit6Member.Results.LowestOH2RigRatio);
                        }

                        // A main span failure ends the loop at once. Cantilevers are examined only
                        // when the main span passes.
                        if (RigA < VAL_ONE | (decimal)thisdit6Member.Results.LowestStrengthRatio < VAL_ONE)
                        {
                            // Not all ok
                            MemberStatus.MainSpanOk = false;
                            bExitLoop = true;
                        }
                        else
                        {
                            if (SpanSuppColl.CantileverALength > 0)
                            {
                                // Only cantilevers flagged for reinforcement checking are stepped
                                // up here. A failing cantilever that is not flagged is not
                                // recorded in this loop.
                                if ((RigB < VAL_ONE | (decimal)thisdit6Member.Results.LowestOH1StrengthRatio < VAL_ONE) &
                                ORStuff.CheckOH1Reinforcement)
                                {
                                    MemberStatus.OH1Ok = false;
                                    bExitLoop = false;
                                    OHFailedA = true;
                                    // Raises the enum by one and applies it to the design so the
                                    // next pass analyses the stronger reinforcement.
                                    ReinforcementCntrA = (calsavikCS_ScenarioDesign.ePlyWoodReinforcement)(ReinforcementCntrA + 1);
                                    thisdit6Member.SetCantileverAPlywoodReinforcement(ReinforcementCntrA);
                                }
                            }
                            if (SpanSuppColl.CantileverBLength > 0)
                            {
                                if ((RigC < VAL_ONE | (decimal)thisdit6Member.Results.LowestOH2StrengthRatio < VAL_ONE) &
                                ORStuff.CheckOH2Reinforcement)
                                {
                                    MemberStatus.OH2Ok = false;
                                    bExitLoop = false;
                                    OHFailedB = true;
                                    ReinforcementCntrB = (calsavikCS_ScenarioDesign.ePlyWoodReinforcement)(ReinforcementCntrB + 1);
                                    thisdit6Member.SetCantileverBPlywoodReinforcement(ReinforcementCntrB);
                                }
                            }
                        }
                        // After a Yes, later passes keep looping without asking again. They stop
                        // when every flagged cantilever passes, or when the limit in the while
                        // condition is reached.
                        if ((OHFailedA | OHFailedB) & !QuestionAsked)
                        {
                            QuestionAsked = true;
                            bExitLoop = true;
                            Msg = "The " + prod.ProductDescription + " cantilever has not met the required design criteria.\r\nWould you " +
                                "like to try plywood reinforcement of the cantilever?";
                            if (await Globals.AskQuestion(Msg, "Yes", "No", "") == "Yes")
                            {
                                bExitLoop = false;
                            }
                        }

                    }
                    // Stops when bExitLoop is set, or when a cantilever that has failed has a
                    // reinforcement counter above enum value 2.
                    while (!(bExitLoop | (OHFailedA & ReinforcementCntrA > (calsavikCS_ScenarioDesign.ePlyWoodReinforcement)2) |
                    (OHFailedB & ReinforcementCntrB > (calsavikCS_ScenarioDesign.ePlyWoodReinforcement)2)));
                }
                else
                {
                    // Without reinforcement checking, the joist is analysed once and the pass
                    // flags come from that single result. Here the country is read from the
                    // current job element.
                    thisdit6Member.AnalyseFloorJoist(!mIsPostProcess, ref Msg);
                    decimal RigA;
                    decimal RigB;
                    decimal RigC;
                    if (Globals.CurrentJobElement.CurrentCountry == calsavikEnumCountry.Australia)
                    {
                        RigA = (decimal)(Math.Round(thisdit6Member.Results.LowestRigidityRatio, 1));
                        RigB = (decimal)(Math.Round(thisdit6Member.Results.LowestOH1RigRatio, 1));
                        RigC = (decimal)(Math.Round(thisdit6Member.Results.LowestOH2RigRatio, 1));
                    }
                    else
                    {
                        RigA = (decimal)(thisdit6Member.Results.LowestRigidityRatio);
                        RigB = (decimal)(thisdit6Member.Results.LowestOH1RigRatio);
                        RigC = (decimal)(thisdit6Member.Results.LowestOH2RigRatio);
                    }

                    MemberStatus.MemberPassed = true;
                    // Cantilever results are examined only when the main span passes, and only for
                    // cantilevers that exist.
                    if (RigA < VAL_ONE | (decimal)thisdit6Member.Results.LowestStrengthRatio < VAL_ONE)
                    {
                        // Not all ok
                        MemberStatus.MainSpanOk = false;
                    }
                    else
                    {
                        if (SpanSuppColl.CantileverALength > 0)
                        {
                            if (RigB < VAL_ONE | (decimal)thisdit6Member.Results.LowestOH1StrengthRatio < VAL_ONE)
                            {
                                MemberStatus.OH1Ok = false;
                            }
                        }
                        if (SpanSuppColl.CantileverBLength > 0)
                        {
                            if (RigC < VAL_ONE | (decimal)thisdit6Member.Results.LowestOH2StrengthRatio < VAL_ONE)
                            {
                                MemberStatus.OH2Ok = false;
                            }
                        }
                    }
                }
                // BearA and BearB hold the two bearing values that GetBearing returns for each
                // support. They are indexed by support number from 1, so index 0 stays unused.
                int[] BearA;
                int[] BearB;
                int i = 0;
                int k = 0;
                bool iok, ook;
                // given becomes true when any support fails bearing. GS lists the failing
                // supports. BS lists end supports, and CS lists the other supports, where the
                // first value exceeds the support length but the second does not.
                bool given = false;
                var GS =  string.Empty;
                var BS = "";
                var CS =  string.Empty;
                // The bearing check runs only while MemberPassed is true at this point.
                if (MemberStatus.MemberPassed)
                {
                    BearA = new int[SpanSuppColl.SupportCount + 1];
                    BearB = new int[SpanSuppColl.SupportCount + 1];
                    d = 0;
                   

                    //  Calculate the bearing requirements
                    for (int t = 1, loopTo2 = SpanSuppColl.SupportCount; t <= loopTo2; t++)
                    {
                        var pf = SpanSuppColl.Supports[t];
                        d += 1;
                        int h = i;
                        int cc = k;
                        // h and cc start from i and k, which stay 0 in this method, so each
                        // support's values come only from GetBearing.
                        thisdit6Member.Results.Reactions.GetBearing(d, ref h, ref cc);
                        BearA[d] += h;
                        BearB[d] += cc;
                    }


                    // Walks supports 1 to SupportCount and compares each bearing value with the
                    // length of that support's position.
                    for (d = 1; d < BearA.Length; d++)
                    {
                        var pf = SpanSuppColl.Supports[d];
                        iok = false;
                        ook = false;
                        // right and left halves of support
                        if (BearA[d] > (int)pf.Pos.Length)
                        {
                            iok = true;
                            if (BearB[d] > 0)
                            {
                                if (BearB[d] > pf.Pos.Length)
                                {
                                    ook = true;
                                }
                                else
                                {
                                    ook = false;
                                }
                            }
                        }

                        // A support fails when its first value exceeds its length and either no
                        // second value was returned or the second value also exceeds the length.
                        // Failed supports are named by letter: support d becomes the character d +
                        // 64, so 1 is A and 3 is C, and the letters are joined as "A, C".
                        if (BearB[d] <= 0 & iok == true || BearB[d] > 0 & ook == true & iok == true)
                        {
                            if (!string.IsNullOrEmpty(GS))
                            {
                                GS = GS + ", ";
                            }

                            GS = GS + ((char)(d + 64));
                            given = true;
                        }

                        // End supports (the first and last) go to BS unless the span list treats
                        // them as intermediate supports; all other supports go to CS.
                        if (BearA[d] > 0 & iok == true & !ook)
                        {
                            if (d == 1 | d == thisdit6Member.SpanSupportList.SupportCount)
                            {
                                if (thisdit6Member.SpanSupportList.IsIntermediateSupport(d))
                                {
                                    CS = CS + ((char)((int)d + 64)) + ",";
                                }
                                else
                                {
                                    BS = BS + ((char)((int)d + 64)) + ",";
                                }
                            }
                            else
                            {
                                CS = CS + ((char)((int)d + 64)) + ",";
                            }
                        }
                    }

                    // Drops the trailing comma and adds a prefix that differs for one or several
                    // supports: "A,C," becomes "s A,C" and "B," becomes " B". FinishJoistMember
                    // puts this text in place of %1 in the detail notes.
                    if (!string.IsNullOrEmpty(BS))
                    {
                        BS = BS.Substring(0, BS.Length - 1);
                        if (BS.Contains(","))
                        {
                            BS = "s " + BS;
                        }
                        else
                        {
                            BS = " " + BS;
                        }
                    }

                    if (!string.IsNullOrEmpty(CS))
                    {
                        CS = CS.Substring(0, CS.Length - 1);
                        if (CS.Contains(","))
                        {
                            CS = "s " + CS;
                        }
                        else
                        {
                            CS = " " + CS;
                        }
                    }
                }

                // Inadequate bearing ends the run without creating a member, so Member is returned
                // as null.
                if (given == true)
                {
                    Globals.MessageBox("The bearing at support/s " + GS + " is not adequate", "");
                }
                else
                {
                    // Builds the member from the analysed design. FinishJoistMember then adds
                    // installation and detail notes using the end and intermediate support lists.
                    Member = CreateJoistMember(thisdit6Member, mSpansSupportImage);
                    FinishJoistMember(ref Member, thisdit6Member, BS, CS);
                    // Web stiffener notes are worked out from the design's reactions and appended
                    // after the finishing notes.
                    foreach (Results.calsavikCS_InstallationNote xx in BearingNotes(Member.ScenarioDesign))
                    {
                        Member.ScenarioDesign.Results.Notes.Add(xx);
                    }
                    // Wall point loads trigger the flooring lay check, which may add an
                    // install-flooring note.
                    if (MemberStatus.MemberPassed && thisdit6Member.AllLoads.PointLoadWallColl.Count > 0)
                    {
                        ProcessPointLoads(Member);
                    }
                    
                    // Finds the first dead load case with either floor self-weight id. LCDL stays
                    // null when neither is present, and it is passed as is to the differential
                    // deflection check.
                    solsaFen.Matrix.calsavikLoadCaseBase LCDL = null;
                    foreach (solsaFen.Matrix.calsavikLoadCaseBase add in Member.ScenarioDesign.LoadCases())
                    {
                        if (add.LoadCaseId == calsavikEnumLoadCases.DLSW2Floor | add.LoadCaseId == calsavikEnumLoadCases.DLSW10Floor)
                        {
                            LCDL = add;
                            break;
                        }

                    }

                    // In post-process mode, a passing member is checked for differential
                    // deflection. It is added only if it still passes or the user accepts it. A
                    // member that had already failed is added without that check. Outside
                    // post-process mode the member is always added.
                    if (mIsPostProcess)
                    {
                        if (MemberStatus.MemberPassed)
                        {
                            await PostProcessDifferentialDeflectionCheck(Member, LCDL, MemberStatus);
                            if (MemberStatus.MemberPassed)
                            {
                                mViewModel.CalculatorMembers.Add(Member);
                            }

                        }
                        else
                        {
                            mViewModel.CalculatorMembers.Add(Member);
                        }
                    }
                    else
                    {
                        mViewModel.CalculatorMembers.Add(Member);
                    }
                  
                    // Notifies the view model once the member list has changed.
                    mViewModel.RefreshCalculatorMembers();
                  
                   
                }
               return Member;
            }
            catch (calsavikCS_Exception cnt)
            {
                // Both handlers report the exception with the method name and return null.
                Globals.HandleException(cnt, "RunJoistMatrix");
                return null;
            }
            catch (Exception csq)
            {
                Globals.HandleException(csq, "RunJoistMatrix");
                return null;
            }

        }


        /// <summary>
        /// Designs a bearer from the screen and returns the member. It returns null when the
        /// product is missing, minimum bearing fails, bearing requirements fail, or an exception is
        /// handled. It follows the joist steps without the outrigger, trimmer, reinforcement or
        /// differential deflection handling, and analyses with the Bearer use.
        /// </summary>
        public async Task<Members.calsavikCS_MemberCalculator> RunBearerMatrix()
        {
            try
            {
                var Red = Colors.Red;
                // Set to 1 on any failed rigidity or strength check. It only decides whether the
                // bearing check runs; if bearing is not flagged, the member is created either way.
                int bMemberFailed = default;

                var VAL_ONE = Convert.ToDecimal(1);
                await PopulateScreenInputs();
                calsavikCS_Product prod = ProductAndSection.Product;
                var Section = ProductAndSection.Section;
                if (!await ValidateBearingForProduct(prod))
                {
                    return null;
                }
                short d;
                var GTAAService = default(int);
                if (GLTAAClass == calsavikEnum_GLTAAServiceClass.Class_2_Forming_Cladding_Fitout)
                {
                    GTAAService = 3;
                }
                else
                {
                    GTAAService = 1;
                }
                int totlen = (int)(SpanSuppColl.TotalLengthSpansAndSupports);

                int numSections = ProductAndSection.NumSections;
                // Snow and wind classes come from the job's project values here.
                var Snowload = Globals.CurrentJobElement.CurrentJob.ProjectSnowClass; //CSnowLoadClass
                var WindLoad = Globals.CurrentJobElement.CurrentJob.ProjectWindClass; //CWindClass
                // Settings use the job's project country and region, while the Australia rounding
                // test below reads the current job element's country.
                Settings = new calsavikCS_Settings(Globals.CurrentJobElement.CurrentJob.ProjectCountry, Globals.CurrentJobElement.CurrentJob.ProjectRegion);
                Settings.GLTAAMode = GLDesignCriteria == calsavikEnum_GLTAAServiceabilityCriteria.GLTAA;
                Settings.GLTAAServiceClass = GTAAService;
                calsavikCS_ScenarioDesign  thisdit6Member = Globals.CurrentJobElement.CurrentAnalysis.CreateScenarioMember((decimal)totlen, ProductAndSection, 
                    Spacing, WindLoad, Snowload, Settings);
                thisdit6Member.ScreenMessageEvent += new calsavikCS_ScenarioDesign.MessageEvent(HandleScenarioMessage); 
                thisdit6Member.CeilingAttached = CeilingAttached;

                string Msg = null;

                if (prod.IsGlulam() && prod.PrecamberRadius > 0)
                {
                    Msg = "designIT will consider pre-camber in the determination of permanent load deflection in single span members.\nFor continuous span members designers/specifiers should account for pre-camber in detailing and specification";
                    await Globals.MessageBox("Calculator", Msg);
                }
                AddSpansAndLoads(ref thisdit6Member);
                // Analyses the design as a bearer; the lintel run makes the same call with the
                // Lintel use.
                thisdit6Member.AnalyseBearer(calsavikEnumUseAs.Bearer, ref Msg);
                decimal RigA;
                decimal RigB;
                decimal RigC;

                // As in the joist run, Australian jobs compare ratios rounded to one decimal, and
                // other jobs compare the raw values.
                if (Globals.CurrentJobElement.CurrentCountry == calsavikEnumCountry.Australia)
                {
                    RigA = (decimal)(Math.Round(thisdit6Member.Results.LowestRigidityRatio, 1));
                    RigB = (decimal)(Math.Round(thisdit6Member.Results.LowestOH1RigRatio, 1));
                    RigC = (decimal)(Math.Round(thisdit6Member.Results.LowestOH2RigRatio, 1));
                }
                else
                {
                    RigA = (decimal)(thisdit6Member.Results.LowestRigidityRatio);
                    RigB = (decimal)(thisdit6Member.Results.LowestOH1RigRatio);
                    RigC = (decimal)(thisdit6Member.Results.LowestOH2RigRatio);
                }


                // Strength ratios stay doubles here and are compared with 1 converted to double.
                if (RigA < VAL_ONE | thisdit6Member.Results.LowestStrengthRatio < Convert.ToDouble(VAL_ONE))
                {
                    // Not all ok
                    bMemberFailed = 1;
                }
                else
                {
                    if (SpanSuppColl.CantileverALength > 0)
                    {
                        if (RigB < VAL_ONE | thisdit6Member.Results.LowestOH1StrengthRatio < Convert.ToDouble(VAL_ONE))
                        {
                            bMemberFailed = 1;
                        }
                    }
                    if (SpanSuppColl.CantileverBLength > 0)
                    {
                        if (RigC < VAL_ONE | thisdit6Member.Results.LowestOH2StrengthRatio < Convert.ToDouble(VAL_ONE))
                        {
                            bMemberFailed = 1;
                        }
                    }
                }

                // Bearers use only the first bearing value of each support, held as longs.
                long[] BearA;
                long i = 0;
                long k = 0;
                bool given = false;
                var GS =  string.Empty;
                if (bMemberFailed != 1)
                {
                    BearA = new long[SpanSuppColl.SupportCount + 1];
                    d = 0;
                    // Makes one GetBearing call per support, in collection order, numbered from 1.
                    foreach (var pf in SpanSuppColl.SupportsZeroBased)
                    {
                        d += 1;
                        int h = (int)i;
                        int cc = (int)k;
                        thisdit6Member.Results.Reactions.GetBearing(d, ref h, ref cc);
                        BearA[d] += h;
                    }
                    // A support fails when its first bearing value exceeds the support's length.
                    // Failures are listed as letters such as "A, C".
                    for (d = 1; d < BearA.Length; d++)
                    {
                        var pf = SpanSuppColl.Supports[d];
                        // right and left halves of support
                        if (BearA[d] > pf.Length)
                        {
                            if (!string.IsNullOrEmpty(GS))
                            {
                                GS = GS + ", ";
                            }

                            GS = GS + ((char)(d + 64));
                            given = true;
                        }
                    }
                }
                solsaFen.Members.calsavikCS_MemberCalculator Member = null;
                if (given == true)
                {
                    await Globals.MessageBox("The bearing at support/s " + GS + " is not adequate", "");
                }
                else
                {
                   
                    // Builds the bearer member and adds lamination notes for multi-section
                    // products, then the web stiffener notes.
                    Member = CreateBearerMember(thisdit6Member,  mSpansSupportImage);
                    FinishBearerMember(ref Member, thisdit6Member);
                    
                    foreach (Results.calsavikCS_InstallationNote xx in BearingNotes(Member.ScenarioDesign))
                    {
                        Member.ScenarioDesign.Results.Notes.Add(xx);
                    }
                   
                    mViewModel.CalculatorMembers.Add(Member);
                }
                return Member;
            }
            catch (Exception csq)
            {
                // Any exception is reported, and the method falls through to return null.
                Globals.HandleException(csq, "RunBearerMatrix");
            }
            return null;
        }

        /// <summary>
        /// Designs a lintel in the same way as RunBearerMatrix. It analyses with the Lintel use and
        /// builds the member with the lintel input string and code "L".
        /// </summary>
        public async Task<Members.calsavikCS_MemberCalculator> RunLintelLowerMatrix()
        {
            try
            {
                
                var Red = Colors.Red;
                int bMemberFailed = default;

                var VAL_ONE = Convert.ToDecimal(1);
                await PopulateScreenInputs();
                calsavikCS_Product prod = ProductAndSection.Product;
                var Section = ProductAndSection.Section;
                // As in the other runs, a null product or a support below the minimum bearing ends
                // the run with null.
                if (!await ValidateBearingForProduct(prod))
                {
                    return null;
                }
                short d;
                var GTAAService = default(int);
                if (GLTAAClass == calsavikEnum_GLTAAServiceClass.Class_2_Forming_Cladding_Fitout)
                {
                    GTAAService = 3;
                }
                else
                {
                    GTAAService = 1;
                }
                int totlen = (int)(SpanSuppColl.TotalLengthSpansAndSupports);

                int numSections = ProductAndSection.NumSections;
                // Snow, wind, country and region come from the job's project values, as in the
                // bearer run.
                var Snowload = Globals.CurrentJobElement.CurrentJob.ProjectSnowClass; //CSnowLoadClass
                var WindLoad = Globals.CurrentJobElement.CurrentJob.ProjectWindClass; //CWindClass
                Settings = new calsavikCS_Settings(Globals.CurrentJobElement.CurrentJob.ProjectCountry, Globals.CurrentJobElement.CurrentJob.ProjectRegion);
                Settings.GLTAAMode = GLDesignCriteria == calsavikEnum_GLTAAServiceabilityCriteria.GLTAA;
                Settings.GLTAAServiceClass = GTAAService;
                calsavikCS_ScenarioDesign thisdit6Member = Globals.CurrentJobElement.CurrentAnalysis.CreateScenarioMember((decimal)totlen, ProductAndSection, 
                    Spacing, WindLoad, Snowload, Settings);
                thisdit6Member.ScreenMessageEvent += new calsavikCS_ScenarioDesign.MessageEvent(HandleScenarioMessage); 
                thisdit6Member.CeilingAttached = CeilingAttached;

                string Msg = null;

                if (prod.IsGlulam() && prod.PrecamberRadius > 0)
                {
                    Msg = "designIT will consider pre-camber in the determination of permanent load deflection in single span members.\nFor continuous span members designers/specifiers should account for pre-camber in detailing and specification";
                    await Globals.MessageBox("Calculator", Msg);
                }
                AddSpansAndLoads(ref thisdit6Member);
                // The Lintel use value is the one analysis difference from the bearer run.
                thisdit6Member.AnalyseBearer(calsavikEnumUseAs.Lintel, ref Msg);
                decimal RigA;
                decimal RigB;
                decimal RigC;

                if (Globals.CurrentJobElement.CurrentCountry == calsavikEnumCountry.Australia)
                {
                    RigA = (decimal)(Math.Round(thisdit6Member.Results.LowestRigidityRatio, 1));
                    RigB = (decimal)(Math.Round(thisdit6Member.Results.LowestOH1RigRatio, 1));
                    RigC = (decimal)(Math.Round(thisdit6Member.Results.LowestOH2RigRatio, 1));
                }
                else
                {
                    RigA = (decimal)(thisdit6Member.Results.LowestRigidityRatio);
                    RigB = (decimal)(thisdit6Member.Results.LowestOH1RigRatio);
                    RigC = (decimal)(thisdit6Member.Results.LowestOH2RigRatio);
                }

                if (RigA < VAL_ONE | thisdit6Member.Results.LowestStrengthRatio < Convert.ToDouble(VAL_ONE))
                {
                    // Not all ok
                    bMemberFailed = 1;
                }
                else
                {
                    if (SpanSuppColl.CantileverALength > 0)
                    {
                        if (RigB < VAL_ONE | thisdit6Member.Results.LowestOH1StrengthRatio < Convert.ToDouble(VAL_ONE))
                        {
                            bMemberFailed = 1;
                        }
                    }
                    if (SpanSuppColl.CantileverBLength > 0)
                    {
                        if (RigC < VAL_ONE | thisdit6Member.Results.LowestOH2StrengthRatio < Convert.ToDouble(VAL_ONE))
                        {
                            bMemberFailed = 1;
                        }
                    }
                }

                long[] BearA;
                long i = 0;
                long k = 0;
                bool given = false;
                var GS =  string.Empty;
                if (bMemberFailed != 1)
                {
                    // Bearing uses only the first value of each support, as for bearers.
                    BearA = new long[SpanSuppColl.SupportCount + 1];
                    d = 0;
                    foreach (var pf in SpanSuppColl.SupportsZeroBased)
                    {
                        d += 1;
                        int h = (int)i;
                        int cc = (int)k;
                        thisdit6Member.Results.Reactions.GetBearing(d, ref h, ref cc);
                        BearA[d] += h;
                    }
                    for (d = 1; d < BearA.Length; d++)
                    {
                        var pf = SpanSuppColl.Supports[d];
                        // right and left halves of support
                        if (BearA[d] > pf.Length)
                        {
                            if (!string.IsNullOrEmpty(GS))
                            {
                                GS = GS + ", ";
                            }

                            GS = GS + ((char)(d + 64));
                            given = true;
                        }
                    }
                }
                solsaFen.Members.calsavikCS_MemberCalculator Member = null;
                if (given == true)
                {
                    await Globals.MessageBox("The bearing at support/s " + GS + " is not adequate", "");
                }
                else
                {

                    // Lintel members get their description, input fields and code from
                    // CreateLintelLowerMember.
                    Member = CreateLintelLowerMember(thisdit6Member,  mSpansSupportImage);
                    FinishLintelLowerMember(ref Member, thisdit6Member);

                    foreach (Results.calsavikCS_InstallationNote xx in BearingNotes(Member.ScenarioDesign))
                    {
                        Member.ScenarioDesign.Results.Notes.Add(xx);
                    }

                    mViewModel.CalculatorMembers.Add(Member);
                }
                return Member;
            }
            catch (Exception csq)
            {
                Globals.HandleException(csq, "RunBearerMatrix");
                return null;
            }
        }
        /// <summary>
        /// Adds installation notes to a joist member based on cross-section, system, country and
        /// cantilever loading. DetailF6End and DetailF6Int are the prefixed support lists built in
        /// RunJoistMatrix; an empty string skips that detail note. Notes are either looked up by
        /// key in the analysis's note collection or created with fixed text.
        /// </summary>
        public void FinishJoistMember(ref Members.calsavikCS_MemberCalculator Member, calsavikCS_ScenarioDesign dit6, string DetailF6End, string DetailF6Int)
        {
            Results.calsavikCS_InstallationNote jn;
            bool TrimmerNote;
            bool InvertedF15 = false;
            calsavikOutrigger Oh = null;
            bool IntBlocked = false;

            // Solid sections get a blocking note when depth divided by breadth exceeds 4; for
            // example, 240 deep by 45 wide gives 5.33. Commercial floor systems also get the
            // commercial installation note.
            if (dit6.Product().CrossSection == calsavikEnumCrossSection.Solid)
            {
                if (dit6.Section().DepthDisplay / dit6.Section().BreadthDisplay > 4.0f)
                {
                    jn = new Results.calsavikCS_InstallationNote();
                    if (Globals.CurrentJobElement.CurrentSystem == calsavikEnumSystem.eSystemCF)
                    {
                        jn.ShortText = "Provide intermittent blocking along lines of support - refer Commercial Floors Guide for Installation";
                    }
                    else
                    {
                        jn.ShortText = "Provide intermittent blocking along lines of support - refer AS 1684";
                    }
                    Member.ScenarioDesign.Results.Notes.Add(jn);
                }
                if (Globals.CurrentJobElement.CurrentSystem == calsavikEnumSystem.eSystemCF)
                {
                    jn = Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("INSTALLATION_COMMERCIAL");
                    Member.ScenarioDesign.Results.Notes.Add(jn);

                }
               
            }
            else
            {
                // Non-solid sections always get one installation note. It is chosen by system
                // first, then by the product flag and country, and otherwise falls back to a
                // generic text.
                if (Globals.CurrentJobElement.CurrentSystem == calsavikEnumSystem.eSystemCF)
                {
                    jn = Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("INSTALLATION_COMMERCIAL");

                }
                else if (dit6.Product().IsCALSAVIKProduct)
                {
                    if (Globals.CurrentJobElement.CurrentCountry == calsavikEnumCountry.NewZealand)
                    {
                        jn = Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("HYJOIST_INSTALLATIONNZ");
                    }
                    else
                    {
                        jn = Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("HYJOIST_INSTALLATION");
                    }


                }
                else
                {
                    jn = new Results.calsavikCS_InstallationNote();
                    jn.ShortText = "Install in accordance with manufacturers details";
                }
                Member.ScenarioDesign.Results.Notes.Add(jn);
                if (!string.IsNullOrEmpty(DetailF6End))
                {
                    jn = Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILF6_END");
                    // Puts the support list in place of %1 in the looked-up note's text.
                    jn.ShortText = jn.ShortText.Replace("%1", DetailF6End);
                    Member.ScenarioDesign.Results.Notes.Add(jn);
                }
                if (!string.IsNullOrEmpty(DetailF6Int))
                {
                    jn = Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILF6_INT");
                    jn.ShortText = jn.ShortText.Replace("%1", DetailF6Int);
                    Member.ScenarioDesign.Results.Notes.Add(jn);
                }
            }
            // TrimmerNote marks any wall load on a cantilever, shown by a negative span number.
            // Trimming marks a wall load on cantilever -1 or -2 whose start lies within 45 of
            // either end of the total length.
            TrimmerNote = false;
            bool Trimming = false;
            bool ContinuousTrimming = false;
            // All trimmer and cantilever notes below apply only when the design has a cantilever.
            if (dit6.CantileverALength() > 0 | dit6.CantileverBLength() > 0)
            {
                foreach (Loads.calsavikPointLoad_Wall wal in dit6.AllLoads.PointLoadWallColl)
                {
                    if (wal.SpanNo < 0)
                    {
                        TrimmerNote = true;
                        if (wal.SpanNo == -1 | wal.SpanNo == -2)
                        {
                            if (wal.Position.StartPos <= 45 | wal.Position.StartPos >= dit6.TotalLength - 45)
                            {
                                Trimming = true;
                            }
                            else
                            {
                                ContinuousTrimming = true;
                            }
                        }
                    }
                }

                // I-beams without an end wall on a cantilever get outrigger notes. The cantilever
                // A outrigger is preferred over B, its positioning picks the detail note, and a
                // trimmer note follows. With no outrigger, a commercial or standard detail note is
                // used instead.
                if (dit6.Product().CrossSection == calsavikEnumCrossSection.IBeam && ! Trimming)
                {
                    if (dit6.CantileverAOutrigger() != null | dit6.CantileverBOutrigger() != null)
                    {
                        if (dit6.CantileverAOutrigger() != null)
                        {
                            Oh = dit6.CantileverAOutrigger();
                        }
                        else if (dit6.CantileverBOutrigger() != null)
                        {
                            Oh = dit6.CantileverBOutrigger();
                        }
                    }
                    if (Oh != null)
                    {
                        if (Oh.Positioning == calsavikOutrigger.ePositioning.Adjacent)
                        {
                            jn = Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILF11");
                            
                        }
                        else
                        {
                            jn = Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("BALCCANT");
                        }
                        Member.ScenarioDesign.Results.Notes.Add(jn);

                        jn = new Results.calsavikCS_InstallationNote();
                        jn.ShortText = "Install trimmer of same size and stress grade as outriggers to cantilevered ends of outriggers";
                        Member.ScenarioDesign.Results.Notes.Add(jn);
                    }
                    else
                    {
                        if (Globals.CurrentJobElement.CurrentSystem == calsavikEnumSystem.eSystemCF)
                        {
                            Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILF13a"));
                        }
                        else
                        {
                            Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILF13"));
                        }
                    }
                }

                // Operator precedence reads this as Solid && (A > 0 | B > 0). Solid joists get the
                // trimmer note unless a cantilever wall load sits within 45 of either end.
                if (dit6.Product().CrossSection == calsavikEnumCrossSection.Solid && dit6.CantileverALength() > 0 | dit6.CantileverBLength() > 0)
                {
                    Trimming = true;
                    foreach (Loads.calsavikPointLoad_Wall p in dit6.AllLoads.PointLoadWallColl)
                    {
                        if (p.SpanNo < 0)
                        {
                            if (p.SpanNo == -1 | p.SpanNo == -2)
                            {
                                if (p.Position.StartPos <= 45 | p.Position.StartPos >= dit6.TotalLength - 45)
                                {
                                    Trimming = false;
                                }
                            }
                        }
                    }
                    if (Trimming)
                    {
                        jn = new Results.calsavikCS_InstallationNote();
                        if (Globals.CurrentJobElement.CurrentJob.WhichSystem == calsavikEnumSystem.eSystemCF)
                        {
                            jn.ShortText = "Install trimmer of same size and stress grade as joists to ends of cantilevered joists";
                        }
                        else
                        {
                            jn.ShortText = "Install trimmer of same size and stress grade as joists to ends of cantilevered joists";
                        }
                        Member.ScenarioDesign.Results.Notes.Add(jn);
                    }
                }


                // For I-beams with cantilever walls, the wall texts are gathered per cantilever. A
                // loaded cantilever longer than the section depth needs the inverted detail notes,
                // and a shorter one needs the blocking detail.
                if (dit6.Product().CrossSection == calsavikEnumCrossSection.IBeam)
                {
                    string PL1 = null;
                    string PL2 = null;
                    string sMainEntry = null;
                    if (TrimmerNote)
                    {
                        foreach (Loads.calsavikPointLoad_Wall PL in dit6.AllLoads.PointLoadWallColl)
                        {
                            if (PL.SpanNo == -1)
                            {
                                if (!string.IsNullOrEmpty(PL1))
                                {
                                    PL1 = PL1 + ", ";
                                }

                                PL1 = PL1 + PL.Text;
                            }
                            else if (PL.SpanNo == -2)
                            {
                                if (!string.IsNullOrEmpty(PL2))
                                {
                                    PL2 = PL2 + ", ";
                                }

                                PL2 = PL2 + PL.Text;
                            }
                        }
                        if (!string.IsNullOrEmpty(PL1))
                        {
                            sMainEntry = PL1;
                        }

                        if (!string.IsNullOrEmpty(PL2))
                        {
                            if (!string.IsNullOrEmpty(sMainEntry))
                            {
                                sMainEntry = sMainEntry + ", ";
                            }

                            sMainEntry = sMainEntry + PL2;
                        }
                        if (!string.IsNullOrEmpty(PL1))
                        {
                            if (dit6.Section().DepthDisplay < (float)dit6.CantileverALength())
                            {
                                InvertedF15 = true;
                            }
                            else
                            {
                                IntBlocked = true;
                            }
                        }

                        if (!string.IsNullOrEmpty(PL2))
                        {
                            if (dit6.Section().DepthDisplay < (float)dit6.CantileverBLength())
                            {
                                InvertedF15 = true;
                            }
                            else
                            {
                                IntBlocked = true;
                            }
                        }

                        if (IntBlocked)
                        {
                            Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILF14"));
                        }
                        if (InvertedF15)
                        {
                            Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILF15_15A"));

                            Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILF16"));
                        }
                        // When both cantilevers have reinforcement level 1, or both have level 2,
                        // one shared note is added and the method returns. Otherwise each loaded
                        // cantilever with reinforcement gets its own note for its level.
                        if (!(dit6.CantileverA().ReinforcementCounter == 0 & dit6.CantileverB().ReinforcementCounter == 0))
                        {
                            if (dit6.CantileverA().ReinforcementCounter == 1 & dit6.CantileverB().ReinforcementCounter == 1)
                            {
                                Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILF21"));
                                return;
                            }
                            else if (dit6.CantileverA().ReinforcementCounter == 2 & dit6.CantileverB().ReinforcementCounter == 2)
                            {
                                Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILF22"));
                                return;
                            }
                            else
                            {
                                if (dit6.CantileverALength() > 0 & !string.IsNullOrEmpty(PL1))
                                {
                                    if (dit6.CantileverA().ReinforcementCounter != 0)
                                    {
                                        if (dit6.CantileverA().ReinforcementCounter == 1)
                                        {
                                            Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILF21"));
                                        }
                                        else if (dit6.CantileverA().ReinforcementCounter == 2)
                                        {
                                            Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILF22"));
                                        }
                                    }
                                }
                                if (dit6.CantileverBLength() > 0 & !string.IsNullOrEmpty(PL2))
                                {
                                    if (dit6.CantileverB().ReinforcementCounter != 0)
                                    {
                                        if (dit6.CantileverB().ReinforcementCounter == 1)
                                        {
                                            Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILF21"));
                                            return;
                                        }
                                        else if (dit6.CantileverB().ReinforcementCounter == 2)
                                        {
                                            Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILF22"));
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (dit6.Product().CrossSection == calsavikEnumCrossSection.Solid & TrimmerNote & !(Globals.CurrentJobElement.CurrentJob.WhichSystem == calsavikEnumSystem.eSystemCF))
                {
                    // Solid joists outside commercial floors that have a cantilever wall load get
                    // DETAILH13. Solid commercial joists without one get DETAILH13a. Other
                    // combinations add nothing here.
                    Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILH13"));
                }
                else if (dit6.Product().CrossSection == calsavikEnumCrossSection.Solid & TrimmerNote == false & Globals.CurrentJobElement.CurrentJob.WhichSystem == calsavikEnumSystem.eSystemCF)
                {
                    Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILH13a"));
                }
            }
        }

        /// <summary>
        /// Adds a lamination note based on the section count. Two sections get DETAILH1, three get
        /// DETAILH2, more than three get a fixed vertical lamination note, and a single section
        /// gets none.
        /// </summary>
        public void FinishLintelLowerMember(ref Members.calsavikCS_MemberCalculator Member, calsavikCS_ScenarioDesign dit6)
        {
            Results.calsavikCS_InstallationNote jn;

            if (Member.ScenarioDesign.ProductAndSection.NumSections == 2)
            {
                Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILH1"));
            }
            else if (Member.ScenarioDesign.ProductAndSection.NumSections == 3)
            {
                Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILH2"));
            }
            else if (Member.ScenarioDesign.ProductAndSection.NumSections > 3)
            {
                jn = new Results.calsavikCS_InstallationNote("Vertical lamination required - refer CALSAVIK");
                Member.ScenarioDesign.Results.Notes.Add(jn);
            }
        }
        /// <summary>
        /// Adds the same section-count notes as FinishLintelLowerMember, here for bearers.
        /// </summary>
        public void FinishBearerMember(ref Members.calsavikCS_MemberCalculator Member, calsavikCS_ScenarioDesign dit6)
        {
            Results.calsavikCS_InstallationNote jn;

            if (Member.ScenarioDesign.ProductAndSection.NumSections == 2)
            {
                Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILH1"));
            }
            else if (Member.ScenarioDesign.ProductAndSection.NumSections == 3)
            {
                Member.ScenarioDesign.Results.Notes.Add(Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote("DETAILH2"));
            }
            else if (Member.ScenarioDesign.ProductAndSection.NumSections > 3)
            {
                jn = new Results.calsavikCS_InstallationNote("Vertical lamination required - refer CALSAVIK");
                Member.ScenarioDesign.Results.Notes.Add(jn);
            }
        }
        /// <summary>
        /// Reads product, section, section count, spacing and ceiling option from the screen's
        /// input fields into ProductAndSection, Spacing and CeilingAttached. Missing fields leave
        /// the defaults: one section, spacing 0 and no ceiling. The section lookup and the
        /// cross-section test both use the product found here.
        /// </summary>
        private async Task PopulateScreenInputs()
        {
            calsavikCS_Product prod = null;
            calsavikCS_Section sect = null;
            // Fields are looked up by key. A null field or empty value skips that input and keeps
            // its default.
            galriTia.calsavikSCR_InputField radioField = mViewModel.ScreenObj.FindInputField("PRODUCT_CMB", false);
            if (radioField != null && !string.IsNullOrEmpty(radioField.Value))
            {
                    // The field value may be either a product id or a description.
                    prod = Globals.CurrentJobElement.CurrentAnalysis.ProductCollection.ItemByIDorDescription(radioField.Value, true, false);
            }

            galriTia.calsavikSCR_InputField sectionNumberRADIO = mViewModel.ScreenObj.FindInputField("SECTION_CMB", false);
            if (sectionNumberRADIO != null && !string.IsNullOrEmpty(sectionNumberRADIO.Value))
            {
                sect = prod.GetSection(sectionNumberRADIO.Value);
            }
            int numSects = 1;

            radioField = mViewModel.ScreenObj.FindInputField("NUM_SECTIONS", false);
            if (radioField != null)
            {
                              // A failed parse also gives 0, so any unreadable or zero count
                              // becomes 1 section.
                              int.TryParse(radioField.Value, out numSects);
                             if (numSects == 0)
                              {
                                  numSects = 1;
                              }
            }
           // Replaces ProductAndSection on every call, so later steps see the current screen
           // choice.
           ProductAndSection = new calsavikCS_ProductAndSection(Globals.CurrentJobElement.CurrentCountry, Globals.CurrentJobElement.CurrentRegion, numSects, prod, sect);
            int spacingnum = 0;
            radioField = mViewModel.ScreenObj.FindInputField("JOIST_SPACING", false);
            if (radioField != null && !string.IsNullOrEmpty(radioField.Value))
            {
                int.TryParse(radioField.Value.ToString(), out spacingnum);
            }
            Spacing = spacingnum;

            radioField = mViewModel.ScreenObj.FindInputField("CEILING_ATTACHED_CHK", false);
            if (radioField != null && !string.IsNullOrEmpty(radioField.Value))
            {
                // Any casing of "true" counts as attached.
                CeilingAttached = radioField.Value.ToLower() == "true";
            }
            else
            {
                CeilingAttached = false; 
            }
              

            
            // Multi-section I-beams show an advisory and the run then continues; the answer is not
            // checked.
            if (prod.CrossSection == calsavikEnumCrossSection.IBeam & numSects > 1)
            {
              await  Globals.AskQuestion("Double hyJOIST sections should only be considered/specified where the load is applied/shared over both joists.  Where beams are loaded from the side only single hyJOIST or solid LVL sections should be considered", "Ok", "", "double_hyjoist.png");
            }
        }
        /// <summary>
        /// Assigns cloned loads and span list from the view model to the design, then finishes
        /// point load placement against the design's span list. On an exception it reports and
        /// returns false.
        /// </summary>
        private bool AddSpansAndLoads(ref calsavikCS_ScenarioDesign dit6)
        {
            try
            {
                dit6.AllLoads = mViewModel.AllLoads.Clone();
                dit6.SpanSupportList = SpanSuppColl.Clone();
                dit6.AllLoads.FinishPointLoad(dit6.SpanSupportList);
                return true;
            }
            catch (Exception cs)
            {
                Globals.HandleException(cs, "AddSpansAndLoads");
                return false;
            }


        }
        /// <summary>
        /// Builds the lintel member record: a description chosen by load type, the lintel input
        /// string, code "L" and the lintel screen name, then the design inputs. Returns null after
        /// reporting an exception.
        /// </summary>
        public Members.calsavikCS_MemberCalculator CreateLintelLowerMember(calsavikCS_ScenarioDesign design, byte[] SpanImage)
        {
            
            int i;
            string[] spans;
            string sInputFields = null;
            string memberDesc = null;
            bool bFloorPointLoad= false;
            bool bWallLoad = false;
             // Roof concentrated loads and wall loads set the flags. When a roof UDL is present,
             // wall loads with positive RLW and positive RLW UDLs also count as floor point loads.
             if (design.AllLoads.PointLoadRoofConcentratedColl.Count > 0)
            {
                bFloorPointLoad = true;
            }
            if (design.AllLoads.PointLoadWallColl.Count > 0)
            {
                bWallLoad = true;
            }

            try
            {
                spans = new string[this.SpanSuppColl.SpanCount + 1];
                int loopTo = this.SpanSuppColl.SpanCount;
                for (i = 1; i <= loopTo; i++)
                {
                    spans[i] = this.SpanSuppColl.Spans[i].ToString();
                }
                if (design.AllLoads.IncludesRoofUDL())
                {
                    foreach (solsaFen.calsavikLoads.calsavikPointLoad_Wall ptl in design.AllLoads.PointLoadWallColl)
                    {
                        if (ptl.RLW > 0)
                        {
                            bFloorPointLoad = true;
                        }
                    }
                    foreach (solsaFen.calsavikLoads.calsavikRLWLoadUDL udl in design.AllLoads.RLWLoadUDLColl)
                    {
                        if (udl.Value > 0d)
                        {
                            bFloorPointLoad = true;
                        }
                    }
                }

                // With neither flag set, the description says floor loads only; any flag selects
                // the load-bearing-wall description.
                if (!bFloorPointLoad & !bWallLoad)
                {
                    memberDesc = "Lintel supporting floor loads only.";
                }
                else if (bFloorPointLoad | bWallLoad)
                {
                    memberDesc = "Lintel supporting single or upper storey load  bearing walls.";

                }

                sInputFields = GetLintelLowerInputFields(design);
                solsaFen.Members.calsavikCS_MemberCalculator calc = CreateMemberStart(design, "L", memberDesc, calsavikEnumScreenNames.LintelLowerCalc, sInputFields);
                AddCalculatorDesignInputs(ref calc, SpanImage);

                return calc;
            }
            catch (Exception csq)
            {
                Globals.HandleException(csq, "CreateLintelLowerMember");
                return null;
            }
        }
        /// <summary>
        /// Builds the bearer member record in the same way as the lintel one, with bearer
        /// descriptions, the bearer input string, code "B" and the bearer screen name.
        /// </summary>
        public Members.calsavikCS_MemberCalculator CreateBearerMember(calsavikCS_ScenarioDesign design, byte[] SpanImage)
        {
            
            int i;
            string[] spans;
            string sInputFields = null;
            string memberDesc = null;
            bool bFloorPointLoad = false;
            bool bWallLoad = false;
            if (design.AllLoads.PointLoadRoofConcentratedColl.Count > 0)
            {
                bFloorPointLoad = true;
            }
            if (design.AllLoads.PointLoadWallColl.Count > 0)
            {
                bWallLoad = true;
            }

            try
            {
                spans = new string[this.SpanSuppColl.SpanCount + 1];
                int loopTo = this.SpanSuppColl.SpanCount;
                for (i = 1; i <= loopTo; i++)
                {
                    spans[i] = this.SpanSuppColl.Spans[i].ToString();
                }
                if (design.AllLoads.IncludesRoofUDL())
                {
                    foreach (solsaFen.calsavikLoads.calsavikPointLoad_Wall ptl in design.AllLoads.PointLoadWallColl)
                    {
                        if (ptl.RLW > 0)
                        {
                            bFloorPointLoad = true;
                        }
                    }
                    foreach (solsaFen.calsavikLoads.calsavikRLWLoadUDL udl in design.AllLoads.RLWLoadUDLColl)
                    {
                        if (udl.Value > 0d)
                        {
                            bFloorPointLoad = true;
                        }
                    }
                }

                // The same two flags choose between the floor-only and load-bearing-wall
                // descriptions.
                if (!bFloorPointLoad & !bWallLoad)
                {
                    memberDesc = "Bearer supporting floor loads only.";
                }
                else if (bFloorPointLoad | bWallLoad)
                {
                    memberDesc = "Bearer supporting single or upper storey load  bearing walls.";

                }

                sInputFields = GetBearerInputFields(design);
                var calc = CreateMemberStart(design, "B", memberDesc, calsavikEnumScreenNames.BearerCalc, sInputFields);
                AddCalculatorDesignInputs(ref calc, SpanImage);

                return calc;
            }
            catch (Exception csq)
            {
                Globals.HandleException(csq, "CreateBearerMember");
                return null;
            }
        }
        /// <summary>
        /// Builds the joist member with code "FJ". In post-process mode the description names
        /// parallel and/or perpendicular walls from the load lists; otherwise it only says whether
        /// any wall point load exists. Commercial floor systems set the flooring specification
        /// before the design inputs are added, so it is included as a design input.
        /// </summary>
        public Members.calsavikCS_MemberCalculator CreateJoistMember(calsavikCS_ScenarioDesign design,  byte[] SpanImage, byte[] WebHoleImage = null, bool IsPostProcess=false)
        {
            
            string memDesc = "";
            bool bFloorPointLoad = false;
            bool bWallLoad = false;
            // IsPostProcess defaults to false; RunJoistMatrix calls without it, so the simpler
            // description is used there.
            if (IsPostProcess)
            {
                if (design.AllLoads.PointLoadRoofConcentratedColl.Count > 0)
                {
                    bFloorPointLoad = true;
                }
                if (design.AllLoads.PointLoadWallColl.Count > 0)
                {
                    bWallLoad = true;
                }

                foreach (solsaFen.calsavikLoads.calsavikRLWLoadUDL udl in design.AllLoads.RLWLoadUDLColl)
                {
                    if (udl.Value > 0d)
                    {
                        bFloorPointLoad = true;
                    }
                }
                if (design.AllLoads.IncludesRoofUDL())
                {
                    bFloorPointLoad = true;
                }

                // Two flags give four descriptions: none, floor point loads only (parallel walls),
                // wall loads only (perpendicular walls), or both.
                if (!bFloorPointLoad & !bWallLoad)
                {
                    memDesc = "supporting floor loads only.";
                }
                else if (bFloorPointLoad & !bWallLoad)
                {
                    memDesc = "supporting single or upper storey parallel loads bearing walls.";
                }
                else if (bWallLoad & !bFloorPointLoad)
                {
                    memDesc = "supporting single or upper storey perpendicular load bearing walls.";
                }
                else if (bFloorPointLoad & bWallLoad)
                {
                    memDesc = "supporting single or upper storey perpendicular and parallel load bearing walls.";
                }
            }
            else
            {
                if (design.AllLoads.PointLoadWallColl.Count == 0)
                {
                    memDesc = "Floor joists supporting floor loads only";
                }
                else
                {
                    memDesc = "Floor joists supporting offset load bearing wall/s";
                }
            }

            calsavikOutrigger CantOutrigger = null;

            if (design.CantileverAOutrigger() != null | design.CantileverBOutrigger() != null)
            {
                if (design.CantileverAOutrigger() != null)
                {
                    CantOutrigger = design.CantileverAOutrigger();
                }
                else if (design.CantileverBOutrigger() != null)
                {
                    CantOutrigger = design.CantileverBOutrigger();
                }
            }

            string outrigger = null;
            if (CantOutrigger != null)
            {
                outrigger = "Outrigger cantilever ";
                if (CantOutrigger.ProdSect.NumSections > 1)
                {
                    outrigger = outrigger + CantOutrigger.ProdSect.NumSections.ToString() + "/";
                }
                outrigger = outrigger + CantOutrigger.ProdSect.Section.DepthDisplay.ToString() + " x "
                    + CantOutrigger.ProdSect.Section.BreadthDisplay.ToString() + " " + CantOutrigger.ProdSect.Product.ProductDescription;
            }
            string sInputFields = null;
            sInputFields = GetFJInputFields(design);
            Members.calsavikCS_MemberCalculator calc = CreateMemberStart(design, "FJ", memDesc, calsavikEnumScreenNames.JoistCalculator, sInputFields);
            // Must come before AddCalculatorDesignInputs, which adds MINIMUM_FLOORING only when
            // this text is not empty.
            if (mViewModel.WhichSystem == calsavikEnumSystem.eSystemCF)
            {
                calc.FlooringSpecification = mViewModel.mCommercialFlooring.ToString();
            }
             AddCalculatorDesignInputs(ref calc, SpanImage);
            return calc;
        }

     
        /// <summary>
        /// Appends design inputs in order: the snow zone when the current snow class has one, an
        /// image input holding the span drawing, and the flooring specification when it is set.
        /// </summary>
        public void AddCalculatorDesignInputs(ref Members.calsavikCS_MemberCalculator member, byte[] SpanImage)
        {
            Engineering_Simple.calsavikCS_DesignInput di;

            if (Globals.CurrentJobElement.CurrentSnowClass != null)
            {
                if (!string.IsNullOrEmpty(Globals.CurrentJobElement.CurrentSnowClass.SnowZone))
                {
                    di = new Engineering_Simple.calsavikCS_DesignInput();
                    di.FieldName = "SNOWZONE";
                    di.FieldValue = Globals.CurrentJobElement.CurrentSnowClass.SnowZone;
                    member.DesignInputs.Add(di);
                }
            }
      
      
            // The image input is added without a field name or value, only the image.
            di = new Engineering_Simple.calsavikCS_DesignInput();
            Members.calsavikCS_Image Spans = new Members.calsavikCS_Image();
            Spans.ImageBytes = SpanImage;

            di.Images.Add(Spans);                
            member.DesignInputs.Add(di);

            if (!string.IsNullOrEmpty(member.FlooringSpecification))
            {
                di = new Engineering_Simple.calsavikCS_DesignInput();
                di.FieldName = "MINIMUM_FLOORING";
                di.FieldValue = member.FlooringSpecification;
                member.DesignInputs.Add(di);
            }
        }

        
        /// <summary>
        /// Creates the member calculator for the design with the current time and the design's
        /// settings. It then stores the input fields, code and title, and adds the SUFFIX, span,
        /// spacing and ceiling design inputs.
        /// </summary>
        public Members.calsavikCS_MemberCalculator CreateMemberStart(calsavikCS_ScenarioDesign dit6, string sCode, string sTitle, calsavikEnumScreenNames sCalcName, string sInputFields)
        {

            var member = new Members.calsavikCS_MemberCalculator(sCalcName,
                   Globals.CurrentJobElement.CurrentCountry, Globals.CurrentJobElement.CurrentRegion,
                   dit6, DateTime.Now, dit6.Settings);
            member.InputFields = sInputFields;
            member.MemberCode = sCode;
            member.MemberDescription = sTitle;
            string OhandSpan;
            if (SpanSuppColl.CantileverALength > 0)
            {
                OhandSpan = (System.Convert.ToDecimal(SpanSuppColl.CantileverALength) / 1000).ToString("###0.00") + " m cantilever, ";
            }
            else
            {
                OhandSpan = "";
            }


            OhandSpan = OhandSpan + (System.Convert.ToDecimal(SpanSuppColl.Spans[1].Pos.Length) / 1000).ToString("####0.0") + " m";
            Members.calsavikCS_DesignCertFieldData DesignCertFieldDataValu;

            if (SpanSuppColl.SpanCount > 1)
            {
                for (int spnCount = 2, loopTo1 = SpanSuppColl.SpanCount; spnCount <= loopTo1; spnCount++)
                {
                    OhandSpan = OhandSpan + ", " + (System.Convert.ToDecimal(SpanSuppColl.Spans[spnCount].Pos.Length) / 1000).ToString("####0.0") + " m";
                }
                OhandSpan = OhandSpan + " - continuous ";
            }
            else
            {
                OhandSpan = OhandSpan + " - single ";
            }
            if (SpanSuppColl.CantileverBLength > 0)
            {
                string ovhg2ft;
                ovhg2ft = (System.Convert.ToDecimal(SpanSuppColl.CantileverBLength) / 1000).ToString("###0.00");
                OhandSpan = OhandSpan + "plus " + ovhg2ft + " m cantilever";
            }

            member.DesignInputs.Add(new Engineering_Simple.calsavikCS_DesignInput("SUFFIX", sCode));

            // The span input refers readers to the drawing rather than listing lengths.
            DesignCertFieldDataValu = new Members.calsavikCS_DesignCertFieldData("", "", "", true, "");
            member.DesignInputs.Add(new Engineering_Simple.calsavikCS_DesignInput("Span/s", "See drawing under Loading & support", DesignCertFieldDataValu));
            // Spacing is recorded only when positive. It is also written to the scenario design's
            // Spacing, which the differential deflection limit divides by 150.
            if (Spacing > 0)
            {
                DesignCertFieldDataValu = new Members.calsavikCS_DesignCertFieldData("Spacing", "[0] mm c/c", "Spacing", false, "");
                member.DesignInputs.Add(new Engineering_Simple.calsavikCS_DesignInput("Spacing", Spacing.ToString(), DesignCertFieldDataValu));
                member.ScenarioDesign.Spacing = Spacing;

            }

            // The lateral restraint input is added only when the ceiling is attached.
            if (CeilingAttached)
            {
                member.DesignInputs.Add(new Engineering_Simple.calsavikCS_DesignInput("Lateral restraint condition", "Bottom edge restrained by ceiling / ceiling battens at 600 crs max."));

            }

            return member;

        }
        /// <summary>
        /// Encodes the joist inputs as one string: a calculator tag, then key/value pairs where the
        /// character ü separates key from value and þ separates pairs. Loads come from the view
        /// model's lists, not the design's clones. GLTAA and serviceability are written as fixed
        /// values. Returns an empty string after reporting an exception.
        /// </summary>
        private string GetFJInputFields(calsavikCS_ScenarioDesign design)
        {
            try
            {
                // GLTAA is always written as the text "00", whatever GLDesignCriteria holds.
                string sGLTAA ="00";
                string sInputFields = "FJCALCþOHü" + SpanSuppColl.GetOHString() + "þSPANü" + SpanSuppColl.GetSpanString()+ "þBEARINGSü" + 
                    SpanSuppColl.GetBearingString() + "þLIVELOADü"+ mViewModel.AllLoads.GetLiveLoadString() + "þDEADLOADü"
                    + mViewModel.AllLoads.GetDeadLoadString() +"þWALLSü" + mViewModel.AllLoads.GetWallString() +  "þROOFLOADü" 
                    + mViewModel.AllLoads.GetRoofLoadString() + "þROOFAREAü" 
                    + mViewModel.AllLoads.GetRoofConcentratedString() + "þFLOORAREAü" + mViewModel.AllLoads.GetFloorConcentratedString() 
                    + "þSPACINGü" + design.Spacing.ToString() + "þPRODUCTü" + design.ProductAndSection.Product.ProductId 
                    + "þMEMBERü" + design.ProductAndSection.Section.Id + "þSERVICABILITYü0" + "þCEILATTACHEDü" + CeilingAttached.ToString() + 
                    "þGLTAAü" + sGLTAA;
                // Commercial floor systems append the flooring inputs as a final pair.
                if(mViewModel.WhichSystem == calsavikEnumSystem.eSystemCF)
                {
                    sInputFields = sInputFields + "þFLOORINGü" + mViewModel.mCommercialFlooring.GetInputFields();
                }
                return sInputFields;
            }
            catch (Exception csq)
            {
                Globals.HandleException(csq, "GetFJInputFields");
                return "";
            }
        }

      
        private Results.calsavikCS_InstallationNote GetGenericNote(string sNote)
        {
            Results.calsavikCS_InstallationNote jn;
            Results.calsavikCS_InstallationNote ret;
            string key;
            string id;
            char param = Convert.ToChar("%");
            if (sNote.IndexOf("%") > 0)
            {
                key = Convert.ToString(sNote.Split(param)[0]);
                id = Convert.ToString(sNote.Split(param)[1]);
                jn = Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote(key);

                ret = new Results.calsavikCS_InstallationNote();
               
               ret.ImageName = jn.ImageName;
                ret.SubNotes = jn.SubNotes;
                ret.ImageName = jn.ImageName;
                ret.Product = jn.Product;
                ret.ShortText = jn.ShortText;
                ret.NoteID = sNote;
                if (id != "")
                {
                    ret.ShortText = ret.ShortText.Replace("%1%", id);
                }

                return ret;
            }
            key = sNote;
            jn = Globals.CurrentJobElement.CurrentAnalysis.AllInstallationNotes.GetNote(key);
            if (jn == null)
            {
                jn = new Results.calsavikCS_InstallationNote();
                jn.ShortText = sNote;
            }

            return jn;
        }
        /// <summary>
        /// Checks support bearing against the design's reactions. It returns true when every
        /// support is adequate; otherwise it sets Msg to a message listing the failing supports by
        /// letter and returns false. A support fails when its first value exceeds its length,
        /// unless a positive second value fits within that length.
        /// </summary>
        public bool CheckBearing(calsavikCS_ScenarioDesign design, ref string Msg)
        {
            // Arrays are indexed by support number from 1; index 0 is unused.
            int[] BearA = new int[SpanSuppColl.SupportCount + 1];
            int[] BearB = new int[SpanSuppColl.SupportCount + 1];

            // Calculate the bearing requirements

            int i = 0, k = 0;
            // i and k are passed by reference and reused across supports rather than being reset
            // for each one.
            for (int t = 1, loopTo = SpanSuppColl.SupportCount; t <= loopTo; t++)
            {
              design.Results.Reactions.GetBearing(t, ref i, ref k);
                BearA[t] += i;
                BearB[t] += k;
            }


            bool OkToDisplayNote;
            string GS = "";
            bool given = false;
            for (int d = 1, loopTo1 = SpanSuppColl.SupportCount; d <= loopTo1; d++)
            {
                OkToDisplayNote = false;
                //right and left halves of support
                if (BearA[d] > SpanSuppColl.Supports[d].Length)
                {
                    OkToDisplayNote = true;
                    if (BearB[d] > 0)
                    {
                        if (BearB[d] > SpanSuppColl.Supports[d].Length)
                        {
                            OkToDisplayNote = true;
                        }
                        else
                        {
                            OkToDisplayNote = false;
                        }
                    }
                }
                if (OkToDisplayNote)
                {
                    if (GS != "")
                    {
                        GS = GS + ", ";
                    }
                    GS = GS + (char)(d + 64);
                    given = true;
                }
            }
            // Msg is written only on failure, so callers see their own value when every support
            // passes.
            if (given)
            {
                Msg = "The bearing at support/s " + GS + " is not adequate";
            }
            return given == false;
        }
        /// <summary>
        /// Returns at most one installation note, naming the supports that need web stiffeners. For
        /// each support it takes the largest Br and WB over all load case reactions. It lists the
        /// support when the support length is below that Br and the WB is positive and at least the
        /// support length. For example, length 90 with Br 100 and WB 95 is listed. An empty list
        /// means no support needs them.
        /// </summary>
        public static List<Results.calsavikCS_InstallationNote> BearingNotes(calsavikCS_ScenarioDesign ScenarioDesign)
        {
            var retlist = new List<Results.calsavikCS_InstallationNote>();
            Results.calsavikCS_InstallationNote InstallNote = null;
            short i = 0;
            Results.calsavikCS_LoadCaseReaction lc = null;
            short BrearG = 0;
            short InteriorBearingA = 0;
            short[] InSupMfA = null;
            short[] InSupMfB = null;
            string InSupMs = "";
            InSupMfA = new short[ScenarioDesign.SpanSupportList.Supports.Count];
            InSupMfB = new short[ScenarioDesign.SpanSupportList.Supports.Count];
            i = 0;
            // Support numbers start at 1 to match GetLoadCaseSupportReactions.
            foreach (var pf in ScenarioDesign.Supports())
            {
                i += 1;
                BrearG = 0;
                InteriorBearingA = 0;
                foreach (var rc in ScenarioDesign.Results.Reactions.GetLoadCaseSupportReactions(i))
                {
                    lc = rc;
                    if (lc.Br > BrearG)
                    {
                        BrearG = System.Convert.ToInt16(lc.Br);
                    }
                    if (lc.WB > InteriorBearingA)
                    {
                        InteriorBearingA = System.Convert.ToInt16(lc.WB);
                    }
                }
                // Arrays start at zero, so adding stores each support's maxima at its own index.
                InSupMfA[i] = (short)(InSupMfA[i] + BrearG);
                InSupMfB[i] = (short)(InSupMfB[i] + InteriorBearingA);
            }
            i = 0;
            foreach (var pf in ScenarioDesign.Supports())
            {
                i += 1;
                // Only consider supports to halve span
                // and only specify where bearing may be compromised
                if (pf.Pos.Length < InSupMfA[i] & InSupMfB[i] > 0 & InSupMfB[i] >= pf.Pos.Length)
                {
                    if (InSupMs != "")
                    {
                        InSupMs = InSupMs + ", ";
                    }

                    // Letters are built as in the other bearing checks, with support 1 as A.
                    InSupMs = InSupMs + ((char)(i + 64));
                }
            }
            if (InSupMs != "")
            {
                InstallNote = new Results.calsavikCS_InstallationNote();
                InstallNote.ShortText = "Install web stiffeners at support/s " + InSupMs + " as per Detail F6";
                retlist.Add(InstallNote);
            }
            return retlist;
        }
        /// <summary>
        /// Sets ProductAndSection from a product id or description and a section name in that
        /// product's full size list. Returns false after reporting any exception, leaving the
        /// previous ProductAndSection in place.
        /// </summary>
        public bool SetProductSection(int numsections, string strProduct, string strSection)
        {
            try
            {
                calsavikCS_Product prod = Globals.CurrentJobElement.CurrentAnalysis.ProductCollection.ItemByIDorDescription(strProduct, true, false);
                calsavikCS_Section sect = prod.FullSizeList.Item(strSection, true);
                ProductAndSection = new calsavikCS_ProductAndSection(Globals.CurrentJobElement.CurrentCountry, Globals.CurrentJobElement.CurrentRegion, numsections,prod, sect);
                return true;
            }
            catch (Exception csq)
            {
                Globals.HandleException(csq, "SetProductSection");
                return false;

            }
        }

        /// <summary>
        /// Shows analysis messages as an alert without waiting for it to close.
        /// </summary>
        private void HandleScenarioMessage(object sender, ScreenMesageEventArgs e)
        {
            Application.Current.MainPage.DisplayAlert("Calculator", e.Message, "Ok");
        }
        /// <summary>
        /// Decides, for each cantilever, whether an outrigger choice may be offered, and writes the
        /// outcome to ORStuff. A cantilever longer than the section depth is offered the choice
        /// unless it carries a wall, concentrated or RLW UDL load; in that case reinforcement
        /// checking is flagged instead. OHOk is false when the user cancels the outrigger warning
        /// or an exception occurs, and true otherwise.
        /// </summary>
        private async Task CheckForOutrigger(calsavikCS_ScenarioDesign Dit6, OutriggerEventArgs ORStuff)
        {
            bool ShowFormA = false;
            bool ShowFormB = false;
            bool AddNote = false;
            try
            {
                // Cantilever A loads are walls with span number -1 and concentrated loads starting
                // before the cantilever length.
                if (Dit6.CantileverALength() > 0 & Dit6.CantileverALength() > (decimal)Dit6.ProductAndSection.Section.DepthDisplay)
                {
                    ShowFormA = true;
                    foreach (Loads.calsavikPointLoad_Wall ptwallA in Dit6.AllLoads.PointLoadWallColl)
                    {
                        if (ptwallA.SpanNo == -1)
                        {

                            ShowFormA = false;
                            ORStuff.CheckOH1Reinforcement = true;
                            AddNote = true;
                        }
                    }
                    foreach (var PtConcA in Dit6.AllLoads.PointLoadFloorConcentratedColl)
                    {
                        if (PtConcA.Position.StartPos < Dit6.CantileverALength())
                        {

                            ShowFormA = false;
                            ORStuff.CheckOH1Reinforcement = true;
                            AddNote = true;
                        }
                    }
                    foreach (var PtConcA in Dit6.AllLoads.PointLoadRoofConcentratedColl)
                    {
                        if (PtConcA.Position.StartPos < Dit6.CantileverALength())
                        {

                            ShowFormA = false;
                            AddNote = true;
                            ORStuff.CheckOH1Reinforcement = true;
                        }
                    }

                    // Walks the RLW UDL segments from the start, adding each length to a running
                    // position. The first segment with a positive value that starts inside
                    // cantilever A flags it, and the walk stops once the position reaches the
                    // cantilever length.
                    int udlPos = 0;
                    foreach (var udl in Dit6.AllLoads.RLWLoadUDLColl)
                    {
                        if (udlPos >= Dit6.CantileverALength())
                        {
                            break;
                        }
                        if (udl.Value > 0)
                        {

                            ShowFormA = false;
                            AddNote = true;
                            ORStuff.CheckOH1Reinforcement = true;
                            break;

                        }
                        udlPos = udlPos + (int)udl.Position.Length;

                    }
                }
                if (Dit6.CantileverBLength() > 0 & Dit6.CantileverBLength() > (decimal)Dit6.ProductAndSection.Section.DepthDisplay)
                {
                    ShowFormB = true;
                    foreach (Loads.calsavikPointLoad_Wall ptwallB in Dit6.AllLoads.PointLoadWallColl)
                    {
                        if (ptwallB.SpanNo == -2)
                        {

                            ShowFormB = false;
                            ORStuff.CheckOH2Reinforcement = true;
                            AddNote = true;

                        }
                    }
                    // Cantilever B loads start past TotalLength minus its length; for example, a
                    // total of 5000 with a 600 cantilever gives a boundary of 4400.
                    foreach (var PtConcB in Dit6.AllLoads.PointLoadFloorConcentratedColl)
                    {
                        if (PtConcB.Position.StartPos > Dit6.TotalLength - Dit6.CantileverBLength())
                        {
                            ShowFormB = false;
                            ORStuff.CheckOH2Reinforcement = true;
                            AddNote = true;
                        }
                    }
                    foreach (var PtConcB in Dit6.AllLoads.PointLoadRoofConcentratedColl)
                    {
                        if (PtConcB.Position.StartPos > Dit6.TotalLength - Dit6.CantileverBLength())
                        {
                            ShowFormB = false;
                            AddNote = true;
                            ORStuff.CheckOH2Reinforcement = true;
                        }
                    }
                    // A UDL segment counts for cantilever B when its end, the running position
                    // plus its length, passes that boundary and its value is positive. For
                    // example, a segment starting at 4000 with length 500 ends at 4500, beyond
                    // 4400.
                    int udlPos = 0;
                    foreach (var udl in Dit6.AllLoads.RLWLoadUDLColl)
                    {
                        if (udlPos + udl.Position.Length > Dit6.TotalLength - Dit6.CantileverBLength() & udl.Value > 0)
                        {

                            ShowFormB = false;
                            AddNote = true;
                            ORStuff.CheckOH2Reinforcement = true;
                            break;
                        }
                        udlPos = udlPos + (int)udl.Position.Length;
                    }
                }


                // Commercial floor systems and small displays get no outrigger choice. The flags
                // and any outrigger selection are cleared, but the reinforcement flags stay set.
                if (this.mViewModel.WhichSystem == calsavikEnumSystem.eSystemCF || Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
                {
                    AddNote = false;
                    ShowFormA = false;
                    ShowFormB = false;
                    ORStuff.OH1OR = null;
                    ORStuff.OH2OR = null;
                }

                // Operator precedence reads this as (AddNote & common joist present) && (either
                // common joist outrigger present). When loaded cantilevers meet a common joist
                // that used an outrigger, the user must accept full-length joists; any answer
                // other than Ok marks the check failed.
                if (AddNote & mCommonJoist != null && mCommonJoist.ScenarioDesign.CantileverAOutrigger() != null | mCommonJoist.ScenarioDesign.CantileverBOutrigger() != null)
                {
                    if (await Globals.AskQuestion(("The use of timber outriggers with hyJOIST is not permitted where loads other than normal balcony loads are applied on the cantilever. " +
                        "\n" + "Only full length hyJOIST (or hySPAN) options can be specified.  For alternate design options contact CALSAVIK LVL on ##." + "\n" + "Select " +
                        "'Ok' to proceed with full length hyJOIST.").Replace("##", Globals.CurrentJobElement.CurrentAnalysis.GetString("CONTACT_PHONE", Helpers.DITSettings.SupplierPreferenceEnum)), "Ok", "Cancel", "") != "Ok")
                    {
                        ORStuff.OHOk = false;
                        return;
                    }
                }



                // The popup is shown only when a cantilever qualified and CheckForOutriggerDisplay
                // agrees. Its result is cast to an outrigger and assigned to every cantilever
                // present, so both share one choice.
                if ((ShowFormA | ShowFormB) && CheckForOutriggerDisplay()) 
                {
                    Views.CantileverChoicePopup x = new Views.CantileverChoicePopup(mViewModel);
                    var result = await Application.Current.MainPage.ShowPopupAsync(x);
                    if (SpanSuppColl.CantileverALength > 0)
                    {
                        ORStuff.OH1OR = (calsavikOutrigger)result;
                    }
                    if (SpanSuppColl.CantileverBLength > 0)
                    {
                        ORStuff.OH2OR = (calsavikOutrigger)result;
                    }

                      
                }
                ORStuff.OHOk = true;
            }
            catch (Exception Ex)
            {
                Globals.HandleException(Ex, "Error");
                ORStuff.OHOk = false;
            }
        }
        /// <summary>
        /// Returns true when no existing cantilever longer than 35 carries a wall, concentrated or
        /// positive RLW UDL load, and the view model is not for commercial floors. It reads the
        /// view model's loads and the shared span list rather than a design's lists. Returns false
        /// after reporting any exception.
        /// </summary>
        public bool CheckForOutriggerDisplay()
        {
            bool AddNote = true;
            try
            {
                if (SpanSuppColl.CantileverALength > 0 & SpanSuppColl.CantileverALength > 35)
                {
                    foreach (Loads.calsavikPointLoad_Wall wall in mViewModel.AllLoads.PointLoadWallColl)
                    {
                        if (wall.SpanNo == -1)
                        {
                            AddNote = false;
                        }
                    }
                    foreach (var PtConcA in mViewModel.AllLoads.PointLoadFloorConcentratedColl)
                    {
                        if (PtConcA.Position.StartPos < SpanSuppColl.CantileverALength)
                        {
                            AddNote = false;
                        }
                    }
                    foreach (var PtConcA in mViewModel.AllLoads.PointLoadRoofConcentratedColl)
                    {
                        if (PtConcA.Position.StartPos < SpanSuppColl.CantileverALength)
                        {
                            AddNote = false;
                        }
                    }
                    int udlPos = 0;
                    foreach (var udl in mViewModel.AllLoads.RLWLoadUDLColl)
                    {
                        if (udlPos >= SpanSuppColl.CantileverALength)
                        {
                            break;
                        }
                        if (udl.Value > 0)
                        {
                            AddNote = false;
                            break;
                        }
                        // The running position is rounded to a whole number after each segment.
                        udlPos = (int)Math.Round(udlPos + udl.Position.Length);

                    }
                }
                if (SpanSuppColl.CantileverBLength > 0 & SpanSuppColl.CantileverBLength > 35)
                {
                    foreach (Loads.calsavikPointLoad_Wall wall in mViewModel.AllLoads.PointLoadWallColl)
                    {
                        if (wall.SpanNo == -2)
                        {
                            AddNote = false;
                        }
                    }
                    foreach (var PtConcB in mViewModel.AllLoads.PointLoadFloorConcentratedColl)
                    {
                        if (PtConcB.Position.StartPos > SpanSuppColl.TotalLengthSpansAndSupports -
                            SpanSuppColl.CantileverBLength)
                        {
                            AddNote = false;
                        }
                    }
                    foreach (var PtConcB in mViewModel.AllLoads.PointLoadRoofConcentratedColl)
                    {
                        if (PtConcB.Position.StartPos > SpanSuppColl.TotalLengthSpansAndSupports -
                            SpanSuppColl.CantileverBLength)
                        {
                            AddNote = false;
                        }
                    }
                    {
                        int udlPos = 0;
                        foreach (var udl in mViewModel.AllLoads.RLWLoadUDLColl)
                        {
                            if (udlPos + udl.Position.Length > (SpanSuppColl.TotalLengthSpansAndSupports -
                                SpanSuppColl.CantileverBLength) &
                           udl.Value > 0)
                            {
                                AddNote = false;
                                break;
                            }
                            udlPos = (int)Math.Round(udlPos + udl.Position.Length);
                        }
                    }
                }


                if (mViewModel.ForCommercialFloors)
                {
                    AddNote = false;
                }

                if (AddNote)
                {
                    return true;
                }

            }
            catch (Exception csq)
            {
                Globals.HandleException(csq, "Error");

            }
            return false;

        }

        /// <summary>
        /// Chooses a one-section trimmer whose depth matches the joist's. I-beam joists use the
        /// country's default product, and other joists use their own product. The first size in the
        /// product's list with an equal displayed depth is used. With no match, or no product,
        /// TrimmerProductAndSection is left unchanged.
        /// </summary>
        private void DetermineTrimmers1(ref calsavikCS_ScenarioDesign dit6)
        {
            calsavikCS_Product prodTrimmer;
            if (ProductAndSection.Product.CrossSection == calsavikEnumCrossSection.IBeam)//it is a ibeam product
            {
                string sDefaultProd = solsaFen.designITLists.VARIOUSLISTS.GetDefaultProduct(
                    Globals.CurrentJobElement.CurrentCountry);
                prodTrimmer = Globals.CurrentJobElement.CurrentAnalysis.ProductCollection.ItemByDescription(sDefaultProd);
            }
            else
            {
                prodTrimmer = ProductAndSection.Product;
            }
            if (prodTrimmer != null)
            {
                int sectionsTrimmerCounter = prodTrimmer.SizeList().Count - 1;
                for (short sectionsTrimmerCounter1 = 0; sectionsTrimmerCounter1 <= sectionsTrimmerCounter; sectionsTrimmerCounter1++)
                {
                    // Each size is cast to a solid section before its depth is compared.
                    var sectTrimmer = (calsavikCS_SolidSection)prodTrimmer.SizeList()[sectionsTrimmerCounter1];
                    if (sectTrimmer.DepthDisplay == dit6.ProductAndSection.Section.DepthDisplay)
                    {
                        calsavikCS_ProductAndSection SnRTrimmer = new calsavikCS_ProductAndSection
                            (Globals.CurrentJobElement.CurrentCountry, Globals.CurrentJobElement.CurrentRegion,
                            1, prodTrimmer, sectTrimmer);
                        dit6.TrimmerProductAndSection = SnRTrimmer;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Finds how far flooring may be kept back from a support. For each moment from index 1,
        /// where index 0 is the zero seed from ProcessPointLoads, it checks the capacity at the
        /// given lay against the absolute moment. If the capacity is lower, the lay is reduced in
        /// steps of 100 until the capacity meets the moment or the lay is no longer positive. The
        /// smallest such lay is returned, or 0 when every moment is already met.
        /// </summary>
        public decimal Unsheathed_floor_joist(solsaFen.Members.calsavikCS_MemberCalculator member, decimal[] ActualMoments, decimal[] KOnes, long Lay)
        {
            decimal KOne;
            decimal ActualMoment, CalcBigLay;
            decimal ReturnTheValue = default;
            // 99999 is a marker meaning no reduced lay has been found yet.
            decimal largestSafeLay = new decimal(99999);
            short i;
            short length = Convert.ToInt16(ActualMoments.Length - 1);
            for (i = 1; i <= length; i++)
            {
                KOne = KOnes[i];
                ActualMoment = Math.Abs(ActualMoments[i]);
                var MoCFL = Do_Unsheathed_floor_joist(member, ActualMoment, KOne, Lay);
                if (MoCFL < ActualMoment)
                {
                    CalcBigLay = Lay;
                    // For example, a failing lay of 1250 gives trials at 1150, 1050 and so on; if
                    // 950 is the first adequate value, 950 is kept. The loop can end at 0 or below
                    // when no lay is enough.
                    do
                    {
                        CalcBigLay = CalcBigLay - 100;
                        MoCFL = Do_Unsheathed_floor_joist(member, ActualMoment, KOne, CalcBigLay);
                    }
                    while (!(MoCFL >= ActualMoment) && CalcBigLay > 0);
                    if (CalcBigLay < largestSafeLay)
                    {
                        largestSafeLay = CalcBigLay;
                    }
                }
            }
            if (largestSafeLay != new decimal(99999))
            {
                ReturnTheValue = Convert.ToDecimal(largestSafeLay);
            }
            else
            {
                ReturnTheValue = 0;
            }
            return ReturnTheValue;
        }

        /// <summary>
        /// Returns the moment capacity at a given lay as the larger of a tension-edge restrained
        /// capacity and a lateral-restraint capacity that depends on the lay. Section, product,
        /// section count and Settings come from this model's fields rather than from member, so a
        /// run must have set them. member only chooses the I-beam or solid path.
        /// </summary>
        public decimal Do_Unsheathed_floor_joist(solsaFen.Members.calsavikCS_MemberCalculator member, decimal ActualMoment, decimal KOne, decimal Lay)
        {
            double kTorsion = 0;
            // These compare KOne with 0.57 or 0.6, 0.94, 0.8 and 1 (scaled decimals) to choose kTorsion.
            // Any other value leaves kTorsion at 0.
            if (KOne == new decimal(57, 0, 0, false, 2) || KOne == new decimal(6, 0, 0, false, 1))
            {
                kTorsion = 1.08d;
            }
            if (KOne == new decimal(94, 0, 0, false, 2))
            {
                kTorsion = 1.01d;
            }
            if (KOne == new decimal(8, 0, 0, false, 1))
            {
                kTorsion = 1.01d;
            }
            if (KOne == decimal.One)
            {
                kTorsion = 0.99d;
            }
            double mcapt;
            double mcapl;
            // Non-solid sections use the I-beam capacity functions; all others take the solid path
            // below.
            if (member.ScenarioDesign.Product().CrossSection != calsavikEnumCrossSection.Solid)
            {
                mcapt = (double)modFunctions.Mcapacity_continuous_restraint_ibeam_tension_edge(ProductAndSection.NumSections,
                    (calsavikCS_IbeamSection)ProductAndSection.Section, ProductAndSection.Product,
                    kTorsion, (double)KOne, (double)Lay, Settings);
                mcapl = (double)modFunctions.Mcapacity_singlespan_discrete_lateral_restraint_ibeam(
                    ProductAndSection.NumSections, (calsavikCS_IbeamSection)ProductAndSection.Section,
                    ProductAndSection.Product, kTorsion, (double)KOne, (double)Lay, 5.5d,
                    (double)ProductAndSection.Section.BreadthEffective, Settings);
                if (mcapl > mcapt)
                {
                    mcapt = mcapl;
                }
                return (decimal)mcapt;
            }
            {
                double tfr21 = 1d;
                mcapt = (double)modFunctions.Mcapacity_tension_edge_fully_restrained(ProductAndSection.NumSections,
                    (calsavikCS_SolidSection)ProductAndSection.Section, kTorsion, (double)KOne,
                    ((calsavikCS_SolidSection)ProductAndSection.Section).Zxx, ProductAndSection.Product, tfr21, Settings);
                mcapl = (double)modFunctions.Mcapacity_intermediate_buckling_restraints(ProductAndSection.NumSections,
                    (calsavikCS_SolidSection)ProductAndSection.Section, (double)Lay, kTorsion,
                    (double)KOne, ProductAndSection.Product, 5.5d, tfr21, Settings);
                if (mcapl > mcapt)
                {
                    mcapt = mcapl;
                }
                return (decimal)(mcapt);
            }
        }
        /// <summary>
        /// Compares this joist's permanent load deflections with the common joist's, for each
        /// cantilever and each span. Any part whose difference exceeds spacing / 150 is marked
        /// failed; for example, 450 spacing gives a 3.0 limit. If the member then no longer passes,
        /// the user sees both deflections and can accept with Ok, which sets MemberPassed back to
        /// true. Members with a different span configuration skip the check with a message.
        /// </summary>
        private async Task PostProcessDifferentialDeflectionCheck(Members.calsavikCS_MemberCalculator Member,  solsaFen.Matrix.calsavikLoadCaseBase LCDL, clsMemberStatus MemberStatus)
        {
            int j;
            string sNote = "For closely spaced members like floor joists it is good design practice to consider the difference in permanent load deflection between adjacent joists. To assist specifiers, designIT now indicates when the estimated differential deflection between adjacent joists is > spacing / 150. For the current joist being designed the estimated average deflection is %1% mm compared to the common joist at %2% mm. Click ‘OK’ to accept or ‘cancel’ to trial another option";
            string ConfirmOH1Joist = null;
            string ConfirmOH2Joist = null;
            double difference = 0;
            string CommonValue = null;
            string JoistValue = null;
            double DifferenceA;
            double DifferenceB;
            string Overhang1Later = null;
            string Overhang2Later = null;
            string CommonOH1Val = null;
            string CommonOH2Val = null;
            // Span-by-span comparison needs identical span layouts.
            if (this.mCommonJoist.ScenarioDesign.SpansConfig() == Member.ScenarioDesign.SpansConfig())
            {
                // Values are formatted to one decimal for the message only when that cantilever
                // exceeds the limit.
                DifferenceA = Math.Abs(LCDL.MaxDLOH1DD() - this.mCommonJoistDeadLoadDeflectionLoadCase.MaxDLOH1DD());
                if (DifferenceA > ((double)Member.ScenarioDesign.Spacing / 150))
                {
                    MemberStatus.OH1Ok = false;
                    Overhang1Later = LCDL.MaxDLOH1DD().ToString("###0.0");
                    CommonOH1Val = this.mCommonJoistDeadLoadDeflectionLoadCase.MaxDLOH1DD().
                        ToString("###0.0");
                }
                DifferenceB = Math.Abs(LCDL.MaxDLOH2DD() - this.mCommonJoistDeadLoadDeflectionLoadCase.MaxDLOH2DD());
                if (DifferenceB > ((double)Member.ScenarioDesign.Spacing / 150))
                {
                    MemberStatus.OH2Ok = false;
                    Overhang2Later = LCDL.MaxDLOH2DD().
                        ToString("###0.0");
                    CommonOH2Val = this.mCommonJoistDeadLoadDeflectionLoadCase.MaxDLOH2DD().
                        ToString("###0.0");
                }
                short loopTo = (short)Member.ScenarioDesign.SpanCount();
                double difDisp;
                // Keeps the largest failing span difference and its two deflections for the
                // message.
                for (j = 1; j <= loopTo; j++)
                {
                    difDisp = Math.Abs(LCDL.MatrixResults.MaxDDPerSpan.get_SpanDD(j) - this.mCommonJoistDeadLoadDeflectionLoadCase.MatrixResults.MaxDDPerSpan.get_SpanDD(j));
                    if (difDisp > ((double)Member.ScenarioDesign.Spacing / 150))
                    {

                        MemberStatus.MainSpanOk = false;
                        if (difDisp > difference)
                        {
                            difference = difDisp;
                            JoistValue = LCDL.MatrixResults.MaxDDPerSpan.get_SpanDD(j).ToString("###0.0");
                            CommonValue = this.mCommonJoistDeadLoadDeflectionLoadCase.MatrixResults.MaxDDPerSpan.get_SpanDD(j).ToString("###0.0");
                        }
                    }
                }
                if (!MemberStatus.MemberPassed)
                {
                    // When no span failed but a cantilever did, the larger cantilever difference
                    // supplies both numbers. Otherwise the span values fill the message, and each
                    // failing cantilever adds its own line.
                    if (difference == 0 & (!MemberStatus.OH1Ok | !MemberStatus.OH2Ok))
                    {
                        if (DifferenceA > DifferenceB)
                        {
                            difference = DifferenceA;
                            CommonValue = CommonOH1Val;
                            JoistValue = Overhang1Later;
                        }
                        else
                        {
                            difference = DifferenceB;
                            CommonValue = CommonOH2Val;
                            JoistValue = Overhang2Later;
                        }
                        sNote = sNote.Replace("%1%", JoistValue);
                        sNote = sNote.Replace("%2%", CommonValue);
                    }
                    else
                    {
                        sNote = sNote.Replace("%1%", JoistValue);
                        sNote = sNote.Replace("%2%", CommonValue);
                        if (!string.IsNullOrEmpty(Overhang1Later))
                        {
                            ConfirmOH1Joist = "\nOverhang 1: Joist deflection = " + Overhang1Later +
                             " mm, Common joist deflection = " + CommonOH1Val + " mm";
                        }
                        if (!string.IsNullOrEmpty(Overhang2Later))
                        {
                            ConfirmOH2Joist = "\nOverhang 2: Joist deflection = " + Overhang2Later +
                             " mm, Common joist deflection = " + CommonOH2Val + " mm";
                        }

                    }

                    // Ok accepts the joist; Cancel leaves it failed, so RunJoistMatrix does not
                    // add it.
                    if (await Globals.AskQuestion(sNote + ConfirmOH1Joist + ConfirmOH2Joist, "Ok", "Cancel", "") == "Ok")
                    {
                        MemberStatus.MemberPassed = true;
                    }
                }


            }
            else
            {
                await Globals.MessageBox("Spans are different. Differential deflection will not be considered", "");
            }
        }

        private bool NoteInMember(Members.calsavikCS_MemberCalculator member, solsaFen.Results.calsavikCS_InstallationNote note)
        {
            foreach (var testNote in member.ScenarioDesign.Results.Notes)
            {
                if (testNote.ShortText.ToLower() == note.ShortText.ToLower())
                {
                    return true;
                }
            }
            return false;
        }
        private bool MemberHasBrackets(calsavikCS_ProductAndSection ps)
        {           
            return Globals.CurrentJobElement.CurrentAnalysis.BracketCollection.GetBracketForSize(ps.NumSections, 
                ps.Section, calsavikCS_Bracket.calsavikEnumBracketCoverage.Any).Count > 0;
        }

        /// <summary>
        /// Builds the lintel input string under the LINTELLOWERCALC tag, using the same separators
        /// as the joist string. It adds floor load wall, floor area and section count pairs and
        /// ends with a separator. Returns an empty string after reporting an exception.
        /// </summary>
        private string GetLintelLowerInputFields(calsavikCS_ScenarioDesign design)
        {
            try
            {
                string F1 = mViewModel.AllLoads.GetLiveLoadString();
                string F2 = mViewModel.AllLoads.GetDeadLoadString();
                string F3 = mViewModel.AllLoads.GetRoofLoadString();
                string F4 = mViewModel.AllLoads.GetRoofConcentratedString();
                string F5 = mViewModel.AllLoads.GetFLWString();
                string F6 = mViewModel.AllLoads.GetFloorConcentratedString();
                string F7 = mViewModel.AllLoads.GetWallString();
               
                string sInputFields = "LINTELLOWERCALCþOHü" + SpanSuppColl.GetOHString() + "þSPANü" + SpanSuppColl.GetSpanString() + "þBEARINGSü" +
                    SpanSuppColl.GetBearingString() + "þFLOORLIVELOADü" + F1 + "þFLOORDEADLOADü" + F2 + "þROOFLOADü" +
                     F3 + "þROOFAREAü" + F4 +
                     "þFLWLOADü" + F5 + "þFLOORAREAü" + F6 + "þWALLSü" + F7 +
                    "þPRODUCTü" + design.ProductAndSection.Product.ProductId + "þMEMBERü" + design.ProductAndSection.Section.Id +
                    "þSECTIONNOü" + design.ProductAndSection.NumSections.ToString() + "þ";
                return sInputFields;
            }
            catch (Exception csq)
            {
                Globals.HandleException(csq, "GetBearerInputFields");
                return "";
            }
        }
        /// <summary>
        /// Builds the same pairs as the lintel string under the BEARERCALC tag, ending with a fixed
        /// GLTAA value instead of a trailing separator.
        /// </summary>
        private string GetBearerInputFields(calsavikCS_ScenarioDesign design)
        {
            try
            {
                string sGLTAA = "00";
                string F1 = mViewModel.AllLoads.GetLiveLoadString();
                string F2 = mViewModel.AllLoads.GetDeadLoadString();
                string F3 = mViewModel.AllLoads.GetRoofLoadString();
                string F4 = mViewModel.AllLoads.GetRoofConcentratedString();
                string F5 = mViewModel.AllLoads.GetFLWString();
                string F6 = mViewModel.AllLoads.GetFloorConcentratedString();
                string F7 = mViewModel.AllLoads.GetWallString();
                string sInputFields = "BEARERCALCþOHü" + SpanSuppColl.GetOHString() + "þSPANü" + SpanSuppColl.GetSpanString() + "þBEARINGSü" +
                    SpanSuppColl.GetBearingString() + "þFLOORLIVELOADü" + F1 + "þFLOORDEADLOADü" + F2 + "þROOFLOADü" +
                     F3 + "þROOFAREAü" + F4 +
                     "þFLWLOADü" + F5 + "þFLOORAREAü" + F6 + "þWALLSü" + F7 +
                    "þPRODUCTü" + design.ProductAndSection.Product.ProductId + "þMEMBERü" + design.ProductAndSection.Section.Id +
                    "þSECTIONNOü" + design.ProductAndSection.NumSections.ToString() + "þGLTAAü" + sGLTAA; 
                return sInputFields;
            }
            catch (Exception csq)
            {
                Globals.HandleException(csq, "GetBearerInputFields");
                return "";
            }
        }

        /// <summary>
        /// Works out each wall load's distance from its nearest end and collects support moments
        /// and kOne values from the point load results at those load positions, then passes them to
        /// MomentCheckForOffset. The arrays start with one zero entry and grow by one per match,
        /// which fits the index-1 loop in Unsheathed_floor_joist. RunJoistMatrix calls this only
        /// after finding wall loads on the design it analysed.
        /// </summary>
        private void ProcessPointLoads(Members.calsavikCS_MemberCalculator Member)
        {

            solsaFen.calsavikLoads.calsavikPointLoad_Wall ptWall;
            solsaFen.calsavikLoads.calsavikPointLoad_Wall pl2=null;
            int plLayBack = 0;
            int pl2LayBack = 0;
            int MainMinPos = 0;
            int OHMinPos = 0;
            decimal[] loadPositionA = new decimal[1];
            decimal[] loadPositionM1 = new decimal[1];
            decimal[] loadPositionB = new decimal[1];
            decimal[] loadPositionM2 = new decimal[1];
            ptWall = Member.ScenarioDesign.AllLoads.PointLoadWallColl[0];
            // Single span with one wall: the distance to the nearer end is used. For example, with
            // a total of 4000, a start of 1200 gives 1200 and a start of 3000 gives 1000. With
            // several walls, the first is measured from the start and the last from the end.
            if (Member.ScenarioDesign.SpanCount() == 1)
            {
                plLayBack = (int)ptWall.Position.StartPos;
                if (Member.ScenarioDesign.AllLoads.PointLoadWallColl.Count == 1)
                {
                    if ((decimal)plLayBack < Member.ScenarioDesign.TotalLength - plLayBack)
                    {
                        MainMinPos = plLayBack;
                    }
                    else
                    {
                        MainMinPos = (int)(Member.ScenarioDesign.TotalLength - (decimal)plLayBack);
                    }
                }
                else
                {
                    MainMinPos = plLayBack;
                    pl2 = Member.ScenarioDesign.AllLoads.PointLoadWallColl[Member.ScenarioDesign.AllLoads.PointLoadWallColl.Count - 1];
                    OHMinPos = (int)(Member.ScenarioDesign.TotalLength - pl2.Position.StartPos);
                    pl2LayBack = (int)pl2.Position.StartPos;
                }
            }
            else
            {
                // Multi-span: a first wall in span 1 is measured from the start, and one in the
                // last span is measured from the end.
                if (ptWall.SpanNo == 1)
                {
                    plLayBack = (int)ptWall.Position.StartPos;
                    MainMinPos = (int)ptWall.Position.StartPos;
                }
                else if (ptWall.SpanNo == Member.ScenarioDesign.SpanCount())
                {
                    plLayBack = (int)ptWall.Position.StartPos;
                    MainMinPos = (int)(Member.ScenarioDesign.TotalLength - ptWall.Position.StartPos);
                }

                // When the last wall sits in the last span it becomes the second load; if the
                // first wall is also in that span, the last wall replaces it as the main load.
                if (Member.ScenarioDesign.AllLoads.PointLoadWallColl.Count > 1) // Only applies to 2 span case.
                {
                    pl2 = Member.ScenarioDesign.AllLoads.PointLoadWallColl[Member.ScenarioDesign.AllLoads.PointLoadWallColl.Count - 1];
                    if (pl2.SpanNo == Member.ScenarioDesign.SpanCount()) // Cantilevered support joist
                    {
                        if (ptWall.SpanNo == Member.ScenarioDesign.SpanCount()) // Cantilever Joist of a 2 span member
                        {
                            plLayBack = (int)pl2.Position.StartPos;
                            MainMinPos = (int)(Member.ScenarioDesign.TotalLength - (decimal)plLayBack);
                        }
                        else
                        {
                            pl2LayBack = (int)pl2.Position.StartPos;
                            OHMinPos = (int)(Member.ScenarioDesign.TotalLength - (decimal)pl2LayBack);
                        }
                    }
                }
            }

            // A first wall in span 1 of a joist with cantilever A gets no lay check, and so does a
            // second load in the last span of a joist with cantilever B.
            if (Member.ScenarioDesign.CantileverALength() > 0 & ptWall.SpanNo == 1)
            {
                plLayBack = 0;
                MainMinPos = 0;
            }
            if (pl2 != null)
            {
                if (Member.ScenarioDesign.CantileverBLength() > 0 & pl2.SpanNo == Member.ScenarioDesign.SpanCount())
                {
                    pl2LayBack = 0;
                    OHMinPos = 0;
                }
            }

            foreach (solsaFen.Matrix.calsavikCS_PointLoadResults hh in Member.ScenarioDesign.Results.PointLoadResults)
            {
                // Results match only at the exact load position, and only for walls with positive
                // RLW.
                if (plLayBack > 0 && hh.Position == (decimal)plLayBack & ptWall.RLW > 0)
                {
                    Array.Resize<decimal>(ref loadPositionA, loadPositionA.Length + 1);
                    loadPositionA[loadPositionA.Length - 1] = (decimal)hh.SupportM;
                    Array.Resize<decimal>(ref loadPositionM1, loadPositionM1.Length+1);
                    loadPositionM1[loadPositionM1.Length - 1] = (decimal)hh.kOne;
                }
                if (pl2LayBack > 0 && hh.Position == (decimal)pl2LayBack & pl2.RLW > 0)
                {
                    Array.Resize<decimal>(ref loadPositionB, loadPositionB.Length + 1);
                    loadPositionB[loadPositionB.Length - 1] = (decimal)hh.SupportM;
                    Array.Resize<decimal>(ref loadPositionM2, loadPositionM2.Length + 1);
                    loadPositionM2[loadPositionM2.Length - 1] = (decimal)hh.kOne;
                }
            }
            MomentCheckForOffset(Member, MainMinPos, loadPositionA, ref loadPositionM1, OHMinPos, loadPositionB, ref loadPositionM2);
        }
        /// <summary>
        /// Computes the allowed lay for each side that has one and adds a flooring note using the
        /// smaller non-zero result in metres; for example, 1200 gives "1.2 m". No note is added
        /// when both results are zero.
        /// </summary>
        private void MomentCheckForOffset(solsaFen.Members.calsavikCS_MemberCalculator Member, long Lay1, decimal[] SuppM1s, ref decimal[] kOnes1, long Lay2, decimal[] SuppM2s, ref decimal[] kOnes2)
        {

            decimal Unsheathed_Lay = 0;
            if (Lay1 == 0 | SuppM1s.Length == 0)
            {
            }
            else
            {
                Unsheathed_Lay = Unsheathed_floor_joist(Member, SuppM1s, kOnes1, Lay1);
            }
            if (Lay2 == 0 | SuppM2s.Length == 0)
            {
            }
            else
            {
                var BigLay = Unsheathed_floor_joist(Member, SuppM2s, kOnes2, Lay2);
                // The second side's result replaces the first when it is non-zero and either the
                // first was zero or the second is smaller.
                if (BigLay != 0 && (Unsheathed_Lay == 0 || BigLay < Unsheathed_Lay))
                {
                    Unsheathed_Lay = BigLay;
                }
            }
            if (Unsheathed_Lay != 0)
            {
                solsaFen.Results.calsavikCS_InstallationNote jn = new solsaFen.Results.calsavikCS_InstallationNote();
                jn.ShortText = "Install flooring to within " + ((decimal)((Unsheathed_Lay) / 1000)).ToString("##0.0") + " m of end support";
               
                Member.ScenarioDesign.Results.Notes.Add(jn);
              
            }

        }

        /// <summary>
        /// Checks each support length against the product's minimum bearing. It returns false with
        /// a message at the first support that is too short, or false with no message when the
        /// product is null. End supports use the end minimum unless a cantilever runs past them; in
        /// that case they use the interior minimum, as all other supports do.
        /// </summary>
        protected async Task<bool> ValidateBearingForProduct(calsavikCS_Product matgrp)
        {
            int intMinBearing = 0;
            var errFound = " ";
            string strlist = null;
            var errFound1 = " is ";
            if (matgrp != null)
            {
                int supCounter = 1;
                foreach (var suppItem in SpanSuppColl.SupportsZeroBased)
                {
                    if (supCounter == 1)
                    {
                        if (SpanSuppColl.CantileverALength > 0)
                        {
                            intMinBearing = matgrp.MinimumIntBearing;
                        }
                        else
                        {
                            intMinBearing = matgrp.MinimumEndBearing;
                        }
                    }
                    else if (supCounter == SpanSuppColl.SupportCount)
                    {
                        if (SpanSuppColl.CantileverBLength > 0)
                        {
                            intMinBearing = matgrp.MinimumIntBearing;
                        }
                        else
                        {
                            intMinBearing = matgrp.MinimumEndBearing;
                        }
                    }
                    else
                    {
                        intMinBearing = matgrp.MinimumIntBearing;
                    }
                    if (suppItem.Length < intMinBearing)
                    {
                        if (!string.IsNullOrEmpty(strlist))
                        {
                            strlist = strlist + ", ";
                            errFound = "s ";
                            errFound1 = " are ";
                        }
                        strlist = strlist + ((char)(supCounter + 64));
                        // The loop stops at the first short support, so the message names that one
                        // support and its minimum.
                        break;
                    }


                    supCounter+=1;
                }
            }
            else
            {
                return false;
            }
            if (!string.IsNullOrEmpty(strlist))
            {
                // A short second support appears as "B", giving "Bearing for support B is less
                // than the minimum of" followed by the product's minimum in mm.
                await Globals.AskQuestion("Bearing for support" + errFound + strlist + errFound1 + "less than the minimum of " + intMinBearing + "mm for this product ", "Ok", "", "");
                return false;
            }

            return true;
        }


    }
    
}
