/*
 * Keeps the live-load segments placed along a beam, each tied to a live-load type, and merges a
 * newly entered range into them. The constructor fills the drop-down from the current analysis's
 * live-load collection and picks the commercial or non-commercial presentation. SetLiveLoads must
 * then supply the beam length and the existing segments before AddLiveLoad is used. AddLiveLoad
 * paints every segment and the new range onto a per-unit grid of live-load Id strings and turns
 * the grid back into segments, so the new range wins wherever it overlaps. GetLiveLoads returns
 * the list as a new List.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using solsaFen;
using solsaFen.calsavikLoads;
using solsaFen.Parameters;
using designIT7.Helpers;
using Microsoft.Maui.Controls;
using static solsaFen.calsavikValueType;

namespace designIT7.ViewModels
{
	public class LiveLoadViewModel : BaseViewModel
	{
		public ObservableRangeCollection<calsavikLiveLoadUDL> LiveLoadItems { get; set; }
		public ObservableRangeCollection<calsavikCS_LiveLoad> LiveLoadDropDownItems { get; set; }

		public decimal BeamLength;
		string mStartLiveLoad;
		public string StartLiveLoad
		{
			get => mStartLiveLoad;
			set => SetProperty(ref mStartLiveLoad, value);
		}

		string mEndLiveLoad;
		public string EndLiveLoad
		{
			get => mEndLiveLoad;
			set => SetProperty(ref mEndLiveLoad, value);

		}
		calsavikEnumSystem mWhichSystem;
		string mCommLLText;
		public string CommLLText
		{
			get => mCommLLText;
			set => SetProperty(ref mCommLLText, value);
		}

		bool mIsCommercial;
		public bool IsCommercial
		{
			get => mIsCommercial;
			set => SetProperty(ref mIsCommercial, value);
		}
		bool mIsNotCommercial;
		public bool IsNotCommercial
		{
			get => mIsNotCommercial;
			set => SetProperty(ref mIsNotCommercial, value);
		}


		public LiveLoadViewModel(calsavikEnumSystem whichsystem, string defaultvalue = "")
		{
			mWhichSystem = whichsystem;
			LiveLoadItems = new ObservableRangeCollection<calsavikLiveLoadUDL>();
			LiveLoadDropDownItems = new ObservableRangeCollection<calsavikCS_LiveLoad>();
			LiveLoadDropDownItems.AddRange(Globals.CurrentJobElement.CurrentAnalysis.LiveLoadCollection);

			// IsNotCommercial is set here as the inverse of IsCommercial; neither setter updates
			// the other.
			IsCommercial = whichsystem == calsavikEnumSystem.Commercial;
			IsNotCommercial = !IsCommercial;
			if (!string.IsNullOrEmpty(defaultvalue))
			{
				CommLLText = defaultvalue;
			}
			else
			{
				// An empty or null defaultvalue falls back to the first entry of the collection,
				// so the collection must hold at least one entry.
				CommLLText = Globals.CurrentJobElement.CurrentAnalysis.LiveLoadCollection[0].ToStringPretty;
			}
		}


		public List<calsavikLiveLoadUDL> GetLiveLoads()
		{
			return new List<calsavikLiveLoadUDL>(LiveLoadItems);

		}

		public void SetLiveLoads(ScreenViewModel screenviewmodel)
		{
			BeamLength = screenviewmodel.SpanSuppColl.TotalLengthSpansAndSupports;
			List<calsavikLiveLoadUDL> lls = new List<calsavikLiveLoadUDL>();
			foreach (calsavikLiveLoadUDL ll in screenviewmodel.AllLoads.LiveLoadUDLColl)
			{
				lls.Add(new calsavikLiveLoadUDL(ll));
			}

			LiveLoadItems.ReplaceRange(lls);
		}

		public void AddLiveLoad(string strLiveLoad)
		{

			calsavikCS_LiveLoad strNew = null;
			// The parsed live load is reduced to its Id string, which is the grid value; segments
			// are later rebuilt from that string through the calsavikCS_LiveLoad string
			// constructor.
			calsavikCS_LiveLoad.GetLiveLoadValuesFromString(strLiveLoad, out strNew);

			strLiveLoad = strNew.Id();
			List<decimal> startpositions = new();
			List<decimal> rightpositions = new();
			List<string> loadvalues = new();

			foreach (calsavikLiveLoadUDL wl in LiveLoadItems)
			{
				startpositions.Add(wl.StartPosition);
				rightpositions.Add(wl.RightPosition);
				calsavikCS_LiveLoad llitem = wl.Value;
				loadvalues.Add(llitem.Id());
			}
			int startload;
			// Range ends are parsed as whole numbers; text that does not parse becomes 0.
			int.TryParse(StartLiveLoad, out startload);
			int endload;
			int.TryParse(EndLiveLoad, out endload);
			startpositions.Add(startload);
			rightpositions.Add(endload);
			loadvalues.Add(strLiveLoad);

			// Cell j covers the stretch from j-1 to j; cells no load reaches stay null, and later
			// entries overwrite earlier ones, so the new range takes precedence.
			string[] loadfixingvalues = new string[(int)(this.BeamLength + 1)];
			for (int i = 0; i < startpositions.Count(); i++)
			{
				for (int j = Math.Max((int)startpositions[i] + 1, 1); j <= rightpositions[i] && j < loadfixingvalues.Length; j++)
				{
					loadfixingvalues[j] = loadvalues[i].ToString();
				}
			}
			string LV = null;
			int StartLength = 1;
			int Counter = 0;
			List<decimal> StartPosition = new();
			List<decimal> RightPosition = new();
			List<calsavikCS_LiveLoad> LoadValues = new();
			// A change from one Id to another, or to null, closes a segment. A change out of null
			// only marks where the next segment starts, so uncovered stretches produce no segment.
			// With BeamLength 5 and only a new range 2 to 5 of Id A, cells 3 to 5 hold A,
			// StartLength becomes 3 at cell 3, and the closing step after the loop yields one
			// segment from 2 to 5.
			foreach (string mem in loadfixingvalues)
			{

				if ((mem != LV) && (LV != null))
				{
					StartPosition.Add(StartLength - 1);
					RightPosition.Add(Counter - 1);
					calsavikCS_LiveLoad llitem = new calsavikCS_LiveLoad(LV);
					LoadValues.Add(llitem);
					StartLength = Counter;
				}
				else if ((mem != LV) && (LV == null))
				{
					StartLength = Counter;
				}
				LV = mem;
				Counter = Counter + 1;
			}
			StartPosition.Add(StartLength - 1);
			RightPosition.Add(BeamLength);
			{
				calsavikCS_LiveLoad llitem = new calsavikCS_LiveLoad(LV);
				LoadValues.Add(llitem);
			}

			List<calsavikLiveLoadUDL> tempproject = new();

			for (int i = 0; i < StartPosition.Count(); i++)
			{
				tempproject.Add(new calsavikLiveLoadUDL(new calsavikCS_Position(StartPosition[i], (RightPosition[i] - StartPosition[i])), LoadValues[i]));
			}
			LiveLoadItems.Clear();
			LiveLoadItems.AddRange(tempproject, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
			// Both fields are cleared, so the next entry must give both ends again.
			StartLiveLoad = "";
			EndLiveLoad = "";
		}
		public Command<calsavikLiveLoadUDL> RemoveLiveLoad
		{
			get
			{
				// A new Command is built on each read; it removes only the given segment, and the
				// gap it leaves is not merged with its neighbours.
				return new Command<calsavikLiveLoadUDL>((pl) =>
				{
					LiveLoadItems.Remove(pl);
				});
			}
		}

		public int LiveLoadWidth
		{
			get
			{
				// Returns 130 on small displays and 170 otherwise.
				if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
				{
					return 130;
				}
				return 170;
			}
		}



	}
}
