/*
 * Holds the editor state for roof point loads on a beam: the bound string properties LocateFrom,
 * StartPosition, RoofArea and SelectedRM are parsed by AddRoofConcetratedLoad into a new load in
 * RoofConcentratedItems, after which the form is reset. SetRoofConcentratedLoads fills the list
 * and BeamLength from a ScreenViewModel and GetRoofConcentratedLoads hands the list back, so
 * BeamLength must be set before a load located from the right is added.
 */
using solsaFen;
using solsaFen.calsavikLoads;
using solsaFen.Material;
using solsaFen.Members;
using solsaFen.Parameters;
using CommunityToolkit.Mvvm.DependencyInjection;
using designIT7.Helpers;
using Microsoft.Maui.Graphics;
using Microsoft.UI.Xaml.Media.Imaging;
using SkiaSharp;
using SkiaSharp.Extended.Svg;

using Microsoft.Maui.Storage;

using Microsoft.VisualBasic;

namespace designIT7.ViewModels
{
    public class RoofLoadConcentratedViewModel : BaseViewModel
    {
        #region ObservableRangeCollections
        public ObservableRangeCollection<string> PosFromList { get; set; }
        public ObservableRangeCollection<calsavikPointLoad_RoofConcentrated> RoofConcentratedItems { get; set; }
        public ObservableRangeCollection<string> RMList { get; set; }
        #endregion
        #region Variables

        public decimal BeamLength;        // Updated whene passed because triggers Screen Preview!
        private int mNumFloorConcentratedLoads;
        private string mStartPosition;
        
        private string mEndPosition;
        private string mSelectedRM;
        private string mRoofArea;
        private string mLocateFrom;
        
        #endregion

        #region Constructors

        /// <summary>
        /// NumFloorConcentratedLoads offsets the labels of new roof loads so they follow on from
        /// the floor point loads.
        /// </summary>
        public RoofLoadConcentratedViewModel(int NumFloorConcentratedLoads)
        {
            mNumFloorConcentratedLoads = NumFloorConcentratedLoads;
            RoofConcentratedItems = new ObservableRangeCollection<calsavikPointLoad_RoofConcentrated>();
            
            // Roof mass choices for the picker; SelectedRM holds one of these strings and is
            // parsed as an int when a load is added.
            RMList = new ObservableRangeCollection<string>
            {
                "30",
                "40",
                "60",
                "75",
                "90"
            };
            PosFromList = new ObservableRangeCollection<string>
            {
                "From left",
                "From right"
            };
            // Puts the form fields at their defaults so the bound inputs start filled.
            StartNewRoofConcentratedLoad();
        }
        #endregion

        #region Properties

        public string StartPosition
        {
            get { return mStartPosition; }
            set { SetProperty(ref mStartPosition, value, "StartPosition"); }
        }

        
        public string EndPosition
        {
            get { return mEndPosition; }
            set { SetProperty(ref mEndPosition, value, "EndPosition"); }
        }
        public string SelectedRM
        {
            get { return mSelectedRM; }
            set { SetProperty(ref mSelectedRM, value, "SelectedRM"); }
        }
        public string RoofArea
        {
            get { return mRoofArea; }
            set { SetProperty(ref mRoofArea, value, "RoofArea"); }
        }
        public string LocateFrom
        {
            get { return mLocateFrom; }
            set { SetProperty(ref mLocateFrom, value, "LocateFrom"); }
        }
        

        #endregion

        #region Methods

        /// <summary>
        /// Adds a Roof Concentrated Load to the list
        /// </summary>
        public void AddRoofConcetratedLoad()
        {
            int iRM;
            decimal dx;
            calsavikPointLoad_RoofConcentrated prc = new calsavikPointLoad_RoofConcentrated();
            prc.LocateFrom = LocateFrom;
            // A start position that does not parse leaves dx at 0, so the load sits at the chosen
            // end of the beam.
            decimal.TryParse(StartPosition, out dx);
            if (LocateFrom == "From right")
            {
                // From right measures back from the end: BeamLength 6000 and start 1500 give
                // position 4500, while DistToSupp still keeps the entered 1500.
                prc.Position = new calsavikCS_Position(BeamLength - dx, 0.0M);
            }
            else
            {
                prc.Position = new calsavikCS_Position(dx, 0.0M);
            }
            prc.DistToSupp = dx;
            // dx is reused for the roof area; an area that does not parse gives 0, as does a
            // SelectedRM that does not parse for RoofMass.
            decimal.TryParse(RoofArea, out dx);
            prc.Area = dx;
            int.TryParse(SelectedRM, out iRM);
            prc.RoofMass = iRM;
            // Labels continue after the floor loads: with 2 floor loads and 1 roof load already
            // listed, the new load becomes P4.
            prc.Text = "P" + (mNumFloorConcentratedLoads + RoofConcentratedItems.Count + 1).ToString();

            RoofConcentratedItems.Add(prc);
            // Resets the form after each add so the next load starts from defaults.
            StartNewRoofConcentratedLoad();

        }

        public void StartNewRoofConcentratedLoad()
        {
            // Defaults: measured from the left, empty position and area, roof mass 40.
            LocateFrom = "From left";
            StartPosition = "";
            RoofArea = "";
            SelectedRM = "40";
        }

        

        /// <summary>
        /// Called after loading a job file
        /// </summary>
        public void SetRoofConcentratedLoads(ScreenViewModel screenviewmodel)
        {
            // BeamLength comes from the total length of spans and supports and is what From right
            // positions are measured against.
            BeamLength = screenviewmodel.SpanSuppColl.TotalLengthSpansAndSupports;
            List<calsavikPointLoad_RoofConcentrated> PLC =
                new List<calsavikPointLoad_RoofConcentrated>();
            foreach (calsavikPointLoad_RoofConcentrated pl in screenviewmodel.AllLoads.PointLoadRoofConcentratedColl)
            {
                PLC.Add(pl);
            }

            RoofConcentratedItems.ReplaceRange(PLC);
        }

        public List<calsavikPointLoad_RoofConcentrated> GetRoofConcentratedLoads()
        {
            // Returns a new list, so adding to or removing from it does not change
            // RoofConcentratedItems.
            List<calsavikPointLoad_RoofConcentrated> PLC = new List<calsavikPointLoad_RoofConcentrated>();
            foreach (calsavikPointLoad_RoofConcentrated pl in RoofConcentratedItems)
            {
                PLC.Add(pl);
            }
            return PLC;
        }

        public Command<calsavikPointLoad_RoofConcentrated>
            RemovePointLoadCommand
        {
            get
            {


                // Each get builds a new command; removing a load renumbers the ones left.
                return new Command<calsavikPointLoad_RoofConcentrated>(
                    pl => { RoofConcentratedItems.Remove(pl);
                        RenumberPointLoads();
                    });
            }
        }

        /// <summary>
        /// Relabels the remaining loads 1, 2, 3 in list order, as plain numbers with no floor-load
        /// offset.
        /// </summary>
        private void RenumberPointLoads()
        {
            int iNumString = 0;
            foreach (calsavikPointLoad_RoofConcentrated cl in RoofConcentratedItems)
            {
                iNumString++;
                cl.Text = iNumString.ToString();
            }
        }

        

        #endregion
    }
}
