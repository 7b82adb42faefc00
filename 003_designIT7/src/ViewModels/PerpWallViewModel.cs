/*
 * Manages the walls that sit across a beam or bearer as point loads. It provides an entry form for
 * a wall's position, supporting mode and load widths, validates that form, and keeps the added
 * walls in an ordered, lettered list. LoadData must run before walls are added, because it stores
 * the span and support collection that AddPerpWall, CreateTempWall and intPositionFrom read. Once
 * any wall exists, the supporting-mode picker is hidden and StartNewWall copies the first wall's
 * mode into the form, so the walls in the list share one mode. ValidateEntry gates adding through
 * AddIsVisible, and AddPerpWall inserts the wall in position order and reletters the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using solsaFen;
using solsaFen.calsavikLoads;
using solsaFen.Parameters;
using designIT7.Helpers;
using Microsoft.Maui.Controls;
using Microsoft.Win32;

namespace designIT7.ViewModels
{
	public class PerpWallViewModel : BaseViewModel
	{
		/// <summary>
		/// Total length of spans and supports, set in LoadData; positions entered from the right
		/// are measured back from it.
		/// </summary>
		public decimal TotalBeamLength;

		public ObservableRangeCollection<string> WallSupportingList { get; set; }
		bool mForBearer;

		public ObservableRangeCollection<string> PosFromList { get; set; }

		public ObservableRangeCollection<calsavikPointLoad_Wall> PerpWalls { get; set; }
		public ObservableRangeCollection<string> LiveLoads { get; set; }

		public ObservableRangeCollection<string> FloorMasses { get; set; }
		public ObservableRangeCollection<string> RoofMasses { get; set; }

		calsavikCS_SpanSupportCollection mSpanSuppcoll;
		public calsavikCS_WallParameters WallParameters;

		public PerpWallViewModel(bool forbearer)
		{
			IsBearer = forbearer;
			// A bearer offers only the roof mode; a beam can also carry floor loads.
			if (forbearer)
			{
				WallSupportingList = new ObservableRangeCollection<string>()
 {
  "Roof loads only",
 };
			}
			else
			{
				WallSupportingList = new ObservableRangeCollection<string>()
 {
  "Roof loads only",
  "Floor loads only",

 };
			}
			PosFromList = new ObservableRangeCollection<string>()
			 {
				"From left",
				"From right"
			 };
			PerpWalls = new ObservableRangeCollection<calsavikPointLoad_Wall>();

			LiveLoads = new ObservableRangeCollection<string>();
			// StartNewWall selects LiveLoads[0], so this list must not be empty.
			LiveLoads.AddRange(Globals.CurrentJobElement.CurrentAnalysis.LiveLoadCollection.LiveLoadList());
			FloorMasses = new ObservableRangeCollection<string>() { "40", "100" };
			RoofMasses = new ObservableRangeCollection<string>() { "30", "40", "60", "75", "90" };

			WallSupportingVisible = true;

			StartNewWall();
		}

		public List<calsavikPointLoad_Wall> GetWalls()
		{
			return new List<calsavikPointLoad_Wall>(PerpWalls.ToList());

		}

		public void LoadData(ScreenViewModel screenviewmodel)
		{
			mSpanSuppcoll = screenviewmodel.SpanSuppColl;
			TotalBeamLength = screenviewmodel.SpanSuppColl.TotalLengthSpansAndSupports;
			ObservableRangeCollection<calsavikPointLoad_Wall> tempcoll = new();
			int i = 0;
			foreach (calsavikPointLoad_Wall pl in screenviewmodel.AllLoads.PointLoadWallColl)
			{
				// Only the first stored wall decides the mode: floor when both its FLW and
				// FloorMass are above zero, roof otherwise; that mode is then written to every
				// loaded wall.
				if (i == 0)
				{
					if ((pl.FLW > 0) && (pl.FloorMass > 0))
					{
						WallSupporting = "Floor loads only";
					}
					else
					{
						WallSupporting = "Roof loads only";
					}
				}
				pl.PerpWallSupporting = WallSupporting;
				if (pl.LocateFrom == "From right")
				{
					// PerpPos is the distance as the user entered it: with a total length of 6000,
					// a right-measured wall stored at 4500 shows 1500.
					pl.PerpPos = screenviewmodel.SpanSuppColl.TotalLengthSpansAndSupports - pl.Position.StartPos;
				}
				else
				{
					pl.PerpPos = pl.Position.StartPos;
				}
				pl.IsBearer = this.IsBearer;
				// These assignments change the wall objects held by screenviewmodel.AllLoads,
				// because the same objects go into PerpWalls.
				pl.TheWall = new calsavikCS_WallParameters(pl.TheWall);
				tempcoll.Add(pl);
				i++;
			}

			PerpWalls.ReplaceRange(tempcoll);

			// The mode picker is shown only while there are no walls.
			WallSupportingVisible = (PerpWalls.Count == 0);

			StartNewWall();
		}

		public void StartNewWall()
		{
			SelectedFloorMass = "40";
			SelectedRoofMass = "40";
			if (PerpWalls.Count > 0)
			{
				WallSupporting = PerpWalls[0].PerpWallSupporting;
			}
			else
			{
				WallSupporting = "Roof loads only";
			}
			PosFrom = "From left";
			PositionFrom = "";
			RLWEntry = "";
			FLWEntry = "";
			LoadWidthEntry = "";
			SelectedLiveLoad = LiveLoads[0];
			// The first call builds parameters for the project's country; later calls start from
			// the previous parameters, so entered values carry over to the next wall.
			if (WallParameters == null)
			{
				WallParameters = new calsavikCS_WallParameters(Globals.CurrentJobElement.CurrentJob.ProjectCountry);
			}
			else
			{
				WallParameters = new calsavikCS_WallParameters(WallParameters);
			}
			WallLoadText = WallParameters.ToString();
		}

		public int CreateTempWall()
		{
			// Returns -1 when no position is entered; otherwise it returns the position from the
			// left. For example, a total of 6000 with 1500 from the right gives 4500. The total is
			// truncated to a whole number first.
			int val = -1;
			if (!string.IsNullOrEmpty(PositionFrom))
			{
				int tempvar;
				int.TryParse(PositionFrom, out tempvar);

				if (PosFrom.ToLower().Contains("right"))
				{
					val = (int)mSpanSuppcoll.TotalLengthSpansAndSupports - tempvar;
				}
				else
				{
					val = tempvar;
				}
			}
			return val;
		}
		public void AddPerpWall()
		{
			// Adding a wall fixes the supporting mode for the rest of the list.
			WallSupportingVisible = false;
			calsavikPointLoad_Wall pointLoadWall = new();
			pointLoadWall.IsBearer = mForBearer;
			int intval;
			int.TryParse(PositionFrom, out intval);
			double doubval;
			decimal decval = 0;
			if (PosFrom == "From left")
			{
				decval = (decimal)intval;
			}
			else
			{
				decval = this.TotalBeamLength - intval;
			}
			//Check the position doesn't overlap with the supports.
			if (decval <= 45)
			{
				decval = 45;
			}
			else if (decval >= this.TotalBeamLength - 45)
			{
				decval = this.TotalBeamLength - 45;
			}

			// By here decval lies between 45 and TotalBeamLength - 45: with a total of 6000, an
			// entry of 10 from the right gives 5990, which becomes 5955.
			pointLoadWall.Position = new calsavikCS_Position(decval, 0);
			pointLoadWall.LocateFrom = PosFrom;
			pointLoadWall.PerpWallSupporting = WallSupporting;
			// Only the fields of the current mode are filled, and failed parses leave 0; in roof
			// mode, a bearer's load width is stored in FLW.
			if (WallSupporting == "Floor loads only")
			{
				double.TryParse(SelectedFloorMass, out doubval);
				pointLoadWall.FloorMass = doubval;
				double.TryParse(FLWEntry, out doubval);
				pointLoadWall.FLW = doubval;
				pointLoadWall.PerpLiveLoad = SelectedLiveLoad;
			}
			else
			{
				double.TryParse(SelectedRoofMass, out doubval);
				pointLoadWall.RoofMass = doubval;
				double.TryParse(RLWEntry, out doubval);
				pointLoadWall.RLW = doubval;
				if (mForBearer)
				{
					double.TryParse(LoadWidthEntry, out doubval);
					pointLoadWall.FLW = doubval;
				}
			}
			pointLoadWall.PerpWallLoad = WallLoadText;
			// This number label is replaced by a letter when RenumberWalls runs below.
			pointLoadWall.Text = (PerpWalls.Count() + 1).ToString();
			pointLoadWall.SpanNo = mSpanSuppcoll.GetSpanAtPos(pointLoadWall.Position.StartPos);
			pointLoadWall.TheWall = new calsavikCS_WallParameters(WallParameters);
			pointLoadWall.TheWall.RawInputs = WallLoadText;

			// Finds the first wall lying further along the beam. A wall at the same position as an
			// existing one goes after it, which keeps the list in ascending order of StartPos.
			int i = 0;
			foreach (calsavikPointLoad_Wall modPL in PerpWalls)
			{
				if (pointLoadWall.Position.StartPos < modPL.Position.StartPos)
				{
					break;
				}
				i++;
			}
			PerpWalls.Insert(i, pointLoadWall);
			RenumberWalls();
			StartNewWall();
		}
		public static string AnotherValue = "Enter another value";
		/// <summary>
		/// ValidateValue receives the field label in message by reference, and callers read message
		/// back as the error text; the allowed range is 0 to the truncated total length.
		/// </summary>
		public bool ValidatePosition(ref string message)
		{
			if (!Globals.ValidateValue(PositionFrom, 0, (int)TotalBeamLength, ref message))
			{
				return false;
			}
			return true;
		}
		public bool ValidateEntry()
		{
			// Failures that produce a message return at once. A missing live load or wall load
			// text only clears entryok, so the later checks still run and Add is hidden with
			// ErrorMessage left empty.
			bool entryok = true;
			if (string.IsNullOrWhiteSpace(SelectedLiveLoad))
			{
				entryok = false;
			}
			ErrorMessage = "";
			string message = "Position";
			if (!ValidatePosition(ref message))
			{
				ErrorMessage = message + " to add a load";
				entryok = false;
				AddIsVisible = false;
				return false;
			}

			// Check for wall spacing
			foreach (calsavikPointLoad_Wall wall in PerpWalls)
			{
				// Spacing is compared in left-based positions: an existing wall at 1000 and a new
				// one 1060 from the left differ by 60 and are rejected.
				if (Math.Abs((decimal)intPositionFrom() - wall.PositionFromLeft) < 70)
				{
					ErrorMessage = "Walls must be at least 70 mm apart";
					AddIsVisible = false;
					entryok = false;
					return false;
				}
			}

			if (string.IsNullOrEmpty(WallLoadText))
			{
				entryok = false;
			}
			// Floor mode needs an FLW between 0.1 and 20; roof mode needs an RLW in the same range
			// and, for a bearer, a load width between 0.1 and 12.
			if (WallSupporting == "Floor loads only")
			{
				message = "FLW";
				if (!Globals.ValidateValue(FLWEntry, 0.1, 20, ref message))
				{
					ErrorMessage = message;
					entryok = false;
					AddIsVisible = false;
					return false;
				}
				if (string.IsNullOrEmpty(SelectedLiveLoad))
				{
					entryok = false;
				}

			}
			else if (WallSupporting == "Roof loads only")
			{
				message = "RLW";
				if (!Globals.ValidateValue(RLWEntry, 0.1, 20, ref message))
				{
					ErrorMessage = message;
					entryok = false;
					AddIsVisible = false;
					return false;
				}
				message = "Load width";
				if (IsBearer && !Globals.ValidateValue(LoadWidthEntry, 0.1, 12, ref message))
				{
					ErrorMessage = message;
					entryok = false;
					AddIsVisible = false;
					return false;
				}
			}
			AddIsVisible = entryok;
			return entryok;
		}
		string mErrorMessage;
		public string ErrorMessage
		{
			get => mErrorMessage;
			set => SetProperty(ref mErrorMessage, value);
		}

		bool mErrorVisible;
		public bool ErrorVisible
		{
			get => mErrorVisible;
			set => SetProperty(ref mErrorVisible, value);
		}

		bool mAddIsVisible;
		public bool AddIsVisible
		{
			get => mAddIsVisible;
			set
			{
				// Setting AddIsVisible also sets ErrorVisible to its inverse, so the error line
				// appears exactly when Add is hidden.
				SetProperty(ref mAddIsVisible, value);
				ErrorVisible = !mAddIsVisible;
			}
		}

		string mWallSupporting;
		public string WallSupporting
		{
			get => mWallSupporting;
			set
			{
				// Any other value sets both IsFloorLoad and IsRoofLoad to false.
				SetProperty(ref mWallSupporting, value);
				WallSupportingText = value;
				IsFloorLoad = (value == "Floor loads only");
				IsRoofLoad = (value == "Roof loads only");

			}
		}

		/// <summary>
		/// Same conversion as CreateTempWall, but an empty entry yields 0 instead of -1.
		/// </summary>
		private int intPositionFrom()
		{
			int val;
			int.TryParse(PositionFrom, out val);

			if (PosFrom.ToLower().Contains("right"))
			{
				val = (int)mSpanSuppcoll.TotalLengthSpansAndSupports - val;
			}
			return val;
		}


		string mPositionFrom;
		public string PositionFrom
		{
			get => mPositionFrom;
			set => SetProperty(ref mPositionFrom, value);
		}

		string mPosFrom;
		public string PosFrom
		{
			get => mPosFrom;
			set => SetProperty(ref mPosFrom, value);
		}

		string mSelectedFloorMass;
		public string SelectedFloorMass
		{
			get => mSelectedFloorMass;
			set => SetProperty(ref mSelectedFloorMass, value);
		}

		string mSelectedLiveLoad;
		public string SelectedLiveLoad
		{
			get => mSelectedLiveLoad;
			set => SetProperty(ref mSelectedLiveLoad, value);
		}

		string mFLWEntry;
		public string FLWEntry
		{
			get => mFLWEntry;
			set => SetProperty(ref mFLWEntry, value);
		}

		string mSelectedRoofMass;
		public string SelectedRoofMass
		{
			get => mSelectedRoofMass;
			set => SetProperty(ref mSelectedRoofMass, value);
		}

		string mRLWEntry;
		public string RLWEntry
		{
			get => mRLWEntry;
			set => SetProperty(ref mRLWEntry, value);
		}

		string mLoadWidthEntry;
		public string LoadWidthEntry
		{
			get => mLoadWidthEntry;
			set => SetProperty(ref mLoadWidthEntry, value);
		}

		string mWallLoadText;
		public string WallLoadText
		{
			get => mWallLoadText;
			set => SetProperty(ref mWallLoadText, value);
		}

		bool mIsFloorLoad;
		public bool IsFloorLoad
		{
			get => mIsFloorLoad;
			set => SetProperty(ref mIsFloorLoad, value);
		}

		bool mIsRoofLoad;
		public bool IsRoofLoad
		{
			get => mIsRoofLoad;
			set => SetProperty(ref mIsRoofLoad, value);
		}

		/// <summary>
		/// Backed by mForBearer, which AddPerpWall reads directly.
		/// </summary>
		public bool IsBearer
		{
			get => mForBearer;
			set => SetProperty(ref mForBearer, value);
		}

		bool mWallSupportingVisible;
		public bool WallSupportingVisible
		{
			get => mWallSupportingVisible;
			set
			{
				// The mode label is shown exactly when the picker is hidden.
				SetProperty(ref mWallSupportingVisible, value);
				WallSupportingTextVisible = !value;
			}
		}

		bool mWallSupportingTextVisible;
		public bool WallSupportingTextVisible
		{
			get => mWallSupportingTextVisible;
			set => SetProperty(ref mWallSupportingTextVisible, value);
		}

		string mWallSupportingText;
		public string WallSupportingText
		{
			get => mWallSupportingText;
			set => SetProperty(ref mWallSupportingText, value);
		}

		public Command<calsavikPointLoad_Wall> RemoveWallCommand
		{
			get
			{
				// A new Command is built on each read. Removing the last wall shows the mode
				// picker again, and the remaining walls are relettered.
				return new Command<calsavikPointLoad_Wall>((wall) =>
				{
					PerpWalls.Remove(wall);
					if (PerpWalls.Count == 0)
					{
						WallSupportingVisible = true;
					}
					RenumberWalls();
				});
			}
		}

		private void RenumberWalls()
		{
			int counter = 0;
			foreach (calsavikPointLoad_Wall pl in PerpWalls)
			{
				counter++;
				// Counter 1 becomes 'A', 2 becomes 'B', and so on, in list order.
				pl.Text = ((char)(counter + 64)).ToString();
			}
		}
	}
}
