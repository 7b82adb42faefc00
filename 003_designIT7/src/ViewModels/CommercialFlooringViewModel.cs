/*
 * Lists plywood flooring options for a commercial floor and lets the user accept one into the
 * input field passed in. The constructor records the loads and joist spacing, picks the first
 * plywood name found in the current analysis, keeps every plywood section with that name, and runs
 * the analysis once. PerformCalculate sends the settings to the simple-design engine as a text
 * string and turns each result into a PlywoodFlooringResults row, pairing results with sections by
 * position. Selecting a row sets AcceptEnabled, and AcceptLoad writes the chosen section back into
 * the field and raises Accepted.
 */
using solsaFen;
using solsaFen.Parameters;
using solsaFen.Engineering_Simple;
using galriTia;
using designIT7.Helpers;
using designIT7.Models;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace designIT7.ViewModels
{
    public class CommercialFlooringViewModel : BaseViewModel
    {
        public ObservableRangeCollection<PlywoodFlooringResults> FlooringItems { get; set; }

        public EventHandler<CommercialFlooringEventArgs> Accepted;

        /// <summary>
        /// chhfld is kept and later updated by AcceptLoad. inDeadLoad is parsed to a number for the
        /// analysis, while inLiveLoad is passed on as raw text.
        /// </summary>
        public CommercialFlooringViewModel(calsavikSCR_InputFieldLabelAndCommand chhfld, string inDeadLoad, string inLiveLoad, string Spacing)
        {
            AcceptEnabled = false;
            this.mchhfld = chhfld;
            ProductSection = chhfld.ButtonText;
            mJoistSpacing = Spacing;

            // A dead load that fails to parse leaves mdblDeadLoad at 0, yet the label below still
            // shows the original text.
            double.TryParse(inDeadLoad, out this.mdblDeadLoad);
            this.mRawLiveLoad = inLiveLoad;

            this.DeadLoad = $"Dead load: {inDeadLoad} {"kg/m²"}";
            this.LiveLoad = $"Live load: {inLiveLoad}";

            List<string> PlywoodTypes = new List<string>();
            // Duplicates are skipped, so PlywoodTypes holds each name once, in the order first
            // met; only the first name becomes Product.
            foreach (calsavikCS_PlywoodSection ply in Globals.CurrentJobElement.CurrentAnalysis.PlywoodCollection)
            {
                if (!PlywoodTypes.Contains(ply.PlyName)) { PlywoodTypes.Add(ply.PlyName); }
            }

            if (PlywoodTypes.Count > 0)
            {
                Product = PlywoodTypes[0];
            }
            else
            {
                // Building this view model fails outright when the analysis holds no plywood
                // sections.
                throw new Exception("There is no plywood on file");
            }

            mPlywoodItems = new List<calsavikCS_PlywoodSection>();
            // This second pass keeps the sections of the chosen product in collection order, and
            // PerformCalculate relies on that order when it matches results.
            foreach (calsavikCS_PlywoodSection ply in Globals.CurrentJobElement.CurrentAnalysis.PlywoodCollection)
            {
                if (Product == ply.PlyName) { this.mPlywoodItems.Add(ply); }
            }

            // The first run passes a thickness of 0 as PLYTHICK.
            PerformCalculate(0);
        }

        private void PerformCalculate(int PlyThickness)
        {
            //Create report for display
            calsavikCS_SimpleDesign simplist = Globals.CurrentJobElement.CurrentAnalysis.CreateSimpleDesign(Globals.CurrentJobElement.CurrentJob);
            calsavikColl_CalcResults_AllSimple allres = null;

            // Settings go to AnalyseMember as KEY=VALUE pairs separated by '|', for example
            // "SCREEN=PLYFLOOR|ALLOWCONFIG2=FALSE|SPACING=450|PLYTHICK=0|…".
            var analysisData = "SCREEN=PLYFLOOR|";
            analysisData += "ALLOWCONFIG2=FALSE|";
            analysisData += "SPACING=" + this.mJoistSpacing + "|";
            analysisData += "PLYTHICK=" + PlyThickness.ToString() + "|";
            analysisData += "COMM_DEAD_LOAD=" + this.mdblDeadLoad.ToString() + "|";
            analysisData += "COMM_LIVE_LOAD=" + this.mRawLiveLoad + "|";
            analysisData += "PLYPRODUCT=" + this.Product + "|";
            analysisData += "PROD=HYSPAN";
            simplist.AnalyseMember(analysisData, out allres, true);

            FlooringItems = new ObservableRangeCollection<PlywoodFlooringResults>();
            int j = 0;
            // The j-th result is matched to the j-th entry of mPlywoodItems, so the engine must
            // return results in that same order and no more of them than there are sections.
            foreach (calsavikCS_SimpleCalcResults res in allres)
            {
                calsavikCS_PlywoodSection xply = this.mPlywoodItems[j];
                calsavikCS_Product xpro = Globals.CurrentJobElement.CurrentAnalysis.ProductCollection.Item(xply.ProductId, true);
                PlywoodFlooringResults flooritem = new PlywoodFlooringResults();
                flooritem.StressGrade = xpro.ProductId;
                flooritem.Thickness = xply.Thickness;
                // The display text is built from the thickness, the product description with "ply"
                // removed, and the product name.
                flooritem.ProductSection = $"{xply.Thickness.ToString()} mm {xpro.ProductDescription.Replace("ply","")} {Product}";
                flooritem.RigidityRatio = res.RigidityRatioRaw;
                flooritem.RigidityRatioPretty = res.RigidityRatioSpansAndOHPretty();
                flooritem.CapacityRatio = res.CapacityRatio;
                flooritem.CapacityRatioPretty = res.CapacityRatioPretty();
                // The stiffness value passed on acceptance is the section's second moment IX
                // multiplied by the modulus E.X of its product.
                flooritem.EIX = (xply.IX * xpro.E.X);
                FlooringItems.Add(flooritem);
                j++;
            }
        }

        private calsavikSCR_InputFieldLabelAndCommand mchhfld;
        private double mdblDeadLoad;
        private string mRawLiveLoad;
        private string mJoistSpacing;
        private List<calsavikCS_PlywoodSection> mPlywoodItems;
        private string mProduct;
        public string Product
        {
            get { return mProduct; }
            set
            {
                SetProperty(ref mProduct, value, "Product");
            }
        }

        private string mLiveLoad;
        public string LiveLoad
        {
            get
            {
                return mLiveLoad;
            }
            set
            {
                SetProperty(ref mLiveLoad, value, "LiveLoad");
            }
        }

        private string mDeadLoad;
        public string DeadLoad
        {
            get
            {
                return mDeadLoad;
            }
            set
            {
                SetProperty(ref mDeadLoad, value, "DeadLoad");
            }
        }

        private PlywoodFlooringResults mFlooringSelectedItem;
        public PlywoodFlooringResults FlooringSelectedItem
        {
            get { return mFlooringSelectedItem; }
            set
            {
                SetProperty(ref mFlooringSelectedItem, value, "FlooringSelectedItem");
                if (mFlooringSelectedItem != null)
                {
                    // Accept is allowed only when both ratios are at least 1; clearing the
                    // selection disables it.
                    if (mFlooringSelectedItem.RigidityRatio >= 1 && mFlooringSelectedItem.CapacityRatio >= 1)
                    {
                        AcceptEnabled = true;
                    }
                    else
                    {
                        AcceptEnabled = false;
                    }
                }
                else
                {
                    AcceptEnabled = false;
                }

            }
        }

        private string mProductSection;
        public string ProductSection
        {
            get { return mProductSection; }
            set
            {
                SetProperty(ref mProductSection, value, "ProductSection");
            }
        }

        private bool mAcceptEnabled;
        public bool AcceptEnabled
        {
            get { return mAcceptEnabled; }
            set
            {
                SetProperty(ref mAcceptEnabled, value, "AcceptEnabled");
            }
        }

        private Command mAcceptLoad;
        public Command AcceptLoad
        {
            get
            {
                return mAcceptLoad ?? (mAcceptLoad = new Command(() =>
                {
                    // ButtonText and Value both take the selected row's section text.
                    this.mchhfld.ButtonText = this.mFlooringSelectedItem.ProductSection;
                    this.mchhfld.Value = this.mFlooringSelectedItem.ProductSection;
                    this.mchhfld.RefreshUIValue = true;
                    // The cast to int drops any fractional part of the thickness; EIX is handed on
                    // as a decimal.
                    var CommEventArgs = new CommercialFlooringEventArgs(Product, (int)mFlooringSelectedItem.Thickness, mFlooringSelectedItem.StressGrade, (decimal)mFlooringSelectedItem.EIX, this.mchhfld,"");
                    Accepted.Invoke(this, CommEventArgs);
                }));
            }
        }

    }
}
