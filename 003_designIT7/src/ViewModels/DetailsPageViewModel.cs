/*
 * Filters installation notes from a calsavikCS_Analysis into bindable lists for a details page,
 * either by product alone or by product plus one usage group. Setting TheApplication builds a new
 * analysis for the current country and WhichSystem, refills InstallGroups with that product's
 * distinct group names, then rebuilds Items. Changing SelectBy to InstallNumber, or setting
 * UsageSelected, rebuilds Items from that same analysis, so WhichSystem and SelectBy should be set
 * before TheApplication. The check methods then toggle CheckDetail on the shown notes and refresh
 * the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using solsaFen;
using solsaFen.Results;
using designIT7.Helpers;

namespace designIT7.ViewModels;

public class DetailsPageViewModel : BaseViewModel
{

    public enum calsavikSelectBy
    { 
        InstallNumber,
        Usage,
    }

    public enum calsavikStartUpDisplay
    { 
        All,
        Houses,
        Commercial 
    }
    private string mUsageSelected;
    private calsavikEnumSystem mWhichSystem;
    private calsavikStartUpDisplay mStartupDisplay;
    /// <summary>
    /// Created only by LoadGroups; if LoadItems runs before any TheApplication assignment, reading
    /// this null field throws and the exception goes to Globals.HandleException.
    /// </summary>
    private calsavikCS_Analysis mAnalysis;
    private calsavikCS_InstallationNote item;
    /// <summary>
    /// Starts as InstallNumber, the enum's zero value.
    /// </summary>
    private calsavikSelectBy mSelectBy;
    private string mTheApplication;
    /// <summary>
    /// Notes shown on the page; rebuilt by LoadItems and refreshed in place by ReLoadItems.
    /// </summary>
    public ObservableRangeCollection<calsavikCS_InstallationNote> Items { get; set; }
    public ObservableRangeCollection<string> InstallGroups { get; set; }
    /// <summary>
    /// Only read by CheckedNotes; nothing in this class fills it.
    /// </summary>
    public ObservableRangeCollection<calsavikCS_InstallationNote> newlistItems { get; set; }

    
    public DetailsPageViewModel(calsavikStartUpDisplay StartupDisplay)
    {
        mStartupDisplay = StartupDisplay;
        Items = new ObservableRangeCollection<calsavikCS_InstallationNote>();
        InstallGroups = new ObservableRangeCollection<string>();
        newlistItems = new ObservableRangeCollection<calsavikCS_InstallationNote>();
    }
    /// <summary>
    /// True only for the All startup display; Houses and Commercial make this false.
    /// </summary>
    public Boolean SystemComboVisible
    {
        get
        {
            if (mStartupDisplay == calsavikStartUpDisplay.All)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public calsavikSelectBy SelectBy
    {
        get => mSelectBy;
        set
        {
            SetProperty(ref mSelectBy, value);
            // Switching to Usage does not reload here; Items changes again when UsageSelected is
            // set.
            if (value == calsavikSelectBy.InstallNumber)
            {
                LoadItems();
            }

        }
    }
    /// <summary>
    /// Write-only; the stored value picks the notes analysed in LoadGroups and whether LoadItems
    /// takes only commercial notes.
    /// </summary>
    public calsavikEnumSystem WhichSystem
    {
        set
        {
            SetProperty(ref mWhichSystem, value);
            
        }
    }
    public string TheApplication
    {
        get => mTheApplication;
        set
        {
            // Normalised for comparison with upper-cased Product values, so "Heat pump" becomes
            // "HEATPUMP". A null value throws here.
            value = value.Replace(" ", "").ToUpper();
            SetProperty(ref mTheApplication, value);
            // Groups first, because LoadGroups creates the mAnalysis that LoadItems reads.
            LoadGroups();
            LoadItems();
        }
    }
    public string UsageSelected
    {
        get => mUsageSelected;
        set
        {
            
            // Stored before reloading, since the Usage branch of LoadItems compares each group
            // with this value.
            mUsageSelected = value;
            LoadItems();
        }
    }
    public void LoadGroups()
    {
        try
        {
            ObservableRangeCollection<string> LocalGroup = new ObservableRangeCollection<string>();
            // Items is emptied up front, so if an exception follows, it stays empty.
            Items.Clear();


            // Country comes from DITSettings and the device is fixed at Unknown.
            mAnalysis = new calsavikCS_Analysis(DITSettings.CountryEnum, mWhichSystem, calsavikEnumDevice.Unknown);

            
            foreach (calsavikCS_InstallationNote note in mAnalysis.AllInstallationNotes)
            {
                
                if (note.Product.ToUpper() == mTheApplication && !string.IsNullOrEmpty(note.Group))
                {
                    // Group holds comma-separated names that are not trimmed: "Kitchen, Bath"
                    // yields "Kitchen" and " Bath".
                    string[] allGroups = note.Group.Split(',');
                    foreach (string grp in allGroups)
                    {
                        if (!string.IsNullOrWhiteSpace(grp))
                        {
                            // Exact, case-sensitive duplicate check that keeps first-seen order.
                            if (LocalGroup.IndexOf(grp) == -1)
                                LocalGroup.Add(grp);
                        }

                    }
                }
            }

            InstallGroups.ReplaceRange(LocalGroup);
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex, "LoadGroups");
        }


    }

    public void LoadItems()
    {
        
        try
        {
            ObservableRangeCollection<calsavikCS_InstallationNote> AddToItems = new ObservableRangeCollection<calsavikCS_InstallationNote>();
            List<calsavikCS_InstallationNote> Notes = new List<calsavikCS_InstallationNote>();
            // Commercial narrows the notes to GetCommercialNotes; every other system uses all
            // notes.
            if (mWhichSystem == calsavikEnumSystem.Commercial)
            {
                Notes = mAnalysis.AllInstallationNotes.GetCommercialNotes();
            }
            else
            {
                Notes = mAnalysis.AllInstallationNotes;
            }
            foreach (calsavikCS_InstallationNote note in Notes)
            {
                // In either mode, only notes with an image name and InMenu set are candidates.
                if ((!string.IsNullOrEmpty(note.ImageName)) && (note.InMenu == true))
                {
                    if (mSelectBy == calsavikSelectBy.InstallNumber)
                    {
                        if (note.Product.ToUpper() == mTheApplication)
                        {

                            AddToItems.Add(note);

                        }
                    }
                    else if (mSelectBy == calsavikSelectBy.Usage)
                    {
                        if (note.Product.ToUpper() == TheApplication && !string.IsNullOrEmpty(note.Group))
                        {
                            string[] allGroups = note.Group.Split(',');
                            foreach (string group in allGroups)
                            {
                                if (!string.IsNullOrWhiteSpace(group))
                                {
                                    // Group matching here ignores case, unlike the duplicate check
                                    // in LoadGroups. A null UsageSelected throws and goes to
                                    // HandleException.
                                    if (group.ToUpper() == UsageSelected.ToUpper())
                                    {
                                        AddToItems.Add(note);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            ObservableRangeCollection<calsavikCS_InstallationNote> AddToItemsEnd = new ObservableRangeCollection<calsavikCS_InstallationNote>();
            foreach (calsavikCS_InstallationNote note in AddToItems)
            {
                // On tablets every candidate gets CheckDetailVisible set before the image check,
                // so notes dropped below are flagged too.
                if (Globals.DeviceDisplayType == eDeviceType.Tablet)
                {
                    note.CheckDetailVisible = true;
                }
                // Notes whose image resource cannot be found for the current job's country are
                // left out of Items.
                if (CALSAVIKImagery.GetResourceId(note.ImageName, Globals.CurrentJobElement.CurrentCountryNumber) != null)
                {
                    AddToItemsEnd.Add(note);
                }
            }
            Items.ReplaceRange(AddToItemsEnd);
            

        }

        catch (Exception ex)
        {
            Globals.HandleException(ex, "LoadItems");
        }
    }

    public void ReLoadItems()
    {
        // Items is copied into a separate collection first, so ReplaceRange is not given the
        // collection it is replacing. The contents stay the same and the list is only refreshed.
        ObservableRangeCollection<calsavikCS_InstallationNote> AddToItems = new ObservableRangeCollection<calsavikCS_InstallationNote>();
        foreach (calsavikCS_InstallationNote item in Items)
        {
            AddToItems.Add(item);
        }
        Items.ReplaceRange(AddToItems);
    }
    /// <summary>
    /// Sets or clears CheckDetail on every shown note, then refreshes the list.
    /// </summary>
    public void CheckAllDetails(Boolean checkAll)
    {
        foreach (calsavikCS_InstallationNote note in Items)
        {
            note.CheckDetail = checkAll;
        }
        ReLoadItems();
    
    }
    /// <summary>
    /// Sets CheckDetail on the note equal to item (compared with ==) and reports through savEnb
    /// whether exactly one shown note is checked.
    /// </summary>
    public void CheckIndiItem(calsavikCS_InstallationNote item, Boolean checkd, ref Boolean savEnb)
    {
        int countChecked = 0;
        foreach (calsavikCS_InstallationNote note in Items) 
        {
            if(item == note)
                note.CheckDetail = checkd;
            if(note.CheckDetail)
                countChecked += 1;
            
            // Evaluated inside the loop on a running count. If only the first and third notes are
            // checked, savEnb becomes true at the first and false at the third. With none checked,
            // savEnb keeps the caller's value.
            if (countChecked == 1)
                 savEnb = true;
            else if (countChecked >= 2)
                savEnb = false;


        }
        
    }
    /// <summary>
    /// Returns a new list holding every entry of newlistItems; CheckDetail is not consulted.
    /// </summary>
    public List<calsavikCS_InstallationNote> CheckedNotes()                                                                                                                 
    {
        List<calsavikCS_InstallationNote> checkednotes = new List<calsavikCS_InstallationNote>();
        
        foreach (calsavikCS_InstallationNote note in newlistItems)
        {
            checkednotes.Add(note);
        }
        return checkednotes;
    }
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Raises PropertyChanged; the caller's member name fills propertyName when none is passed.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }




}
