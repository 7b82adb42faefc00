/*
 * Edits the concentrated floor-area point loads on a beam. SetFloorAreas takes clones of the
 * screen's loads and the beam length, then resets the entry form. AddConcentratedFloorArea turns
 * the form fields into a new load positioned from the left end, names it P1, P2 and so on, and
 * resets the form again. Removing a load renumbers the rest, and GetFloorAreas hands the edited
 * list back as a new List. For commercial floors a live-load button is shown instead of the combo
 * of the analysis's live loads.
 */
using solsaFen;
using solsaFen.calsavikLoads;
using solsaFen.Parameters;
using designIT7.Helpers;
using Microsoft.Maui.Controls;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace designIT7.ViewModels
{
    public class FloorAreaViewModel : BaseViewModel
    {
        public ObservableRangeCollection<calsavikPointLoad_FloorConcentrated> FloorAreaItems { get; set; }
        public ObservableRangeCollection<string> FloorMassDropDownItems { get; set; }
        public ObservableRangeCollection<string> LiveLoads { get; set; }
        public ObservableRangeCollection<string> PosFromList { get; set; }

        /// <summary>
        /// isCommercial shows the live-load button and hides the combo. Without defaultLL, the text
        /// falls back to the first live load in the analysis, so that collection must not be empty.
        /// </summary>
        public FloorAreaViewModel(bool isCommercial, string defaultLL = "")
        {
            FloorAreaItems = new ObservableRangeCollection<calsavikPointLoad_FloorConcentrated>();
            FloorMassDropDownItems = new ObservableRangeCollection<string>() { "40", "100" };
            LiveLoads = new ObservableRangeCollection<string>();
            LiveLoads.AddRange(Globals.CurrentJobElement.CurrentAnalysis.LiveLoadCollection.LiveLoadList(), NotifyCollectionChangedAction.Add);
            PosFromList = new ObservableRangeCollection<string>() { "From left", "From right" };
            LLButtonVisible = isCommercial;
            LLComboVisible = !isCommercial;
            if (!string.IsNullOrEmpty(defaultLL))
            {
                CommLLText = defaultLL;
            }
            else
            {
                CommLLText = Globals.CurrentJobElement.CurrentAnalysis.LiveLoadCollection[0].ToStringPretty;
            }
        }

        public void SetFloorAreas(ScreenViewModel screenviewmodel)
        {
            BeamLength = screenviewmodel.SpanSuppColl.TotalLengthSpansAndSupports;
            List<calsavikPointLoad_FloorConcentrated> AllFloor = new List<calsavikPointLoad_FloorConcentrated>();
            //Copy the floor elements not the reference
            foreach (calsavikPointLoad_FloorConcentrated floorload in screenviewmodel.AllLoads.PointLoadFloorConcentratedColl)
            {
                AllFloor.Add((calsavikPointLoad_FloorConcentrated)floorload.Clone());
            }
            FloorAreaItems.ReplaceRange(AllFloor);

            this.FloorMass = FloorMassDropDownItems[0];
            StartNewFloorArea();
        }

        /// <summary>
        /// The mass choices are replaced in place, so the bound collection instance stays the same.
        /// </summary>
        public void RebuildFloorMassList(List<string> orc)
        {
            var neworc = new ObservableRangeCollection<string>();
            foreach (string item in orc)
            {
                neworc.Add(item);
            }
            FloorMassDropDownItems.ReplaceRange(neworc);
        }

        public List<calsavikPointLoad_FloorConcentrated> GetFloorAreas()
        {
            var floorlist = new List<calsavikPointLoad_FloorConcentrated>(FloorAreaItems);
            return floorlist;
        }

        private string mCommLLText;
        public string CommLLText
        {
            get { return mCommLLText; }
            set
            {
                SetProperty(ref mCommLLText, value, "CommLLText");
            }
        }

        private string mLocateFrom;
        public string LocateFrom
        {
            get { return mLocateFrom; }
            set
            {
                SetProperty(ref mLocateFrom, value, "LocateFrom");
            }
        }

        private bool mLLButtonVisible;
        public bool LLButtonVisible
        {
            get { return mLLButtonVisible; }
            set
            {
                SetProperty(ref mLLButtonVisible, value, "LLButtonVisible");
            }
        }

        private bool mLLComboVisible;
        public bool LLComboVisible
        {
            get { return mLLComboVisible; }
            set
            {
                SetProperty(ref mLLComboVisible, value, "LLComboVisible");
            }
        }

        private bool mAddEnabled;
        public bool AddEnabled
        {
            get { return mAddEnabled; }
            set
            {
                SetProperty(ref mAddEnabled, value, "AddEnabled");
            }
        }

        private string mSelectedLiveLoad;
        public string SelectedLiveLoad
        {
            get { return mSelectedLiveLoad; }
            set
            {
                SetProperty(ref mSelectedLiveLoad, value, "SelectedLiveLoad");
            }
        }

        private string mPosition;
        public string Position
        {
            get { return mPosition; }
            set
            {
                SetProperty(ref mPosition, value, "Position");
            }
        }

        private string mFloorArea;
        public string FloorArea
        {
            get { return mFloorArea; }
            set
            {
                SetProperty(ref mFloorArea, value, "FloorArea");
            }
        }

        private string mFloorMass;
        public string FloorMass
        {
            get { return mFloorMass; }
            set
            {
                SetProperty(ref mFloorMass, value, "FloorMass");
            }
        }

        /// <summary>
        /// This is set from the screen's total length of spans and supports and is used to convert
        /// positions measured from the right.
        /// </summary>
        public decimal BeamLength;

        public void AddConcentratedFloorArea()
        {
            calsavikPointLoad_FloorConcentrated xNewFloor = new calsavikPointLoad_FloorConcentrated();
            xNewFloor.LocateFrom = this.mLocateFrom;
            int xr;
            // A position, mass or area that fails to parse becomes 0.
            int.TryParse(this.mPosition, out xr);
            // Only the exact text "From left" measures from the left; any other value, null
            // included, is treated as from the right. For example, on a beam of 6000, a load at
            // 1500 from the right gets position 4500.
            if (this.mLocateFrom == "From left")
            {
                xNewFloor.Position = new calsavikCS_Position(xr, 0);

            }
            else
            {
                xNewFloor.Position = new calsavikCS_Position(BeamLength - xr, 0);
            }
            // DistToSupp keeps the distance as entered, whichever end it was measured from.
            xNewFloor.DistToSupp = xr;
            int.TryParse(this.mFloorMass, out xr);
            xNewFloor.FloorMass = xr;
            decimal xd;
            decimal.TryParse(this.mFloorArea, out xd);
            xNewFloor.Area = xd;
            // The live load comes from the combo selection, SelectedLiveLoad, and not from
            // CommLLText.
            xNewFloor.LiveLoad = new calsavikCS_LiveLoad(this.mSelectedLiveLoad);
            // Names follow the list size, so after three loads the next one is P4.
            xNewFloor.Text = "P" + (FloorAreaItems.Count + 1).ToString();
            FloorAreaItems.Add(xNewFloor);
            StartNewFloorArea();
        }

        /// <summary>
        /// Resets the form to its defaults; both FloorMassDropDownItems and LiveLoads must have an
        /// item at index 0.
        /// </summary>
        public void StartNewFloorArea()
        {
            LocateFrom = "From left";
            Position = "";
            FloorArea = "";
            FloorMass = FloorMassDropDownItems[0];
            SelectedLiveLoad = LiveLoads[0];
        }

        public Microsoft.Maui.Controls.Command<calsavikPointLoad_FloorConcentrated> RemovePointLoadCommand
        {
            get
            {
                // A new command is built on each read.
                return new Microsoft.Maui.Controls.Command<calsavikPointLoad_FloorConcentrated>((pl) =>
                {
                    FloorAreaItems.Remove(pl);
                    RenumberPointLoads();
                });
            }
        }

        /// <summary>
        /// Renames the loads P1 to Pn in list order; removing P2 from P1–P3 leaves P1 and P2.
        /// </summary>
        private void RenumberPointLoads()
        {
            var xLoop = 0;
            foreach (var pl in FloorAreaItems)
            {
                xLoop++;
                pl.Text = "P" + xLoop.ToString();
            }
        }
    }
}
