using solsaFen;
using solsaFen.calsavikLoads;
using solsaFen.Material;
using solsaFen.Members;
using solsaFen.Parameters;
using CommunityToolkit.Mvvm.DependencyInjection;
using designIT7.Helpers;
using designIT7.Models;
using Microsoft.Maui.Graphics;
using Microsoft.UI.Xaml.Media.Imaging;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using System.ComponentModel;

using Microsoft.Maui.Storage;

using Microsoft.VisualBasic;

namespace designIT7.ViewModels
{
    /// <summary>
    /// View model for roof loads spread along the beam, held as segments that together cover the
    /// whole length.
    /// </summary>
    public class RoofLoadUDLViewModel : BaseViewModel
    {
        #region ObservableRangeCollections
        public ObservableRangeCollection<string> PosFromList { get; set; }
        public ObservableRangeCollection<RoofLoadUDL> RoofUDLItems { get; set; }
        public ObservableRangeCollection<string> RMList { get; set; }
        public ObservableRangeCollection<string> YesNoList { get; set; }
        
        #endregion

        #region Variables

        public calsavikCS_WallParameters WallLoad;
        public decimal BeamLength; // Updated whene passed because triggers Screen Preview!
        private string mStartPosition;
        private string mEndPosition;
        private string mSelectedRM;
        private string mRLW;
        private string mSelectedYesNo;
        private bool mWallLoadVisible;
        private string mWallLoadText;
        private string mLocateFrom;
                
        #endregion

        #region Constructors

        /// <summary>
        /// The list starts as a single segment from 0 to beamlength with default values.
        /// </summary>
        public RoofLoadUDLViewModel(decimal beamlength)  
            // Beamlength is overall length and is not changed i.e. is not the purlin beam length between bearers
        {
            // Create a new list to put everything in   
            RoofUDLItems = new ObservableRangeCollection<RoofLoadUDL>();

            RMList = new ObservableRangeCollection<string>
            {
                "30",
                "40",
                "60",
                "75",
                "90"
            };
            YesNoList = new ObservableRangeCollection<string>
            {
                "Yes",
                "No"
            };
            PosFromList = new ObservableRangeCollection<string>
            {
                "From left",
                "From right"
            };
            WallLoad = new calsavikCS_WallParameters(Globals.CurrentJobElement.CurrentCountry);
            
            // Save beamlength and start with a roof load segment over the full length
            BeamLength = beamlength;
            StartNewRoofUDL(beamlength);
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
        public string RLW
        {
            get { return mRLW; }
            set { SetProperty(ref mRLW, value,"RLW"); }
        }
        public string SelectedYesNo
        {
            get { return mSelectedYesNo; }
            set 
            { 
                SetProperty(ref mSelectedYesNo, value, "SelectedYesNo");
                // Use the selected yes no to make the wall load settings visible or not
                WallLoadVisible = mSelectedYesNo == "Yes";
            }
        }
        public bool WallLoadVisible
        {
            get { return mWallLoadVisible; }
            set { SetProperty(ref mWallLoadVisible, value, "WallLoadVisible"); }
        }
        public string WallLoadText
        {
            get { return mWallLoadText; }
            set {SetProperty(ref mWallLoadText, value, "WallLoadText");}
        }
        public string LocateFrom
        {
            get { return mLocateFrom; }
            set { SetProperty(ref mLocateFrom, value,"LocateFrom"); }
        }
        

        #endregion

        #region Methods

        /// <summary>
        /// Adds a roof load segment to replace the default full span load with a specific one from 
        /// Start Position to End Position
        /// This method relies on the fact that the default is to have a full span segment already
        /// </summary>
        public void AddRoofUDL()
        {
            // Positions are truncated to whole units; failed parses give zero.
            int iStart, iEnd, i=0;
            decimal dStart, dEnd;
            decimal.TryParse(StartPosition, out dStart);
            decimal.TryParse(EndPosition, out dEnd);
            iStart = (int)dStart;
            iEnd = (int)dEnd;

            // Go through list from start to finish 
            string[] sArray = new string[1+(int)BeamLength];
            string CurrentString = "";
            
            foreach (RoofLoadUDL rl in RoofUDLItems)
            {
                // The key joins roof mass, RLW, wall flag and wall text; slots with equal keys
                // merge into one segment later.
                CurrentString = $"{((int)rl.RoofMass).ToString().Trim()}," +
                    $"{rl.RLW.ToString().ToUpper()}"+
                    $",{rl.IncludeWallLoad},{rl.WallLoad}";

                // An existing segment beyond BeamLength would index past the end of the array.
                for (int h = (int)rl.StartPosition; h <= (int)rl.EndPosition; h++)
                {
                    sArray[h] = CurrentString;
                }
            }

            // Then do the new loads over the top of existing loads
            CurrentString = $"{SelectedRM},{RLW},{SelectedYesNo},{WallLoad}" ;
            // The new load starts one slot after iStart, so the slot at iStart keeps the earlier
            // load; it stops at BeamLength.
            for (i = Math.Max(iStart+1, 1); i <= iEnd && i < sArray.Length; i++)
            {
                sArray[i] = CurrentString;
            }

            // Then fill any gaps with a default loading
            i = 0;
            // Slots left empty get the selected roof mass with zero RLW and no wall load.
            foreach (string s in sArray)
            {
                if (s == null)
                    sArray[i] = $"{SelectedRM},0,No,{WallLoad}";
                i++;
            }

            // and Compress the list if the two consecutive values are the same

            string PreviousString = "";
            i = 0;
            int iStartPos = 1;
            List<RoofLoadUDL> newRoofUDLItems = new List<RoofLoadUDL>();

            // Adjacent slots with the same key are run-length merged into one segment; each
            // segment is written when the key changes.
            foreach (string j in sArray)
            {
                if (!string.IsNullOrEmpty(PreviousString))
                {
                    if ((j != PreviousString )& (iStartPos !=i))  // then update last loading and Start a new one
                    {
                        // Update the final loading
                        AddRoofUDLItem(ref newRoofUDLItems, iStartPos - 1, i - 1, PreviousString);
                        iStartPos = i;
                    }
                }
                // Save the previous  value
                PreviousString = j;
                i++;
            }

            // Add final value in the array to the listview to end off the process
            if (!string.IsNullOrEmpty(PreviousString))
            {
                // The last run always ends at BeamLength.
                AddRoofUDLItem(ref newRoofUDLItems,iStartPos - 1, (int)BeamLength, PreviousString);

                if (newRoofUDLItems.Count == 1) // then its just one big one which replaces all the others
                {
                    RoofUDLItems.ReplaceRange(newRoofUDLItems);
                }
                else
                {
                    RoofUDLItems.ReplaceRange(newRoofUDLItems);
                }
            }
            else
            {
                RoofUDLItems.ReplaceRange(newRoofUDLItems);
            }

            // Resets the form to a full-length segment ready for the next entry.
            StartNewRoofUDL(BeamLength);
        }

        /// <summary>
        /// Takes a Start position, end position and a string and extracts the contents of the string to create a new RoofLoadUDL
        /// which is added a list that is then ready for use in the Editor
        /// </summary>
        private void AddRoofUDLItem(ref List<RoofLoadUDL> lst, int istart, int iend, string str)
        {
             RoofLoadUDL r = new RoofLoadUDL();
             int iRM;
             decimal dec;

             // Expects at least four comma-separated fields; wall text that contains a comma is
             // split across fields and only its first part is kept.
             string[] strvals = str.Split(',');
            int.TryParse(strvals[0], out iRM);
            r.StartPosition = istart;
            r.EndPosition = iend;
            r.RoofMass = iRM;
            decimal.TryParse(strvals[1], out dec);
            r.RLW = (double)dec;
            r.IncludeWallLoad = strvals[2];
            if (strvals[2] == "Yes")
            {
                r.WallLoad = strvals[3];
            }
            else
            { r.WallLoad = ""; }
            lst.Add(r);
        }

        /// <summary>
        /// Also rebuilds WallLoad with defaults for the current country, dropping any earlier wall
        /// edits.
        /// </summary>
        public void StartNewRoofUDL(decimal beamlength)
        {
            BeamLength = beamlength;
            StartPosition = "0";
            EndPosition = beamlength.ToString();
            SelectedRM = "40";
            RLW = "0";
            WallLoad = new calsavikCS_WallParameters(Globals.CurrentJobElement.CurrentCountry);
            WallLoadText = WallLoad.ToString();
            SelectedYesNo = "Yes";
            
            
 
        }

        /// <summary>
        /// Used for both loading an existing job file and as initial values in a new job file. 
        /// Not used for new values which are added afterwards
        /// </summary>
        public void SetRoofUDLLoads(ScreenViewModel screenviewmodel)
        {
            BeamLength = screenviewmodel.SpanSuppColl.TotalLengthSpansAndSupports;
            List<RoofLoadUDL> UDLList = new List<RoofLoadUDL>();
            int i= 0;
            // The RLW and wall lists are matched to roof mass segments by index; when they are
            // shorter, the later segments keep their defaults.
            foreach (calsavikRMLoadUDL uu in screenviewmodel.AllLoads.RMLoadUDLColl)
            {
                RoofLoadUDL ruu = new RoofLoadUDL();
                ruu.StartPosition = uu.StartPosition;
                ruu.EndPosition = uu.RightPosition;
                ruu.RoofMass = (int)uu.Value;
                if (i <= screenviewmodel.AllLoads.RLWLoadUDLColl.Count -1)
                {
                    ruu.RLW = screenviewmodel.AllLoads.RLWLoadUDLColl[i].Value;
                }
                if (i <= screenviewmodel.AllLoads.WallLoadUDLColl.Count -1)
                {
                    ruu.WallLoad = screenviewmodel.AllLoads.WallLoadUDLColl[i].TheWall.RawInputs;
                    // Set the Boolean 
                    if (screenviewmodel.AllLoads.WallLoadUDLColl[i].TheWall.WallMass == 0.0)
                    {
                        ruu.IncludeWallLoad = "No";
                    }
                    else
                    {
                        ruu.IncludeWallLoad = "Yes";
                    }
                }
                UDLList.Add(ruu);
                i++;
            }

            RoofUDLItems.ReplaceRange(UDLList);
        }

        

        public List<calsavikRLWLoadUDL> GetRLWUDLLoads()
        {
            List<calsavikRLWLoadUDL> RLWLoadUDLSegments = new List<calsavikRLWLoadUDL>();
            foreach (RoofLoadUDL i in RoofUDLItems)
            {
                // Position takes a start and a length, not start and end.
                calsavikCS_Position cs = new calsavikCS_Position(i.StartPosition, i.EndPosition-i.StartPosition);
                calsavikRLWLoadUDL rlw = new calsavikRLWLoadUDL(cs,i.RLW);
                RLWLoadUDLSegments.Add(rlw);
            }

            return RLWLoadUDLSegments;
        }
        public List<calsavikRMLoadUDL> GetRMUDLLoads()
        {
            List<calsavikRMLoadUDL> RMLoadUDLSegments = new List<calsavikRMLoadUDL>();
            foreach (RoofLoadUDL i in RoofUDLItems)
            {
                calsavikCS_Position cs = new calsavikCS_Position(i.StartPosition, i.EndPosition-i.StartPosition);
                calsavikRMLoadUDL rm = new calsavikRMLoadUDL(cs, i.RoofMass);
                RMLoadUDLSegments.Add(rm);
            }

            return RMLoadUDLSegments;

        }
        public List<calsavikWallLoadUDL> GetWallLoadUDLLoads()
        {
            List<calsavikWallLoadUDL> WallLoadUDLSegments = new List<calsavikWallLoadUDL>();
            calsavikCS_Position cs;
            foreach (RoofLoadUDL i in RoofUDLItems)
            {
                cs = new calsavikCS_Position(i.StartPosition, i.EndPosition-i.StartPosition);
                calsavikWallLoadUDL wll = new calsavikWallLoadUDL();
                wll.Position = cs;
                // Each wall is rebuilt from its raw input text, so its load is worked out again
                // from that text.
                wll.TheWall = new calsavikCS_WallParameters();
                wll.TheWall.RawInputs = i.WallLoad;
                wll.Value = wll.TheWall.WallLoad;
                WallLoadUDLSegments.Add(wll);
            }

            return WallLoadUDLSegments;
        }

        public Command<RoofLoadUDL> RemoveRoofLoadUDL
        {
            get
            {
                return new Command<RoofLoadUDL>(
                    pl => RoofUDLItems.Remove(pl));
            }
        }

        #endregion
    }
}
