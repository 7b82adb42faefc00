/*
 * Backs the project defaults screen, where country, region, wind class, snow load, supplier
 * preference, building authority and print options are written straight onto the job passed in.
 * Setting SelectedCountry runs ChangeCountry, which rebuilds the region list and picks a region.
 * The SelectedRegion setter then runs ChangeRegion, which rebuilds the wind classes and picks one,
 * and ChangeCountry runs ChangeRegion once more at its end. Country, region and supplier changes
 * rebuild and save the product defaults and reset the global analysis through Globals.
 * CountryChanged, SnowChanged and SettingsChanged tell the page what changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using solsaFen;
using solsaFen.Members;
using designIT7.Models;
using designIT7.Views.ProjectPages;
using Microsoft.Maui.Controls;

using designIT7.Helpers;


namespace designIT7.ViewModels
{
    public class ProjectDefaultsViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised by ChangeCountry only when the chosen country differs from the current analysis's
        /// country. It fires after DITSettings is updated and before the analysis and product
        /// defaults are reset.
        /// </summary>
        public EventHandler CountryChanged;
        /// <summary>
        /// Raised after a snow load accepted on the snow page replaces the job's load, and after
        /// SettingsChanged has fired.
        /// </summary>
        public EventHandler SnowChanged;
        /// <summary>
        /// Raised through ChangeEnvironment on wind class, region and snow changes, and directly by
        /// the PrintProducer and PrintEnviront setters. PrintNotes and BuildingAuthority changes do
        /// not raise it.
        /// </summary>
        public EventHandler SettingsChanged;
        private calsavikCS_Job mJob;
        /// <summary>
        /// Replaced by AvailProdColl.ResetProductDefaults on each country, region or supplier
        /// change, and saved for the country right after.
        /// </summary>
        public AvailProdColl ProductDefaults;
        private string mSnowHeader;
        private string mWindHeader;
        private bool mIsSettings;
        private bool mAfterLoad;
        private bool mRegionVisible;
        private calsavikCS_Region mSelectedRegion;
        private calsavikCS_WindClass mSelectedWindClass;
        private bool mSnowVisible;
        private bool mWindAndSnowVisible;
        private string mSelectedCountry;
        private bool mCountryVisible;
        private bool mShowDisabledExplanation;
        private string mSnowText;
        private Command mChangeSnow;
        private string mBuildingAuthority;
        private bool mBuildingAuthorityVisible;
        private bool mSupplierPreferenceVisible;
        private string mSupplierPreference;
        private bool mPrintNotes;
        private bool mProducerStatementVisible;
        private bool mPrintProducer;
        private bool mEnvironStatementVisible;
        private bool mPrintEnviront;

        public ObservableRangeCollection<calsavikCS_Region> Regions { get; set; }
        public ObservableRangeCollection<string> Countries { get; set; }
        public ObservableRangeCollection<string> SupplierPreferenceList { get; set; }
        public ObservableRangeCollection<calsavikCS_WindClass> WindClasses { get; set; }
        public ObservableRangeCollection<string> BuildingAuthorities { get; set; }

        public ProjectDefaultsViewModel(calsavikCS_Job inJob, bool IsSettings)
        {
            mJob = inJob;
            // Wind and snow inputs are hidden for the ltf system and shown for every other system.
            if (inJob.WhichSystem == calsavikEnumSystem.ltf)
            {
                WindAndSnowVisible = false;
            }
            else
            {
                WindAndSnowVisible = true;
            }
            
            Regions = new ObservableRangeCollection<calsavikCS_Region>();
            WindClasses = new ObservableRangeCollection<calsavikCS_WindClass>();
            // These strings are matched by text. ChangeCountry compares SelectedCountry exactly
            // with "Australia", so these entries and that literal must stay in step.
            Countries = new ObservableRangeCollection<string>() { "New Zealand", "Australia" };
            // Order matters: index 1 stands for the "NTT" code and index 0 for the other supplier,
            // both in this constructor and in the SelectedRegion setter.
            SupplierPreferenceList = new ObservableRangeCollection<string>() { "Meyer Timber", "Newcastle Timber Trading" };
            BuildingAuthorities = new ObservableRangeCollection<string>(Globals.GetBuildingAuthorities());
            mIsSettings = IsSettings;
            CountryVisible = true;
            if (mJob.ProjectCountry == calsavikEnumCountry.NewZealand)
            {
                RegionVisible = false;
                // Assigning SelectedCountry already runs ChangeCountry during construction. That
                // can reset the analysis and product defaults, and it fills Regions and
                // WindClasses before the remaining fields below are set.
                SelectedCountry = "New Zealand";
                if (Globals.DeviceDisplayType == eDeviceType.Phone)
                {
                    // The producer statement toggle is shown only on phones; on other device types
                    // it stays at its default of hidden.
                    ProducerStatementVisible = true;
                }
                EnvironStatementVisible = true;
               
                // The building authority picker is shown only when the page is opened as settings.
                BuildingAuthorityVisible = IsSettings;   
                BuildingAuthority = inJob.BuildingAuthority;
                PrintProducer = inJob.PrintProducerStatement;
                PrintEnviront = inJob.PrintEnvironStatement;

            }
            else
            {
                RegionVisible = true;
                SelectedCountry = "Australia";
                // A job code of "NTT" picks the second list entry, and anything else, including
                // null, picks the first. The setter maps the text back to a code and resets
                // product defaults only when that code differs from the job's.
                SupplierPreference = mJob.SupplierPreference == "NTT" ? SupplierPreferenceList[1] : SupplierPreferenceList[0];
                
            }

            // ChangeCountry assigns a snow load only when the country changes, so the job can
            // still arrive here without one. The placeholder keeps ToStringPretty below from
            // running on null.
            if (mJob.ProjectSnowClass == null)
            {
                mJob.ProjectSnowClass = new calsavikCS_SnowLoad(mJob.ProjectCountry, "-", 0);
            }

            //Printing
           
            PrintNotes = inJob.PrintNotesInCertificate;

            mSnowHeader = Globals.CurrentJobElement.CurrentAnalysis.UISnowDescription;
            mWindHeader = Globals.CurrentJobElement.CurrentAnalysis.UIWindDescription;
            SnowText = mJob.ProjectSnowClass.ToStringPretty();
            // Refresh only hides the supplier picker.
            Refresh();
            mAfterLoad = true;
        }

        public void Refresh()
        {
            SupplierPreferenceVisible = false;
        }

        private void ChangeCountry()
        {
            try
            {
               
                // Any text other than exactly "Australia", case included, is treated as New
                // Zealand. Project and specifier country are always set to the same value.
                if (SelectedCountry == "Australia")
                {
                    RegionVisible = true;
                    mJob.ProjectCountry = calsavikEnumCountry.Australia;
                    mJob.SpecifierCountry = calsavikEnumCountry.Australia;
                }
                else
                {
                    RegionVisible = false;
                    mJob.ProjectCountry = calsavikEnumCountry.NewZealand;
                    mJob.SpecifierCountry = calsavikEnumCountry.NewZealand;
                }
                
                calsavikColl_Regions allregions = calsavikColl_Lists.GetRegions(mJob.ProjectCountry);
                // Region, supplier, settings, product defaults, wind and snow are reset only when
                // the job's country differs from the analysis country. Otherwise the job keeps its
                // values and only the region list is rebuilt.
                if (mJob.ProjectCountry != Globals.CurrentJobElement.CurrentAnalysis.Country)
                {
                    if (mJob.ProjectCountry == calsavikEnumCountry.Australia)
                    {
                        // The new default region is taken by list position: the second entry for
                        // Australia, the first for New Zealand. New Zealand also clears the
                        // supplier code.
                        mJob.ProjectRegion = allregions[1];
                        mJob.SupplierPreference = "Meyer";
                        DITSettings.Country = "Australia";
                    }
                    else
                    {
                        DITSettings.Country = "New Zealand";
                        mJob.ProjectRegion = allregions[0];
                        mJob.SupplierPreference = "";
                    }


                    // DITSettings already holds the new country and supplier by the time
                    // CountryChanged handlers run.
                    DITSettings.SuppPref = mJob.SupplierPreference;
                    if (CountryChanged != null)
                    {
                        CountryChanged(this, new EventArgs());
                    }

                    Globals.ResetAnalysis(mJob);
                    // Uses the region chosen above. ResetAnalysis has run first, so
                    // SetupProductDefaults works on the freshly reset CurrentAnalysis.
                    ProductDefaults = AvailProdColl.ResetProductDefaults(mJob.ProjectCountry, 
                        mJob.ProjectRegion.Id, mJob.SupplierPreference);
                    ProductDefaults.SaveList(mJob.ProjectCountry);
                    Globals.SetupProductDefaults(Globals.CurrentJobElement.CurrentAnalysis);

                    string Wind = DITSettings.ProjectWindClassForCountry(mJob.ProjectCountry);
                    // The wind class is looked up in the new analysis's collection, by the id
                    // stored in settings for this country.
                    mJob.ProjectWindClass = Globals.CurrentJobElement.CurrentAnalysis.WindClassCollection.GetItem(Wind);
                    string Snow = DITSettings.ProjectSnowDetailsForCountry(mJob.ProjectCountry);
                    // An empty or missing stored snow description gives a load with an empty name
                    // and 0, instead of the text being parsed.
                    if (String.IsNullOrEmpty(Snow))
                    {
                        mJob.ProjectSnowClass = new calsavikCS_SnowLoad(mJob.ProjectCountry, "", 0);
                    }
                    else
                    {
                        mJob.ProjectSnowClass = new calsavikCS_SnowLoad(mJob.ProjectCountry, Snow);
                    }
                    SnowText = mJob.ProjectSnowClass.ToStringPretty();
                }

                List<calsavikCS_Region> AllowableRegions = new List<calsavikCS_Region>();
                // Australia lists every region except those with id "ALL", compared
                // case-insensitively; New Zealand lists only the "ALL" entries. Example: ids
                // {"ALL","NSW","VIC"} give NSW and VIC for Australia and just ALL for New Zealand.
                if (mJob.ProjectCountry == calsavikEnumCountry.Australia)
                {
                    foreach (calsavikCS_Region Region in allregions)
                    {

                        if ( Region.Id.ToUpper() != "ALL")
                        {
                            AllowableRegions.Add(Region);
                        }
                        
                    }
                }
                else
                {
                    foreach (calsavikCS_Region Region in allregions)
                    {

                        if (Region.Id.ToUpper() == "ALL")
                        {
                            AllowableRegions.Add(Region);
                        }
                    }
                    
                }

                Regions.ReplaceRange(AllowableRegions);
                // Australia selects the first region when the job has none, otherwise the entry
                // with the job's id; if no id matches, SelectedRegion keeps its previous value.
                // New Zealand takes the first entry, so its filtered list must hold at least one
                // "ALL" region.
                if (mJob.ProjectCountry == calsavikEnumCountry.Australia)
                {
                    if (mJob.ProjectRegion == null)
                    {
                        SelectedRegion = Regions[0];
                    }
                    else
                    {
                        foreach (calsavikCS_Region Region in Regions)
                        {
                            if (mJob.ProjectRegion.Id == Region.Id)
                            {
                                SelectedRegion = Region;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    SelectedRegion = Regions[0];
                }
                // The SelectedRegion setter already calls ChangeRegion for non-null values. This
                // call repeats it, so wind classes are rebuilt even when no region was assigned.
                ChangeRegion(false);

            }
            catch (Exception ex)
            {
               Globals.HandleException(ex, "Error");
            }

        }

        public void ChangeRegion(bool FromCombo = false)
        {
            // Snow input is shown for Australian regions VIC, NSW, ACT and TAS, hidden for other
            // Australian regions, and shown for New Zealand. With no region selected in Australia,
            // the flag is left unchanged.
            if (mJob.ProjectCountry == calsavikEnumCountry.Australia)
            {
                if (SelectedRegion != null)
                {
                    string state = SelectedRegion.Id;

                    if (state == "VIC" || state == "NSW" || state == "ACT" || state == "TAS")
                    {
                        SnowVisible = true;
                    }
                    else
                    {
                        SnowVisible = false;
                    }
                }
            }
            else
            {
                SnowVisible = true;
            }
            
            // Wind classes come from the job's region, which the SelectedRegion setter has already
            // written, not from SelectedRegion itself.
            calsavikColl_WindClasses wc = calsavikColl_Lists.GetWindClasses(mJob.ProjectCountry, mJob.ProjectRegion);
            WindClasses.ReplaceRange(wc);
            // The job's wind class is kept when its id is in the new list; otherwise the first
            // class is chosen. Either assignment writes back to the job and raises
            // SettingsChanged. The loop reads mJob.ProjectWindClass.Id, and the fallback needs a
            // non-empty list.
            bool found = false;
            foreach (calsavikCS_WindClass WindClass in WindClasses)
            {
                if (mJob.ProjectWindClass.Id == WindClass.Id)
                {
                    SelectedWindClass = WindClass;
                   found = true;
                    break;
                }
            }
            if (SelectedWindClass == null | !found)
            {
                SelectedWindClass = WindClasses[0];
            }
            // SettingsChanged fires again here, after the selection above has already raised it.
            ChangeEnvironment();
        }
        public bool RegionVisible
        {
            get { return mRegionVisible; }
            set { SetProperty(ref mRegionVisible , value); }
        }

        public calsavikCS_Region SelectedRegion
        {
            get { return mSelectedRegion; }
            set
            {
                // Notification is raised before the job is updated. A null value only updates the
                // stored field.
                SetProperty(ref mSelectedRegion, value);
                if (value != null)
                {
                    // A region with the same id as the job's only replaces the object reference.
                    // Product defaults are rebuilt only when the id really changes.
                    if (mJob.ProjectRegion == null || value.Id != mJob.ProjectRegion.Id)
                    {
                        mJob.ProjectRegion = value;
                        // In Australia the supplier falls back to the first list entry unless the
                        // new region is NSW and a supplier is already chosen. Going through the
                        // SupplierPreference setter may itself reset product defaults before the
                        // reset below.
                        if (mJob.ProjectCountry == calsavikEnumCountry.Australia && (SupplierPreference == null | mJob.ProjectRegion.Id != "NSW"))
                        {
                            //Changed from NSW to another region, otherwise SupplierPreference is set
                            SupplierPreference = SupplierPreferenceList[0];
                        }
                        //Supplier preference must be set BEFORE this. 
                        ProductDefaults = AvailProdColl.ResetProductDefaults(mJob.ProjectCountry, value.Id, mJob.SupplierPreference);
                        ProductDefaults.SaveList(mJob.ProjectCountry);
                        Globals.ResetAnalysis(mJob);
                        Globals.SetupProductDefaults(Globals.CurrentJobElement.CurrentAnalysis);
                    }
                    else
                    {
                        mJob.ProjectRegion = value;
                   }
                    // ChangeRegion runs after every non-null assignment, so visibility and wind
                    // classes follow each region change.
                    ChangeRegion(true);
                }
            }
        }


        public calsavikCS_WindClass SelectedWindClass
        {
            get
            {
                return mSelectedWindClass;
            }
            set
            {
                // Null is ignored, so a null assignment never clears the job's wind class.
                if (value != null)
                {
                    SetProperty(ref mSelectedWindClass, value);
                    mJob.ProjectWindClass = value;
                    ChangeEnvironment();
                }
            }
        }


        public bool SnowVisible
        {
            get
            {
                return mSnowVisible;
            }

            set
            {
                SetProperty(ref mSnowVisible, value);
            }
        }
        
        public bool WindAndSnowVisible
        {
            get
            {
                return mWindAndSnowVisible;
            }

            set
            {
               SetProperty(ref mWindAndSnowVisible, value);
            }
        }

        public string SelectedCountry
        {
            get
            {
                return mSelectedCountry;
            }
            set
            {
                SetProperty(ref mSelectedCountry, value);
                // ChangeCountry runs on every assignment, even when the value is unchanged.
                ChangeCountry();
            }
        }

        public calsavikEnumCountry SelectedCountryEnum
        {
            get
            {
                // This comparison ignores case, unlike ChangeCountry's exact one. Any other text
                // gives New Zealand, and a null SelectedCountry throws.
                if (SelectedCountry.ToLower() == "australia")
                {
                    return calsavikEnumCountry.Australia;
                }
                return calsavikEnumCountry.NewZealand;
            }

        }
        public bool CountryVisible
        {
            get
            {
                    return mCountryVisible;
            }
            set
            {
                SetProperty(ref mCountryVisible, value);
            }
        }

        
        public string WindHeader
        {
            get
            {
                return mWindHeader;
            }
            set
            {
                SetProperty(ref mWindHeader, value);
            }
        }

        /// <summary>
        /// Reads and writes the job directly without change notification, and SnowText is not
        /// updated through this setter.
        /// </summary>
        public calsavikCS_SnowLoad SnowClass
        {
            get
            {
                return mJob.ProjectSnowClass;
            }
            set
            {
                mJob.ProjectSnowClass = value;
            }
        }

        public bool ShowDisabledExplanation
        {
            get
            {
                return mShowDisabledExplanation;
            }
            set
            {
                SetProperty(ref mShowDisabledExplanation, value);
            }
        }

        public string SnowText
        {
            get
            {
                return mSnowText;
            }
            set
            {
                SetProperty(ref mSnowText, value);
            }
        }

        private void ChangeEnvironment()
        {
            if (SettingsChanged != null)
            {
                SettingsChanged(this, new EventArgs());
            }
        }

        public Command ChangeSnow
        {
            get
            {
                // The command is built once, on first access. Each run creates a new snow page for
                // the job and subscribes to its AcceptPressed before pushing it onto the main
                // page's navigation stack.
                return mChangeSnow ?? (mChangeSnow = new Command(async () =>
                {
                    SnowSettingsPage Snow = new SnowSettingsPage(mJob);
                    Snow.AcceptPressed += Ss_AcceptPressed;
                    await Application.Current.MainPage.Navigation.PushAsync(Snow);
                }));
            }
        }
        private void Ss_AcceptPressed(object sender, EventArgs<calsavikCS_SnowLoad> e)
        {
            try
            {
                // The pretty text of a copy of the accepted load is compared with SnowText, so
                // accepting an unchanged load raises no events.
                calsavikCS_SnowLoad snow = new calsavikCS_SnowLoad(e.Value);
                if (snow.ToStringPretty() != SnowText)
                {
                    mJob.ProjectSnowClass = snow;
                    SnowText = mJob.ProjectSnowClass.ToStringPretty();
                    ChangeEnvironment();
                    if (SnowChanged != null)
                    {
                        SnowChanged(this, new EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "Error");
            }
        }

        public string BuildingAuthority
        {
            get
            {
                return mBuildingAuthority;
            }
            set
            {
                // Every assignment is also written to the job, including the constructor's initial
                // copy taken from it.
                SetProperty(ref mBuildingAuthority, value);
                mJob.BuildingAuthority = value;
            }
        }

        public bool BuildingAuthorityVisible
        {
            get { return mBuildingAuthorityVisible; }
            set { SetProperty(ref mBuildingAuthorityVisible, value); }
        }

        public bool SupplierPreferenceVisible
        {
            get { return mSupplierPreferenceVisible; }
            set { SetProperty(ref mSupplierPreferenceVisible, value); }
        }

        public string SupplierPreference
        {
            get { return mSupplierPreference; }
            set 
            {
                SetProperty(ref mSupplierPreference, value);
                
                //Decide what Supplier was selected
                string TargetSupplier = "";
                // Any text containing "newcastle", in any case, maps to "NTT", and everything else
                // maps to the other supplier code. A null value throws here.
                if (value.ToLower().Contains("newcastle"))
                {
                    TargetSupplier = "NTT";
                }
                else
                {
                    TargetSupplier = "Meyer";
                }

                //If it has changed, then need to change the product defaults
                if (TargetSupplier != null)
                {
                    // Only a changed code triggers the reset, which uses the job's current region,
                    // so ProjectRegion must be set. Order: settings updated, product defaults
                    // rebuilt and saved, then the analysis reset and the defaults applied to it.
                    if (TargetSupplier != mJob.SupplierPreference)
                    {
                        mJob.SupplierPreference = TargetSupplier;
                        DITSettings.SuppPref = TargetSupplier;
                        ProductDefaults = AvailProdColl.ResetProductDefaults(mJob.ProjectCountry, mJob.ProjectRegion.Id, TargetSupplier);
                        ProductDefaults.SaveList(mJob.ProjectCountry);
                        Globals.ResetAnalysis(mJob);
                        Globals.SetupProductDefaults(Globals.CurrentJobElement.CurrentAnalysis);
                    }

                }
            }
        }

        public bool PrintNotes
        {
            get { return mPrintNotes; }
            // Writes through to the job but, unlike the two print toggles below, raises no
            // SettingsChanged.
            set { SetProperty(ref mPrintNotes, value);  mJob.PrintNotesInCertificate = value; }
        }

        public bool ProducerStatementVisible
        {
            get { return mProducerStatementVisible; }
            set { SetProperty(ref mProducerStatementVisible, value); }
        }

        public bool PrintProducer
        {
            get { return mPrintProducer; }
            set { SetProperty(ref mPrintProducer, value); mJob.PrintProducerStatement = value; if (SettingsChanged != null ) { SettingsChanged(this, new EventArgs()); } }
        }

        public bool EnvironStatementVisible
        {
            get { return mEnvironStatementVisible; }
            set { SetProperty(ref mEnvironStatementVisible, value); }
        }

        public bool PrintEnviront
        {
            get { return mPrintEnviront; }
            set { SetProperty(ref mPrintEnviront, value); mJob.PrintEnvironStatement = value; if (SettingsChanged != null) { SettingsChanged(this, new EventArgs()); } }
        }

    }
}
