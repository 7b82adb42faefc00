/*
 * Works out stronger floor-joist members to carry concentrated roof loads that walls or lintels
 * bring down onto a joist, and shows them in a popup. The constructor builds the input screen and
 * trims the wall tick boxes so each one lines up with a wall point load on the member. Calculate
 * checks the inputs, clones the member's scenario and runs one of four formulas to give each
 * ticked wall an equivalent opening. TestOpenings then runs each wall on its own, sizing up the
 * joist through CheckResults until the deflection check passes. UpdateOutput lists the results,
 * and Accept hands them back through AcceptPressed.
 */
using BrileVik_MAUI;
using CommunityToolkit.Maui.Views;
using designIT7.CustomControls;
using designIT7.Helpers;
using designIT7.Models;
using designIT7.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using solsaFen;
using solsaFen.calsavikLoads;
using solsaFen.Engineering_Simple;
using solsaFen.Matrix;
using solsaFen.Members;
using solsaFen.Results;
using solsaFen.Working;
using galriTia;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.ListView;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Graphics;
using Microsoft.VisualBasic;

namespace designIT7.Views;

public partial class ConcentratedLoadsPopup : Popup
{
    /// <summary>
    /// Raised by Accept with the calculation type, the members found and the original calculator;
    /// if nothing is attached, Accept does nothing and the popup stays open.
    /// </summary>
    public EventHandler<CalculatorPostProcessEventArgs> AcceptPressed;

    /// <summary>
    /// Rebuilt by each UpdateOutput, with at most one entry for each distinct product and section
    /// found.
    /// </summary>
    List<PostProcessAdditionalMember> m_AdditionalMembers;

    DataEntryContentView mDataEntryView;
    public ViewModels.CalculatorViewModel ViewModel;
    ImageContentView ImagesView;

    /// <summary>
    /// Set the first time the Parent property changes, so the first help image is shown only once.
    /// </summary>
    bool mInit = false;

    /// <summary>
    /// Working copy of the member's scenario; the equivalent openings and RLW values are written
    /// onto its wall loads, never onto OrigMember's.
    /// </summary>
    private calsavikCS_ScenarioDesign CopyOfMemberScenario;
    /// <summary>
    /// The calculator passed in. Its scenario is cloned for every test run and is also the source
    /// of wall texts and span numbers.
    /// </summary>
    private calsavikCS_MemberCalculator OrigMember;
    private calsavikColl_DesignInputs NewDesignInputs1;
    private calsavikColl_InstallNotes NewInstallNotes;
    /// <summary>
    /// Not assigned anywhere in this class.
    /// </summary>
    calsavikCS_Job SettingsProject;

    /// <summary>
    /// Raw text of the input fields, read in CalcClicked just before the matching calculator runs.
    /// Spans are in metres and setbacks and offsets in millimetres, which is why some values are
    /// multiplied or divided by 1000.
    /// </summary>
    string tgsetbackvalue;
    string trussSpanVal;
    string lintelSpan;
    string tgOffset;
    string conrcnRoofArea;
    string griderTrussOffset;
    string roofLoad1;
    string roofLoad2;
    /// <summary>
    /// Used for millimetre values in OpeningData. The grouping separator comes from the current
    /// culture.
    /// </summary>
    public const string sCommaNumericalFormat = "#,###0";

    /// <summary>
    /// The group of wall tick boxes. After the constructor trims it, tick box n belongs to
    /// PointLoadWallColl[n].
    /// </summary>
    calsavikSCR_InputFieldGroupBox wallGroup;
    /// <summary>
    /// Set in CalcClicked from the selected option. It chooses which equivalent-opening field
    /// TestOpenings reads, which double-joist option applies, and how output rows are worded.
    /// </summary>
    private CalculatorPostProcessEventArgs.eCalcType mCalcType;

    private byte[] mSpansSupportImage;

    /// <summary>
    /// One entry for each ticked wall. Scenario stays null unless TestOpenings found a section that
    /// passes for that wall.
    /// </summary>
    private struct structWallMembers
    {
        public long Opening;
        public string Text;
        public int SpanNo;
        public decimal EquivRLW;
        public calsavikCS_ScenarioDesign Scenario;
    }

    /// <summary>
    /// Filled by PopulateWallMembers in tick order, not in load order.
    /// </summary>
    private structWallMembers[] m_WallMembers;

    /// <summary>
    /// Builds the screen object and data-entry view for the concentrated-load screen, links up its
    /// events and sizes the popup to 80% of the parent's width and 95% of its height.
    /// </summary>
    public ConcentratedLoadsPopup(calsavikCS_MemberCalculator memberCalculator, byte[] SpansSupportImage, calsavikEnumSystem whichsystem, double parentwidth, double parentheight)
    {
        InitializeComponent();
        Size = new Size(parentwidth * .8, parentheight * 0.95);
        mSpansSupportImage = SpansSupportImage;
        DITMenuItem SelectedItem = new DITMenuItem();
        SelectedItem.Text = "Concentrated load";
        SelectedItem.Screen = "FJCALC_CONCENTRATED";
        SelectedItem.TopMenu = "Flooring";
        ViewModel = new ViewModels.CalculatorViewModel(SelectedItem, eCalculatorType.resSingleAndDouble, whichsystem, false, null);

        OrigMember = memberCalculator;

        // With no current job, the snow load comes from the country settings instead of the job's
        // snow class.
        if (Globals.CurrentJobElement.CurrentJob == null)
        {
            ViewModel.ScreenObj = Globals.AllHousesScreens.Screen(SelectedItem.Screen, Globals.CurrentJobElement.CurrentAnalysis,
                new calsavikCS_SnowLoad(DITSettings.CountryEnum, DITSettings.ProjectSnowDetailsForCountry(DITSettings.CountryEnum)), "");

        }
        else
        {
            ViewModel.ScreenObj = Globals.AllHousesScreens.Screen(SelectedItem.Screen, Globals.CurrentJobElement.CurrentAnalysis,
                Globals.CurrentJobElement.CurrentSnowClass, "");
        }

        wallGroup = (calsavikSCR_InputFieldGroupBox)ViewModel.ScreenObj.FindInputField("FJCALC_WALLS_GRP", false);

        // Removes the surplus wall tick boxes from the end, so the remaining ones keep their
        // indexes. For example, 2 wall loads and 4 tick boxes leaves boxes 0 and 1.
        var Walls = memberCalculator.ScenarioDesign.AllLoads.PointLoadWallColl.Count;
        for (int i = wallGroup.ChildInputFields.Count - 1; i >= Walls; i--)
            wallGroup.ChildInputFields.RemoveAt(i);

        // With a single wall there is nothing to choose, so its box is ticked and locked. This
        // also means CalcClicked's "no wall selected" check cannot block it.
        if (wallGroup.ChildInputFields.Count == 1)
        {
            ((calsavikSCR_InputFieldCheckBox)wallGroup.ChildInputFields[0]).Value = "true";
            ((calsavikSCR_InputFieldCheckBox)wallGroup.ChildInputFields[0]).Enabled = false;
        }

        mDataEntryView = new DataEntryContentView(ViewModel);
        mDataEntryView.VerticalOptions = LayoutOptions.FillAndExpand;
        mDataEntryView.HorizontalOptions = LayoutOptions.FillAndExpand;
        // The view's events feed the help images, the calculation and the Accept button's state.
        mDataEntryView.ImgBtnClicked += ImgButtonClicked;
        mDataEntryView.ConcentratedCalculateClicked += CalcClicked;
        mDataEntryView.ValueHasChanged += DataEntryChanged;

        // The double I-joist options are shown only for a TripleI cross section. Even when hidden,
        // their values still set the IncreaseIbeam flag in CheckResults.
        var col = memberCalculator.ProductAndSection().Product.CrossSection == calsavikEnumCrossSection.TripleI;
        ViewModel.ScreenObj.FindInputField("CONSIDER_DOUBLE_IJOIST_WALLTG", false).Visible = col;
        ViewModel.ScreenObj.FindInputField("CONSIDER_DOUBLE_IJOIST_WALLGT", false).Visible = col;
        ViewModel.ScreenObj.FindInputField("CONSIDER_DOUBLE_IJOIST_LINTELTG", false).Visible = col;
        ViewModel.ScreenObj.FindInputField("CONSIDER_DOUBLE_IJOIST_LINTELGT", false).Visible = col;
        mDataEntryView.PrepInputFields();

        // The entry view goes in column 0, row 1, spanning two rows.
        mGrid.Add(mDataEntryView, 0, 1);
        Grid.SetRowSpan(mDataEntryView, 2);
        lblMember.Text = "For " + memberCalculator.ProductAndSectionPretty;

    }

    /// <summary>
    /// Handles the calculate button. It checks that a wall is ticked, prepares a fresh clone of the
    /// member's scenario, reads and checks the inputs for the selected option, fills in the
    /// equivalent openings and then calls TestOpenings. Exceptions, such as Convert failing on
    /// non-numeric text, go to Globals.HandleException.
    /// </summary>
    private async void CalcClicked(object Sender, EventArgs e)
    {
        try
        {

            long OpCount = 0;

            // A wall counts as ticked when its value is "true", ignoring case.
            calsavikSCR_InputField wallgrp = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("FJCALC_WALLS_GRP", false);
            bool anywall = false;
            foreach (var wall in wallgrp.ChildInputFields)
            {
                if (((calsavikSCR_Input)wall).Value.ToLower() == "true")
                    anywall = true;
            }

            if (!anywall)
            {
                await Globals.MessageBox("Please select a wall for the calculation.");
                return;
            }

            // The clone gets empty results, with reactions sized to the support count, so nothing
            // from an earlier run carries over.
            CopyOfMemberScenario = OrigMember.ScenarioDesign.CloneWithoutResults();
            CopyOfMemberScenario.Results = new calsavikCS_MatrixCollatedScenarioResults();
            CopyOfMemberScenario.Results.Reactions = new calsavikCS_LoadCaseReactions(OrigMember.ScenarioDesign.SpanSupportList.SupportCount);
            CopyOfMemberScenario.Results.LoadCaseCollection = new calsavikColl_LoadCases();

            NewDesignInputs1 = new calsavikColl_DesignInputs();
            NewInstallNotes = new calsavikColl_InstallNotes(false, Globals.CurrentJobElement.CurrentCountry);

            string opcalctxt = "";

            // opcalctxt ends up as a comma-separated list of the wall texts.
            foreach (calsavikPointLoad_Wall PLW in CopyOfMemberScenario.AllLoads.PointLoadWallColl)
            {
                PLW.TestThisOpening = false;
                if (anywall || CopyOfMemberScenario.AllLoads.PointLoadWallColl.Count == 1)
                {
                    PLW.TestThisOpening = true; //test this opening
                    if (String.IsNullOrEmpty(opcalctxt))
                        opcalctxt = PLW.Text;
                    else
                        opcalctxt += "," + PLW.Text;
                }

                OpCount++;
            }

            // Screen 1
            var cbConcentratedoption = (calsavikSCR_InputFieldRadioButton)ViewModel.ScreenObj.FindInputField("FJCALC_CONCENTATED_OPTIONS", true);
            // Option index 0 is a wall supporting a TG, 1 a lintel supporting a TG, 2 a wall
            // supporting a GT and 3 a lintel supporting a GT. Only one block runs, because the
            // index holds a single value.
            if (((calsavikSCR_InputFieldMultiOption)cbConcentratedoption).ValueIndex == 0) //TG WAllSupporting
            {
                mCalcType = CalculatorPostProcessEventArgs.eCalcType.WallsSupportingTG;
                tgsetbackvalue = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("TG_SETBACK", true)).Value;
                trussSpanVal = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("TRUSS_SPAN_CONCERN", true)).Value;

                // The truss span is in metres and the setback in millimetres. For example, a 3 m
                // span with a 2000 mm setback gives 3000 < 4000, so it is rejected.
                if (Convert.ToDouble(trussSpanVal)*1000 < Convert.ToDouble(tgsetbackvalue) * 2)
                {
                    await Globals.MessageBox("Truss span must be more the double the TG setback");
                    return;
                }

                TGCalc();

            }

            if (((calsavikSCR_InputFieldMultiOption)cbConcentratedoption).ValueIndex == 1) // lintel supporting TG
            {
                mCalcType = CalculatorPostProcessEventArgs.eCalcType.LintelSupportingTG;
                tgsetbackvalue = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("TG_SETBACK", true)).Value;
                lintelSpan = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("LINTEL_SPAN", true)).Value;
                tgOffset = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("TG_OFFSET", true)).Value;
                trussSpanVal = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("TRUSS_SPAN_CONCERN", true)).Value;

                // Offset in mm against span in m. For example, a 3500 mm offset on a 3 m lintel
                // gives 3500 > 3000, so it is rejected.
                if (Convert.ToDouble(tgOffset) > Convert.ToDouble(lintelSpan)*1000)
                {
                    await Globals.MessageBox("TG Offset must be less than the lintel span");
                    return;
                }

                if (Convert.ToDouble(trussSpanVal) * 1000 < Convert.ToDouble(tgsetbackvalue) * 2)
                {
                    await Globals.MessageBox("Truss span must be more the double the TG setback");
                    return;
                }

                LintelSuppTG();
            }

            if (((calsavikSCR_InputFieldMultiOption)cbConcentratedoption).ValueIndex == 2) // wall supporting GT
            {
                mCalcType = CalculatorPostProcessEventArgs.eCalcType.WallsSupportingGT;
                conrcnRoofArea = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("CONCEN_ROOF_AREA", true)).Value;

                SuppGTSBCalc();
            }

            if (((calsavikSCR_InputFieldMultiOption)cbConcentratedoption).ValueIndex == 3) // lintel supporting GT
            {
                mCalcType = CalculatorPostProcessEventArgs.eCalcType.LintelSupportingGT;
                lintelSpan = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("LINTEL_SPAN", true)).Value;
                conrcnRoofArea = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("CONCEN_ROOF_AREA", true)).Value;
                griderTrussOffset = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("GIRDER_TRUSS_OFFSET", true)).Value;

                roofLoad1 = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("ROOF_LOAD_W1", true)).Value;
                roofLoad2 = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("ROOF_LOAD_W2", true)).Value;
                // Reads CONCEN_ROOF_AREA a second time; the value is the same as the read above.
                conrcnRoofArea = ((calsavikSCR_Input)ViewModel.ScreenObj.FindInputField("CONCEN_ROOF_AREA", true)).Value;

                // Rejects a girder offset, in mm, that is longer than the lintel span, in m ×
                // 1000. An offset equal to the span is allowed.
                if (Convert.ToDouble(lintelSpan)*1000 < Convert.ToDouble(griderTrussOffset))
                {
                    await Globals.MessageBox("Girder truss offset must be less than the lintel span");
                    return;
                }

                LintelGTSB();
            }

            // Runs only when the selected option's checks passed; each failed check returns before
            // this line.
            TestOpenings();
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex , "Error");
        }
    }

    /// <summary>
    /// For every ticked wall, works out the opening that is equivalent to a TG load and stores it
    /// in Opening_Equiv_TG. Unticked walls get 0. Example: roof mass 30 gives weight 1.2 and angle
    /// 30°. With an 8 m span, 2000 mm setback, RLW 10 and spacing 450, the sum is 4/3 + 4.75·0.6 +
    /// 1.75·0.6 + 2·1 ≈ 7.233. Then 7.233 / cos 30° ≈ 8.352, × 2000 / 10 ≈ 1670.5, and − 450 ≈
    /// 1220.5.
    /// </summary>
    private void TGCalc()
    {
        float WeightofTG;
        float DistBwTrussSetback;
        float TrussSetbackvalue;
        float Angle;
        double TrussOverhang = 0.75;
        int Count = 0;
        double Opening;
        string sval = "";
        string sMemses = "";
        // Pieces of the text kept in OpeningData, written in the same marker-separated form as the
        // other three calculators.
        sval = "Truss spaný" + Convert.ToDecimal(trussSpanVal).ToString("##0.0") + " m";
        sMemses = "þTG setbacký" + Convert.ToDecimal(tgsetbackvalue).ToString(sCommaNumericalFormat) + " mm";

        foreach (calsavikPointLoad_Wall PLW in CopyOfMemberScenario.AllLoads.PointLoadWallColl)
        {
            // Count keeps the tick box index in step with the load, which depends on the trimming
            // done in the constructor.
            if (((calsavikSCR_Input)wallGroup.ChildInputFields[Count]).Value.ToLower() == "true")
            {
                // A roof mass above 40 uses the lighter TG weight and the 27° pitch; anything
                // else, including exactly 40, uses 1.2 and 30°.
                if (PLW.RoofMass > 40)
                {
                    WeightofTG = 0.6f;
                    Angle = 27;
                }
                else
                {
                    WeightofTG = 1.2f;
                    Angle = 30;
                }
                TrussOverhang = 0.75;
                DistBwTrussSetback = (float)Convert.ToDouble(trussSpanVal);
                TrussSetbackvalue = (float)Convert.ToDouble(tgsetbackvalue) / 1000;

                // Operator order matters here. The whole bracketed sum is divided by cos(angle),
                // then × 2000 / RLW, and the joist spacing is taken off last.
                Opening = (Math.Pow(TrussSetbackvalue, 2) / 3 + (DistBwTrussSetback / 2 + TrussOverhang) * (WeightofTG / 2) + (TrussSetbackvalue / 2 + TrussOverhang) * (WeightofTG / 2) + (DistBwTrussSetback / 2 - TrussSetbackvalue) * (TrussSetbackvalue / 2)) / Math.Cos((Angle * 3.1415926536) / 180) * 2000 / PLW.RLW - CopyOfMemberScenario.Spacing;
                PLW.Opening_Equiv_TG = Opening;
                PLW.OpeningData = sval + "ý" + PLW.RoofMass.ToString() +"  kg/m²ý" + OrigMember.ScenarioDesign.qRoof.ToString("##0.00")+" kPa"+ sMemses;
            }
            else
            {
                // Unticked walls have their TG equivalent zeroed, as in the other three calculators.
                PLW.Opening_Equiv_TG = 0;
            }
            Count = Count + 1;
        }
    }

    /// <summary>
    /// For every ticked wall, works out an equivalent opening for a lintel carrying a TG. P and Q
    /// are line loads, one for each side of the TG offset, and R is the point term. The lintel gets
    /// two end values, and the larger one, × 2000 / RLW, goes into
    /// Opening_Equiv_LintelSupportingTG. Unticked walls get 0.
    /// </summary>
    private void LintelSuppTG()
    {
        double TrussSetbackvalue;
        double TrussOverhang = 0.75;
        double Angle;
        int Count = 0;
        double P;
        double Q;
        double R;
        double Offset;
        double DistBwTrussSetback;
        double LS;
        double MLoad1;
        double MLoad2;
        double check1;
        double check2;
        string sval = "Lintel spaný" + Convert.ToDecimal(lintelSpan).ToString("##0.0") + " m";
        sval += "þTruss spaný" + Convert.ToDecimal(trussSpanVal).ToString("##0.0") + " m";
        string sMemses = "þTG setbacký" + Convert.ToDecimal(tgsetbackvalue).ToString(sCommaNumericalFormat) + " mm";
        sMemses += "þTG offset on lintelý" + Convert.ToDecimal(tgOffset).ToString(sCommaNumericalFormat) + " mm";

        // Spans stay in metres, while the setback and offset are converted from mm to m, so every
        // term below is in metres.
        DistBwTrussSetback = Convert.ToDouble(trussSpanVal);
        TrussSetbackvalue = Convert.ToDouble(tgsetbackvalue) / 1000;
        Offset = Convert.ToDouble(tgOffset) / 1000;
        LS = Convert.ToDouble(lintelSpan);

        foreach (calsavikPointLoad_Wall PLW in CopyOfMemberScenario.AllLoads.PointLoadWallColl)
        {
            if (((calsavikSCR_Input)wallGroup.ChildInputFields[Count]).Value.ToLower() == "true")
            {
                // Only a roof mass of exactly 90 gives 27°; every other value gives 30°.
                if (PLW.RoofMass == 90)
                {
                    Angle = 27;
                }
                else
                {
                    Angle = 30;
                }

                TrussOverhang = 0.75;

                P = (TrussSetbackvalue / 2 + TrussOverhang) / Math.Cos((Angle * 3.1415926536) / 180);
                Q = (TrussOverhang + DistBwTrussSetback / 2) / Math.Cos((Angle * 3.1415926536) / 180);
                R = (Math.Pow(TrussSetbackvalue, 2) / 3 + (DistBwTrussSetback / 2 - TrussSetbackvalue) * (TrussSetbackvalue / 2)) / Math.Cos((Angle * 3.1415926536) / 180);
                MLoad1 = (Q * Math.Pow(LS - Offset, 2) / 2 + (LS - Offset) * R + P * Offset * (LS - Offset / 2)) / LS;
                // MLoad1 + MLoad2 always equals P·Offset + Q·(LS − Offset) + R, so the two split
                // the total between the lintel's ends.
                MLoad2 = P * Offset + Q * (LS - Offset) + R - MLoad1;
                check1 = MLoad1 * 1000 * 2 / PLW.RLW;
                check2 = MLoad2 * 1000 * 2 / PLW.RLW;

                // When the two checks are equal, check2 is used, which has the same value.
                if (check1 > check2)
                {
                    PLW.Opening_Equiv_LintelSupportingTG = check1;
                }
                else
                {
                    PLW.Opening_Equiv_LintelSupportingTG = check2;
                }

                PLW.OpeningData = sval + "ý" + PLW.RoofMass.ToString() + "  kg/m²ý" + OrigMember.ScenarioDesign.qRoof.ToString("##0.00") + " kPa" + sMemses;

            }
            else
            {
                PLW.Opening_Equiv_LintelSupportingTG = 0;
            }

            Count = Count + 1;
        }


    }

    /// <summary>
    /// For every ticked wall, turns the entered roof area into an equivalent opening for a wall
    /// carrying a GT. Example: area 10, RLW 20 and spacing 450 give 10·2000/20 − 450 = 550.
    /// Unticked walls get 0.
    /// </summary>
    private void SuppGTSBCalc()
    {
        int Count = 0;
        double Opening;
        string sval = "Roofý" + Convert.ToDecimal(conrcnRoofArea).ToString("##0.0") + " m²";


        foreach (calsavikPointLoad_Wall PLW in CopyOfMemberScenario.AllLoads.PointLoadWallColl)
        {
            if (((calsavikSCR_Input)wallGroup.ChildInputFields[Count]).Value.ToLower() == "true")
            {
                Opening = Convert.ToDouble(conrcnRoofArea) * 1000 * 2 / PLW.RLW - CopyOfMemberScenario.Spacing;
                PLW.Opening_Equiv_GTSetback = Opening;
                PLW.OpeningData = sval + "ý" + PLW.RoofMass.ToString() + "  kg/m²ý" + OrigMember.ScenarioDesign.qRoof.ToString("##0.00") + " kPa";
            }
            else
            {
                PLW.Opening_Equiv_GTSetback = 0;
            }
            Count = Count + 1;
        }
    }

    /// <summary>
    /// For every ticked wall, splits the lintel load into two end values and keeps the larger, ×
    /// 2000 / RLW, as Opening_Equiv_SupportingGTSetback. Example: ls 3, offset 1000 mm (1 m), roof
    /// loads 2 and 2, roof 5. maxload1 = (2·4/2 + 2·5 + 2·1·2.5)/3 = 19/3 ≈ 6.333, and maxload2 = 2
    /// + 4 + 5 − 6.333 ≈ 4.667, so check1 is kept.
    /// </summary>
    private void LintelGTSB()
    {
        double Gddist;
        int Count = 0;
        double ls;
        double roofload1;
        double roofload2;
        double roof;
        double maxload1;
        double maxload2;
        double check1;
        double check2;
        string sval = "Lintel spaný" + Convert.ToDecimal(lintelSpan).ToString("##0.0") + " m";
        sval += "þGirder truss offsetý" + Convert.ToDecimal(griderTrussOffset).ToString("###0") + " mm";
        string sRoof = "þRoofý" + Convert.ToDecimal(conrcnRoofArea).ToString("###0.0") + " m²";
        string sRoof1 = "þRoof 1ý" + Convert.ToDecimal(roofLoad1).ToString("#0.0") + " m";
        string sRoof2 = "þRoof 2ý" + Convert.ToDecimal(roofLoad2).ToString("#0.0") + " m";
        foreach (calsavikPointLoad_Wall PLW in CopyOfMemberScenario.AllLoads.PointLoadWallColl)
        {
            if (((calsavikSCR_Input)wallGroup.ChildInputFields[Count]).Value.ToLower() == "true")
            {

                // These values are the same for every wall and are parsed again on each ticked
                // pass.
                ls = Convert.ToDouble(lintelSpan);
                Gddist = Convert.ToDouble(griderTrussOffset) / 1000;
                roofload1 = Convert.ToDouble(roofLoad1);
                roofload2 = Convert.ToDouble(roofLoad2);
                roof = Convert.ToDouble(conrcnRoofArea);

                maxload1 = (roofload2 * Math.Pow((ls - Gddist), 2) / 2 + (ls - Gddist) * roof + roofload1 * Gddist * (ls - Gddist / 2)) / ls;
                maxload2 = roofload1 * Gddist + roofload2 * (ls - Gddist) + roof - maxload1;
                check1 = maxload1 * 1000 * 2 / PLW.RLW;
                check2 = maxload2 * 1000 * 2 / PLW.RLW;
                if (check1 > check2)
                {
                    PLW.Opening_Equiv_SupportingGTSetback = check1;
                }
                else
                {
                    PLW.Opening_Equiv_SupportingGTSetback = check2;
                }
                string st1 = "ý" + PLW.RoofMass.ToString() + "  kg/m²ý" + OrigMember.ScenarioDesign.qRoof.ToString("##0.00") + " kPa";
                // st1 goes after each piece, so the roof mass and qRoof text appears four times in
                // OpeningData.
                PLW.OpeningData = sval + st1 + sRoof + st1 + sRoof1 + st1 + sRoof2 + st1;
            }
            else
            {
                // The unticked branch clears Opening_Equiv_SupportingGTSetback, which is the field
                // TestOpenings reads for this calculation type.
                PLW.Opening_Equiv_SupportingGTSetback = 0;
            }
            Count = Count + 1;

        }

    }

    /// <summary>
    /// Tests each wall load on its own against a fresh clone of the original scenario, sizing up
    /// the joist through CheckResults until it passes or no larger size is left. Passing results
    /// are recorded in m_WallMembers. The first failure shows a message and stops, and UpdateOutput
    /// runs only when every tested wall passed.
    /// </summary>
    private async void TestOpenings()
    {
        short LN;
        calsavikPointLoad_Wall PointLoad;
        calsavikPointLoad_Wall AltPointLoad;

        bool DeflectionOk = true;
        calsavikSCR_InputField Deflectionchkbxgrp = null;
        // Picks the double I-joist option that belongs to the current calculation type.
        switch (mCalcType)
        {
            case CalculatorPostProcessEventArgs.eCalcType.WallsSupportingTG:
                Deflectionchkbxgrp = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("CONSIDER_DOUBLE_IJOIST_WALLTG", false);
                break;
            case CalculatorPostProcessEventArgs.eCalcType.LintelSupportingTG:
                Deflectionchkbxgrp= ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("CONSIDER_DOUBLE_IJOIST_LINTELTG", false);
                break;            
            case CalculatorPostProcessEventArgs.eCalcType.WallsSupportingGT:
                Deflectionchkbxgrp= ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("CONSIDER_DOUBLE_IJOIST_WALLGT", false);
                break;            
            case CalculatorPostProcessEventArgs.eCalcType.LintelSupportingGT:
                Deflectionchkbxgrp = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("CONSIDER_DOUBLE_IJOIST_LINTELGT", false);
                break;

        }

        // If the field is not found, DeflectionOk stays true, which lets a doubled I-joist pass.
        if(Deflectionchkbxgrp !=null)
            DeflectionOk = ((calsavikSCR_Input)Deflectionchkbxgrp).Value.ToLower()=="true";
        calsavikCS_MaxDDPerSpan MaxDDForOpening = null;
        double[] MatrixLoadData =new double[1];
        double MatrixLoadDataOH1 = 0;
        double MatrixLoadDataOH2 = 0;

        bool PL;
        bool exitloop;
        string errMsg = "";
        calsavikCS_MatrixCollatedScenarioResults savedresults = new calsavikCS_MatrixCollatedScenarioResults();

        // Works out the EIEQ data once. Every test scenario below gets its own copy.
        CopyOfMemberScenario.PointLoadDynamicForOpenings(ref MatrixLoadData, ref MatrixLoadDataOH1, ref MatrixLoadDataOH2, ref errMsg);
        // Must run before the loop, since passing results are matched by text to the entries it
        // creates.
        PopulateWallMembers();

        try
        {
            bool passed = true;
            for (LN = 0; LN <= CopyOfMemberScenario.AllLoads.PointLoadWallColl.Count - 1; LN++)
            {
                // A clone, so setting Opening here leaves CopyOfMemberScenario's load unchanged.
                PointLoad = (calsavikPointLoad_Wall)CopyOfMemberScenario.AllLoads.PointLoadWallColl[(int)LN].Clone();

                // The real opening is kept so it can be put back after the test.
                double TrueOpening = PointLoad.Opening;
                switch (mCalcType)
                {
                    case CalculatorPostProcessEventArgs.eCalcType.WallsSupportingTG:
                        // Rounds the equivalent for this calculation type to a whole opening. A
                        // wall that is unticked or rounds to 0 or less is skipped below.
                        PointLoad.Opening = (int)Math.Round(PointLoad.Opening_Equiv_TG);
                        break;
                    case CalculatorPostProcessEventArgs.eCalcType.LintelSupportingTG:
                        PointLoad.Opening = (int)Math.Round(PointLoad.Opening_Equiv_LintelSupportingTG);
                        break;
                    case CalculatorPostProcessEventArgs.eCalcType.WallsSupportingGT:
                        PointLoad.Opening = (int)Math.Round(PointLoad.Opening_Equiv_GTSetback);
                        break;
                    case CalculatorPostProcessEventArgs.eCalcType.LintelSupportingGT:
                        PointLoad.Opening = (int)Math.Round(PointLoad.Opening_Equiv_SupportingGTSetback);
                        break;
                }

                if (PointLoad.Opening > 0)
                {


                    // Each wall gets its own scenario, cloned from the original so that the
                    // section sizing from an earlier wall does not carry over.
                    calsavikCS_ScenarioDesign AlterScenarioMember = OrigMember.ScenarioDesign.CloneWithoutResults();


                    // A copy of the array, so CheckResults and the engine cannot change the shared
                    // MatrixLoadData.
                    AlterScenarioMember.EIEQ=new double[MatrixLoadData.Length];
                    Array.Copy(MatrixLoadData, AlterScenarioMember.EIEQ, MatrixLoadData.Length);
                    AlterScenarioMember.EIEQOH1 = MatrixLoadDataOH1;
                    AlterScenarioMember.EIEQOH2 = MatrixLoadDataOH2;


                    // The scenario keeps only the load under test, plus any other walls on the
                    // same span with their opening set to 0.
                    AlterScenarioMember.AllLoads.PointLoadWallColl.Clear();
                    AlterScenarioMember.AllLoads.PointLoadWallColl.Add(PointLoad);
                    PointLoad.TestThisOpening = true;
                    //Now loop through the loads to ignore any that have the same span no as the one being processed
                    short Spanno = (short)PointLoad.SpanNo;
                    for (int Cnt = 0; Cnt <= CopyOfMemberScenario.AllLoads.PointLoadWallColl.Count - 1; Cnt++)
                    {
                        AltPointLoad = CopyOfMemberScenario.AllLoads.PointLoadWallColl[Cnt];
                        // The & is used as a logical AND of two bools, so both sides are always
                        // evaluated.
                        if ((AltPointLoad.SpanNo == Spanno) & Cnt != LN)
                        {
                            //Ignore this one
                            calsavikPointLoad_Wall TempPL = (calsavikPointLoad_Wall)AltPointLoad.Clone();
                            TempPL.Opening = 0;
                            AlterScenarioMember.AllLoads.PointLoadWallColl.Add(TempPL);

                        }

                    }

                    // The loads are sorted after adding, since the loads on the same span are
                    // appended after the one under test.
                    AlterScenarioMember.AllLoads.BubbleSortWallPointLoads();
                    exitloop = false;

                    // Each pass runs the engine on the current section. CheckResults either ends
                    // the loop or changes AlterScenarioMember's section so the next pass tests a
                    // bigger member.
                    do
                    {
                        // Resets the RLW before each run; the value left after the last run is the
                        // one recorded when the load passes.
                        PointLoad.Opening_Equiv_RLW = 0;

                        PL = AlterScenarioMember.RunPointLoads(ref MaxDDForOpening);
                        savedresults = AlterScenarioMember.Results;
                        
                        CheckResults(ref PL, ref exitloop, PointLoad, AlterScenarioMember,  MaxDDForOpening, ref DeflectionOk, ref savedresults);
                    } while (!exitloop);

                    PointLoad.TestThisOpening = false;

                    if (PL)
                    {
                        // The wall is matched by text; every entry with the same text gets the
                        // scenario.
                        for (int k = 0; k <= Information.UBound(m_WallMembers, 1); k++)
                        {

                            if ((PointLoad.Text ?? "") == (m_WallMembers[k].Text ?? ""))
                            {
                                m_WallMembers[k].Scenario = AlterScenarioMember;
                                m_WallMembers[k].EquivRLW = (decimal)PointLoad.Opening_Equiv_RLW;

                            }

                        }

                    }
                    else
                    {
                        await Globals.MessageBox("designIT has tried all depth options for joists to support the concentrated load conditions entered. Please select a deeper floor joist or use an alternate product to support jamb studs around openings.");
                        passed = false;
                        break;
                    }
                   
                }

                // PointLoad is the same object held in AlterScenarioMember, so a recorded scenario
                // ends up with the wall's true opening.
                PointLoad.Opening = (int)Math.Round(TrueOpening);

            }

            if (passed)
                UpdateOutput();

        }
        catch (Exception ex)
        {
            // Errors are shown in a message box instead of going to HandleException as in
            // CalcClicked.
            await Globals.MessageBox(ex.Message);
        }
       

    }

    /// <summary>
    /// Rebuilds m_WallMembers with one entry for each ticked wall, holding its text and span number
    /// from the original scenario. With no ticked walls, the array keeps a single blank entry.
    /// </summary>
    private void PopulateWallMembers()
    {
        int mn = 0;
        int wi = 0;
        // Starts with a size of 1; the first ticked wall fills index 0 without growing the array.
        m_WallMembers = new structWallMembers[1];

        var wgrp = ((calsavikSCR_InputFieldCollection)ViewModel.ScreenObj).FindInputField("FJCALC_WALLS_GRP", false);

        foreach (var wall in wgrp.ChildInputFields)
        {
            if (((calsavikSCR_Input)wall).Value.ToLower() == "true")
            {
                Array.Resize(ref m_WallMembers, mn + 1);
                // mn counts ticked walls; wi follows the tick box position, which matches the load
                // list.
                m_WallMembers[mn].Text = OrigMember.ScenarioDesign.AllLoads.PointLoadWallColl[wi].Text;
                m_WallMembers[mn].SpanNo = OrigMember.ScenarioDesign.AllLoads.PointLoadWallColl[wi].SpanNo;
                mn++;
            }
            wi++;
        }

    }

    /// <summary>
    /// Writes the result text and fills m_AdditionalMembers, one for each distinct product and
    /// section. Each is shown once, with rows for every wall that uses it. Walls with no recorded
    /// scenario are left out. Finally it swaps the image panel for the output panel and enables
    /// Accept.
    /// </summary>
    private void UpdateOutput()
    {
        string MemKey;
        short ln;
        bool ExistingMembers;
        string[] PrchSchd = new string[1];
        string msg = "";
        string tgssabbrev = "";
        calsavikPointLoad_Wall OrigPL;

        m_AdditionalMembers = new();    


        lblOutput.Text = "";
        lblOutputHeader.Text = OrigMember.ScenarioDesign.ProductAndSection.ToStringPretty() + " as the common floor joist.";

        // Every additional member gets this same comma list of all ticked walls.
        for (ln = 0; ln <= Information.UBound(m_WallMembers, 1); ln++)
        {
            if (string.IsNullOrEmpty(tgssabbrev))
                tgssabbrev = m_WallMembers[ln].Text;
            else
                tgssabbrev += "," + m_WallMembers[ln].Text;
        }

        for (ln = 0; ln <= Information.UBound(m_WallMembers, 1); ln++)
        {
            // A wall whose load is absorbed by the common joist was not tested and needs no member.
            if (m_WallMembers[ln].Scenario == null)
                continue;
            MemKey = ((m_WallMembers[ln].Scenario).ProductAndSection).ToString();
            // Reads the load at the same index ln as the m_WallMembers entry.
            OrigPL = CopyOfMemberScenario.AllLoads.PointLoadWallColl[ln];
            ExistingMembers = false;
            // PrchSchd starts with one null entry and collects the product keys already reported.
            // A key found there means that product's rows were written already.
            for (short lb = 0; lb <= Information.UBound(PrchSchd, 1); lb++)
            {
                if ((MemKey ?? "") == (PrchSchd[lb] ?? ""))
                {
                    ExistingMembers = true;
                    break;
                }
            }

            if (ExistingMembers == false)
            {
                // Grows the array by one and puts the new key in the last place.
                Array.Resize(ref PrchSchd, Information.UBound(PrchSchd, 1) + 1 + 1);
                PrchSchd[Information.UBound(PrchSchd, 1)] = MemKey;


                PostProcessAdditionalMember calcpostproc= new PostProcessAdditionalMember();
                calcpostproc.Walls = tgssabbrev;
                calcpostproc.Scenario = m_WallMembers[ln].Scenario;
                calcpostproc.InstallNotes = new List<calsavikCS_InstallationNote>();
                // Bearing notes for the chosen scenario come first; the trimmer note, when added,
                // comes after them.
                var thenote = CalculatorModel.BearingNotes(calcpostproc.Scenario);
                
                foreach (var n in thenote)
                    calcpostproc.InstallNotes.Add(n);
                // A negative span number gets the continuous end-trimmer note.
                if (m_WallMembers[ln].SpanNo < 0)
                {
                    var n = new calsavikCS_InstallationNote();
                    n.ShortText= "End trimmer should be continuous for two or more  joist spacings beyond the joist supporting the concentrated load";
                    calcpostproc.InstallNotes.Add(n);
                }
                m_AdditionalMembers.Add(calcpostproc);

                // Copies the engine's equivalent RLW back from the value recorded for this wall.
                CopyOfMemberScenario.AllLoads.PointLoadWallColl[ln].Opening_Equiv_RLW = (double)m_WallMembers[ln].EquivRLW;

                msg = (m_WallMembers[ln].Scenario).ProductAndSection.ToStringPretty();
                // Walls get the "stud/s" wording and lintels the "each jamb stud" wording; both
                // parts of the | are always evaluated.
                if (mCalcType == CalculatorPostProcessEventArgs.eCalcType.WallsSupportingTG | mCalcType == CalculatorPostProcessEventArgs.eCalcType.WallsSupportingGT)
                {
                    AddOutputRow("   For wall " + m_WallMembers[ln].Text + " use " + msg + " under stud/s supporting concentrated loads.");
                }
                else
                {
                    AddOutputRow("   For wall " + m_WallMembers[ln].Text + " use " + msg + " under each jamb stud.");
                }


                // Later walls that share this product and section get their rows here, since the
                // outer loop will find their key in PrchSchd and skip them.
                for (short lm = (short)(ln + 1); lm <= Information.UBound(m_WallMembers, 1); lm++)
                {
                    if (m_WallMembers[lm].Scenario != null && (MemKey ?? "") == (((m_WallMembers[lm].Scenario).ProductAndSection).ToString() ?? ""))
                    {
                        if (mCalcType == CalculatorPostProcessEventArgs.eCalcType.WallsSupportingTG | mCalcType == CalculatorPostProcessEventArgs.eCalcType.WallsSupportingGT)
                        {
                            AddOutputRow("   For wall " + m_WallMembers[lm].Text + " use " + msg + " under stud/s supporting concentrated loads.");
                        }
                        else
                        {
                            AddOutputRow("   For wall " + m_WallMembers[lm].Text + " use " + msg + " under each jamb stud.");
                        }
                    }
                }
            }
        }

        // Shows the results in place of the help image and enables Accept, which DataEntryChanged
        // turns off again after any edit.
        stckImage.IsVisible = false;
        stckOutput.IsVisible = true;
        btnAccept.IsEnabled = true;
    }

    /// <summary>
    /// Adds a line to lblOutput, putting a CR-LF before it unless the label is empty.
    /// </summary>
    void AddOutputRow(string sText)
    {
        if(!string.IsNullOrEmpty(lblOutput.Text))
            lblOutput.Text += "\r\n";
        lblOutput.Text += sText;

    }

    /// <summary>
    /// Decides one sizing step for TestOpenings' loop. If the engine run passed, it also compares
    /// the opening's deflection difference with the mean of the with-RLW and without-RLW runs. On a
    /// pass it sets ExitLoop. Otherwise it moves CheckMember to the next member: a single non-solid
    /// section becomes a double, then the default solid product, then deeper solid sizes. ExitLoop
    /// is set, with a fail, once no deeper size exists.
    /// </summary>
    private void CheckResults(ref bool PointLoadPassed, ref bool ExitLoop, calsavikPointLoad_Wall PointLoad, calsavikCS_ScenarioDesign CheckMember, calsavikCS_MaxDDPerSpan MaxDDForOpening, ref bool IncreaseIbeam,ref calsavikCS_MatrixCollatedScenarioResults  SaveResults)
    {
        short L;
        calsavikCS_MaxDDPerSpan MaxDDUpsized = null;
        calsavikCS_MaxDDPerSpan MaxDDDownsized = null;
        calsavikCS_MatrixCollatedScenarioResults TestResults =new calsavikCS_MatrixCollatedScenarioResults();
        int Depth;
        int Breadth;
        int nint;
        calsavikPointLoad_Wall TestPL;

        calsavikCS_ScenarioDesign TempMember;

        if (PointLoadPassed) //is deflection satisfactory with two supports?
        {
            TestResults = new calsavikCS_MatrixCollatedScenarioResults();
            // Both deflection runs use a fresh clone carrying the common joist's product and
            // section, not the size being tested.
            TempMember = Globals.CurrentJobElement.CurrentAnalysis.CloneScenarioMember(CheckMember, CopyOfMemberScenario.ProductAndSection);
            short count = (short)(TempMember.AllLoads.PointLoadWallColl.Count - 1);
            // Clears the adjacency values and test flags on every load, then copies them back onto
            // the one at the same start position as the load under test.
            for (L = 0; L <= count; L++)
            {
                TestPL = TempMember.AllLoads.PointLoadWallColl[(int)L];
                TestPL.G42Adjacent = 0;
                TestPL.G45Adjacent = 0;
                TestPL.TestThisOpening = false;

                if (TestPL.Position.StartPos == PointLoad.Position.StartPos)
                {
                    TestPL.G42Adjacent = PointLoad.G42Adjacent;
                    TestPL.G45Adjacent = PointLoad.G45Adjacent;
                    TestPL.TestThisOpening = PointLoad.TestThisOpening;
                }
            }


            // The two clones are set up the same way; only the engine call differs, one with the
            // RLW and one without.
            TempMember.PointLoad_DeflDiff_WithRLW(ref MaxDDUpsized);

            TempMember = Globals.CurrentJobElement.CurrentAnalysis.CloneScenarioMember(CheckMember, CopyOfMemberScenario.ProductAndSection);
            short count1 = (short)(TempMember.AllLoads.PointLoadWallColl.Count - 1);

            for (L = 0; L <= count1; L++)
            {
                TestPL = TempMember.AllLoads.PointLoadWallColl[(int)L];
                TestPL.G42Adjacent = 0;
                TestPL.G45Adjacent = 0;
                TestPL.TestThisOpening = false;
                if (TestPL.Position.StartPos == PointLoad.Position.StartPos)
                {
                    TestPL.G42Adjacent = PointLoad.G42Adjacent;
                    TestPL.G45Adjacent = PointLoad.G45Adjacent;
                    TestPL.TestThisOpening = PointLoad.TestThisOpening;
                }
            }

            TempMember.PointLoad_DeflDiff_NoRLW(ref MaxDDDownsized);

            // Each difference, for overhang 1, overhang 2 and the load's span when SpanNo > 0,
            // must lie within 2 × (Spacing / 275) of the mean. For example, a spacing of 550 gives
            // a limit of 4.
            if (Math.Abs(MaxDDForOpening.OH1DD - (MaxDDUpsized.OH1DD + MaxDDDownsized.OH1DD) / 2) > 2 * (CopyOfMemberScenario.Spacing / 275))
                PointLoadPassed = false;
            else if (Math.Abs(MaxDDForOpening.OH2DD - (MaxDDUpsized.OH2DD + MaxDDDownsized.OH2DD) / 2) > 2 * (CopyOfMemberScenario.Spacing / 275))
                PointLoadPassed = false;
            else if (PointLoad.SpanNo > 0 && Math.Abs(MaxDDForOpening.get_SpanDD(PointLoad.SpanNo) - (MaxDDUpsized.get_SpanDD(PointLoad.SpanNo) + MaxDDDownsized.get_SpanDD(PointLoad.SpanNo)) / 2) > 2 * (CopyOfMemberScenario.Spacing / 275))
               
                PointLoadPassed = false;

        }

        string DefPro = calsavikSCR_General.GetDefaultSolidProduct(ViewModel.ScreenObj.Country, ViewModel.ScreenObj);

        // Taken together, these branches leave a doubled non-solid section passing only when
        // IncreaseIbeam is true, which comes from the ticked double-joist option.
        if (CheckMember.Product().CrossSection != calsavikEnumCrossSection.Solid & CheckMember.ProductAndSection.NumSections == 2 & PointLoadPassed)
        {
            if (IncreaseIbeam)
            {
                if (IncreaseIbeam==false)
                    PointLoadPassed = false;
            }
            else if (IncreaseIbeam == false)
                    PointLoadPassed = false;


        }

        if (PointLoadPassed)
        {
            ExitLoop = true;
            return;
        }
        // Depth and Breadth are rounded display sizes, used to find the next size up.
        Depth = (int)Math.Round(CheckMember.Section().DepthDisplay);
        Breadth = 0;
        calsavikCS_Product TestProduct;
        calsavikCS_Product ProductToUse=null;
        if (CheckMember.Product().CrossSection == calsavikEnumCrossSection.Solid)
            ProductToUse = CheckMember.Product();

        // The first step up for an I-joist is to double it and rerun; the product stays the same.
        if (CheckMember.Product().CrossSection != calsavikEnumCrossSection.Solid & CheckMember.ProductAndSection.NumSections == 1)
        {
            CheckMember.ProductAndSection.NumSections =2;
            return;
        }

        // A doubled I-joist that still fails is swapped for the country's default solid product.
        // Starting from nint 1, GetNextDepthSize gives its first size after the current depth, and
        // the section is looked up by "depth x breadth".
        if (CheckMember.Product().CrossSection != calsavikEnumCrossSection.Solid & CheckMember.ProductAndSection.NumSections == 2)
        {
            SaveResults = new calsavikCS_MatrixCollatedScenarioResults();
            nint = 1;
             TestProduct = Globals.CurrentJobElement.CurrentAnalysis.ProductCollection.Item(DefPro, true);
            TestProduct.SizeList().GetNextDepthSize(ref nint, ref Depth, ref Breadth);
            CheckMember.ProductAndSection.NumSections=nint;
            CheckMember.ProductAndSection.Product = TestProduct;
            CheckMember.ProductAndSection.Section = (calsavikCS_Section) TestProduct.SizeList().SolidItem(Depth + " x " + Breadth, true);
            ProductToUse = TestProduct;
            return;
        }           
        
        // Only solid members reach this point, so ProductToUse is the member's own product.
        CheckMember.ProductAndSection.Product = ProductToUse;
        Breadth = (int)Math.Round(CheckMember.ProductAndSection.Section.BreadthDisplay);
        nint = CheckMember.ProductAndSection.NumSections;
        // When no deeper size is left, ExitLoop ends the loop with PointLoadPassed false, and
        // TestOpenings then shows the "tried all depth options" message.
        if(ProductToUse.SizeList().GetNextDepthSize(ref nint, ref Depth, ref Breadth))

        {
             CheckMember.ProductAndSection.NumSections = nint;
            CheckMember.ProductAndSection.Section = (calsavikCS_Section)    ProductToUse.SizeList().SolidItem(Depth + " x " + Breadth , true);
        }
        else
            ExitLoop = true;

    }

    /// <summary>
    /// Shows the help image linked to the clicked entry image. An alternative display action takes
    /// priority over the field's focus action.
    /// </summary>
    private async void ImgButtonClicked(object Sender, ImageClickedEventArgs args)
    {
        string action;
        if (args.AltDisplyActn != null)
            action = args.AltDisplyActn.ID;
        else
            action = args.InptField.FocusAction;

        if (!string.IsNullOrWhiteSpace(action))
        {
            DisplayAction(action, null);
        }
    }

    /// <summary>
    /// Waits until the popup has a parent, and so a size, before showing the first field's help
    /// image; mInit keeps this to the first such change.
    /// </summary>
    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName.ToLower()=="parent" && !mInit)
        {
            mInit = true;
            DisplayAction( ViewModel.ScreenObj.InputFields[0].FocusAction, null);
        }
    }

    /// <summary>
    /// Replaces the image panel with a new ImageContentView and hides the output panel. The action
    /// is processed and drawn only when actionid is not empty, at the popup's width less 350 and
    /// half its height.
    /// </summary>
    private void DisplayAction(string actionid, List<string> backactionid)
    {
        stckImage.Children.Clear();

        ImagesView = new ImageContentView(null);
        ImagesView.ImageClicked += ImageClicked;
        ImagesView.HorizontalOptions = LayoutOptions.FillAndExpand;
        ImagesView.VerticalOptions = LayoutOptions.FillAndExpand;
        ImagesView.BackgroundColor = Colors.White;
        Size imageViewSize = new Size(Size.Width - 350, Size.Height / 2.0);

        stckImage.Children.Add(ImagesView);
        stckImage.IsVisible = true;
        stckOutput.IsVisible = false;
        if (!string.IsNullOrEmpty(actionid))
        {
            ImagesView.ProcessAction(actionid, imageViewSize, backactionid);
            ImagesView.DisplayAction(imageViewSize);
        }
    }

    /// <summary>
    /// Passes the last results back and closes. This only happens when a handler is attached.
    /// </summary>
    private void btnAccept_Clicked(object sender, EventArgs e)
    {
        if (AcceptPressed != null)
        {
            var retArgs = new CalculatorPostProcessEventArgs(mCalcType, m_AdditionalMembers, OrigMember, mSpansSupportImage);
            AcceptPressed.Invoke(this, retArgs);
            Close();
        }
    }

    /// <summary>
    /// Moves to a sub-image's action and passes its parent action so that back navigation works.
    /// </summary>
    private void ImageClicked(object sender, SubImageClickedEventArgs e)
    {
        DisplayAction(e.ActionId, e.ParentActionId);
    }

    private void btnClose_Clicked(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Any edit makes the shown results out of date, so Accept stays off until the next successful
    /// UpdateOutput.
    /// </summary>
    private void DataEntryChanged(object sender, EventArgs e)
    {
        btnAccept.IsEnabled=false;
    }
}
