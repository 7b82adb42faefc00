/*
 * Holds the editable list of floor load width (FLW) loads for one beam and merges each new entry
 * into it, so the list stays a run of back-to-back segments along the beam. SetFLW must run first:
 * it takes the beam length and the current loads from ScreenViewModel and resets the entry fields.
 * AddFLWLoad then reads StartLoad, EndLoad and FLW, rebuilds FLWItems and resets the fields again.
 * The AddFLW setter recomputes AddFLWVisible, so the prompt shows only while no segment has a
 * value above zero, and GetFLWLoads returns the result as a new list.
 */
using System.Collections.Generic;
using System.Linq;
using solsaFen;
using solsaFen.calsavikLoads;
using designIT7.Helpers;
using Microsoft.Win32;

namespace designIT7.ViewModels;

public class FLWViewModel : BaseViewModel
{
	public ObservableRangeCollection<calsavikFLWLoadUDL> FLWItems {get; set; }
	const string FLWText = "To continue, at least one Floor Load Width (FLW) entry must be greater than zero.";

	/// <summary>
	/// Total length of spans and supports, set by SetFLW; AddFLWLoad sizes its per-unit array from
	/// it and StartNewFLW uses it as the default end.
	/// </summary>
	public decimal BeamLength;
	string mAddedFLW;
	public FLWViewModel()
	{
		FLWItems = new ObservableRangeCollection<calsavikFLWLoadUDL>();

		AddFLW = FLWText;

	}

	public void SetFLW(ScreenViewModel screenviewmodel)
	{

		BeamLength = screenviewmodel.SpanSuppColl.TotalLengthSpansAndSupports;
		List<calsavikFLWLoadUDL> flws = new List<calsavikFLWLoadUDL>();
		foreach (calsavikFLWLoadUDL fl in screenviewmodel.AllLoads.FLWLoadUDLColl)
		{
			flws.Add(new calsavikFLWLoadUDL(fl));
		}

		FLWItems.ReplaceRange(flws);

		StartNewFLW();

	}

	public List<calsavikFLWLoadUDL> GetFLWLoads()
	{
		return new List<calsavikFLWLoadUDL>(FLWItems);

	}


	public string AddedFLW
	{
		get => mAddedFLW;
		set => SetProperty(ref mAddedFLW, value);
	}

	string mAddFLW;
	public string AddFLW
	{
		get => mAddFLW;
		// Every assignment rescans FLWItems, so setting any text refreshes AddFLWVisible, which is
		// true only when no item has a value above zero.
		set
		{
			SetProperty(ref mAddFLW, value);
			bool isPositive = false;
			foreach (calsavikFLWLoadUDL fl in FLWItems)
			{
				if (fl.Value > 0)
				{
					isPositive = true;
					break;
				}
			}
			AddFLWVisible = !isPositive;
		}
	}
	bool mAddFLWVisible;
	public bool AddFLWVisible
	{
		get => mAddFLWVisible;
		set => SetProperty(ref mAddFLWVisible, value);
	}


	string mStartLoad;
	public string StartLoad
	{
		get => mStartLoad;
		set => SetProperty(ref mStartLoad, value);
	}

	string mEndLoad;
	public string EndLoad
	{
		get => mEndLoad;
		set => SetProperty(ref mEndLoad, value);

	}

	string mFLW;
	public string FLW
	{
		get => mFLW;
		set => SetProperty(ref mFLW, value);

	}

	public void AddFLWLoad()
	{
		List<decimal> startpositions = new();
		List<decimal> rightpositions = new();
		List<double> loadvalues = new();

		foreach (calsavikFLWLoadUDL wl in FLWItems)
		{
			startpositions.Add(wl.StartPosition);
			rightpositions.Add(wl.RightPosition);
			loadvalues.Add(wl.Value);
		}
		decimal startload;
		// Unparsable or empty entries become 0.
		decimal.TryParse(StartLoad, out startload);
		decimal endload;
		decimal.TryParse(EndLoad, out endload);
		string valuetext = FLW;
		double loadvalue;
		double.TryParse(valuetext, out loadvalue);
		startpositions.Add(startload);
		rightpositions.Add(endload);
		loadvalues.Add(loadvalue);

		// One cell per whole unit of length, with cell j standing for the stretch from j-1 to j;
		// the decimal length is truncated, so 5.7 gives 6 cells. Entries are painted in list
		// order, so the new entry, added last, overwrites any overlap, and cell 0 is never
		// written.
		double[] loadfixingvalues = new double[(int)(this.BeamLength + 1)];
		for (int i = 0; i < startpositions.Count(); i++)
		{
			for (int j = Math.Max((int)startpositions[i] + 1, 1); j <= rightpositions[i] && j < loadfixingvalues.Length; j++)
			{
				loadfixingvalues[j] = loadvalues[i];
			}
		}
		double LV = 0;
		int StartLength = 1;
		int Counter = 0;
		List<decimal> StartPosition = new();
		List<decimal> RightPosition = new();
		List<double> LoadValues = new();
		// Run-length pass: a segment closes whenever the value changes, and StartLength != Counter
		// stops a zero-length segment at the start. With BeamLength 5 and only a new entry 2 to 4
		// of value 3, the cells are 0,0,0,3,3,0, giving 0–2 at 0, 2–4 at 3 and, after the loop,
		// 4–5 at 0, so uncovered stretches become zero-valued segments.
		foreach (double mem in loadfixingvalues)
		{

			if ((mem != LV) && (StartLength != Counter))
			{
				StartPosition.Add(StartLength - 1);
				RightPosition.Add(Counter - 1);
				LoadValues.Add(LV);
				StartLength = Counter;
			}
			LV = mem;
			Counter = Counter + 1;
		}
		// The last run ends at the full BeamLength, not at the truncated cell count.
		StartPosition.Add(StartLength - 1);
		RightPosition.Add(BeamLength);
		LoadValues.Add(LV);

		List<calsavikFLWLoadUDL> tempproject = new();

		for (int i = 0; i < StartPosition.Count(); i++)
		{
			// The position is built from a start and a length, hence right minus start.
			tempproject.Add(new calsavikFLWLoadUDL(new calsavikCS_Position(StartPosition[i], (RightPosition[i] - StartPosition[i])), LoadValues[i]));
		}
		FLWItems.Clear();
		FLWItems.AddRange(tempproject, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
		// Resetting to the prompt first makes the setter recompute AddFLWVisible against the
		// rebuilt list; the text is then blanked if any segment is positive.
		AddFLW = FLWText;
		foreach (calsavikFLWLoadUDL fl in FLWItems)
		{
			if (fl.Value > 0)
			{
				AddFLW = "";
				break;
			}
		}

		StartNewFLW();
	}

	void StartNewFLW()
	{
		StartLoad = "0";
		EndLoad = BeamLength.ToString();
		FLW = "";
	}
}
