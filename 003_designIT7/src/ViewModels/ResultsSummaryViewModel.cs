/*
 * Holds the design results shown on a summary screen and lets the user narrow them by depth.
 * LoadData takes a design object, keeps a copy of its refined results, builds the depth picker
 * list and selects the optimised view. Each later change to SelectedDepthOption runs
 * SetDepthOption, which refills ResultsItems from the saved refined copy, from all passed results,
 * or from the results for one parsed depth. LoadData must run before any non-empty option is
 * selected, because SetDepthOption reads the stored design.
 */
using System;
using System.Collections.Generic;
using designIT7.Helpers;
using solsaFen.Engineering_Simple;
using solsaFen.Members;

using Microsoft.Maui.Controls;

namespace designIT7.ViewModels;

public class ResultsSummaryViewModel : BaseViewModel
{
    #region Private Data

    Command mViewMember;
    private bool mLoadingData;
    private calsavikCS_SimpleDesign mSimple;
    /// <summary>
    /// Members whose Selected flag MemberViewed toggles; the constructor starts it empty.
    /// </summary>
    private ObservableRangeCollection<calsavikCS_MemberBase> Designs;
    private calsavikCS_MemberBase mLastViewedMember;
    private calsavikCS_SimpleCalcResults mResult;
    private string mSelectedDepthOption;
    private bool mInstallNotesVisible;
    private string mSelectedMemberText;
    private string mUpdateButtonText;

    #endregion Private Data
    #region Public Data

    public ObservableRangeCollection<calsavikCS_SimpleCalcResults> ResultsItems { get; set; }

    /// <summary>
    /// Snapshot of the refined results taken in LoadData, so the optimised option can restore them
    /// after another filter has replaced ResultsItems.
    /// </summary>
    public ObservableRangeCollection<calsavikCS_SimpleCalcResults> mOrigRefinedResults { get; set; }

    public ObservableRangeCollection<String> DepthOptions { get; set; }

    #endregion Public  Data
    #region Constructor

    public ResultsSummaryViewModel()
	{
        // Small displays hide the installation notes, and every other display type shows them.
        if (Globals.DeviceDisplayType == eDeviceType.SmallDisplay)
        {
            InstallNotesVisible = false;
        }
        else
        {
            InstallNotesVisible = true;
        }

        Designs = new ObservableRangeCollection<calsavikCS_MemberBase>();
        ResultsItems = new ObservableRangeCollection<calsavikCS_SimpleCalcResults>();
        mOrigRefinedResults = new ObservableRangeCollection<calsavikCS_SimpleCalcResults>();
        DepthOptions = new ObservableRangeCollection<String>();
    }

    #endregion Constructor
    #region Public Methods

    public calsavikCS_SimpleCalcResults SelectedResult
    {
        get { return mResult; }
        set { SetProperty(ref mResult, value); }
    }

    /// <summary>
    /// Selects only the given member, unless it was also the last one viewed, in which case every
    /// member is deselected and the memory is cleared; for example, viewing A selects A, viewing A
    /// again clears all, and a third time selects A again.
    /// </summary>
    private void MemberViewed(calsavikCS_MemberBase member)
    {
        Boolean mbFound = false;

        foreach (calsavikCS_MemberBase mbm in Designs)
        {
            if (mbm == member && mbm != mLastViewedMember)
            {
                mbm.Selected = true;
                mbFound = true;
            }
            else
                mbm.Selected = false;
        }

        if (mbFound)
            mLastViewedMember = member;
        else
            mLastViewedMember = null;
    }

    public void LoadData(calsavikCS_SimpleDesign simple)
    {
        mSimple = simple;

        List<calsavikCS_SimpleCalcResults> results = new List<calsavikCS_SimpleCalcResults>();
        List<calsavikCS_SimpleCalcResults> origResults = new List<calsavikCS_SimpleCalcResults>();

        // Each refined result goes into both lists, so the two collections hold the same items but
        // stay separate lists, and later filtering of ResultsItems leaves the snapshot intact.
        foreach (calsavikCS_SimpleCalcResults result in simple.RefinedResults)
        {
            results.Add(result);
            origResults.Add(result);
        }

        ResultsItems.ReplaceRange(results);
        mOrigRefinedResults.ReplaceRange(origResults);

        List<int> options = new List<int>();

        foreach (int nOption in mSimple.GetDepthOptions())
        {
            options.Add(nOption);
        }

        // Picker order is Optimised, then the sorted depths, then All; depths 300 and 200 give
        // Optimised, 200, 300, All.
        List<String> depthOpts = new List<String>();
        depthOpts.Add("Optimised");

        options.Sort();
        foreach (int nOption in options)
        {
            depthOpts.Add(nOption.ToString());
        }

        depthOpts.Add("All");
        DepthOptions.Clear();
        DepthOptions.ReplaceRange(depthOpts);

        // Skipped when LoadData is reached while the depth setter is running, so that setter's
        // choice is not overwritten with Optimised.
        if (!mLoadingData)
            SelectedDepthOption = "Optimised";
    }

    public string SelectedDepthOption
    {
        get { return mSelectedDepthOption; }
        set {
            // mLoadingData is true only while SetDepthOption runs for this value, which marks that
            // window for LoadData.
            mLoadingData = true;
            SetProperty(ref mSelectedDepthOption, value);
            SetDepthOption( mSelectedDepthOption );
            mLoadingData = false;
        }
    }

    public Boolean InstallNotesVisible
    {
        get { return mInstallNotesVisible; }
        set { SetProperty(ref mInstallNotesVisible, value); }
    }
    public string SelectedMemberText
    {
        get { return mSelectedMemberText; }
        set { SetProperty(ref mSelectedMemberText, value); }
    }

    public string UpdateButtonText
    {
        get { return mUpdateButtonText; }
        set { SetProperty(ref mUpdateButtonText, value); }
    }

    public void SetDepthOption( string strItem )
    {
        if (!String.IsNullOrEmpty(strItem))
        {
            List<calsavikCS_SimpleCalcResults> results = new List<calsavikCS_SimpleCalcResults>();
            // Matching is case-insensitive, and a null or empty item leaves ResultsItems
            // unchanged.
            switch (strItem.ToLower())
            {
                case "all":
                    foreach (calsavikCS_SimpleCalcResults result in mSimple.AllPassedResults)
                    {
                        results.Add(result);
                    }
                    ResultsItems.ReplaceRange(results);
                    break;

                // Restores the results from the snapshot rather than rereading the design.
                case "optimised":
                    foreach (var result in mOrigRefinedResults)
                    {
                        results.Add(result);
                    }
                    ResultsItems.ReplaceRange(results);
                    break;
                default:
                    int nDepth;
                    // A failed parse leaves nDepth at 0, so unmatched text or 0 falls through to
                    // all passed results, while 250 shows only GetDepthResults(250).
                    int.TryParse(strItem, out nDepth);
                    if (nDepth == 0)
                    {
                        foreach (calsavikCS_SimpleCalcResults result in mSimple.AllPassedResults)
                        {
                            results.Add(result);
                        }
                        ResultsItems.ReplaceRange(results);
                    }
                    else
                    {
                        foreach (calsavikCS_SimpleCalcResults result in mSimple.GetDepthResults(nDepth))
                        {
                            results.Add(result);
                        }
                        ResultsItems.ReplaceRange(results);
                    }
                    break;
            }
        }
    }

    #endregion Public Methods
}
