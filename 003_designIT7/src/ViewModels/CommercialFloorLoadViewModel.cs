/*
 * Edits a commercial floor live load held as one text value, CommercialLoad, that a view binds to.
 * When built for a live load, the incoming text is split into a uniform part and a point part.
 * Choosing either part from UDLList or PointLoadList rebuilds the combined text once both parts
 * are set. Three commands hand the result back through events: AcceptLoad sends the current text,
 * while fiftyAccept and hundredAccept first overwrite it with a fixed value.
 */
using solsaFen.Parameters;
using designIT7.Helpers;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;


namespace designIT7.ViewModels
{
    using solsaFen.Parameters;
    using Microsoft.Maui.Controls;
    using System;
    using System.Collections.Generic;

    public class CommercialFloorLoadViewModel : BaseViewModel
    {
        public ObservableRangeCollection<string> UDLList { get; set; }
        public ObservableRangeCollection<string> PointLoadList { get; set; }

        /// <summary>
        /// AcceptLoad raises this with the current CommercialLoad text; fifityValue and
        /// hundredValue are raised only by the two fixed-value commands.
        /// </summary>
        public EventHandler<string> Accepted;
        public EventHandler<string> fifityValue;
        public EventHandler<string> hundredValue;
        /// <summary>
        /// defaultvalue seeds CommercialLoad. When isliveload is true, the value is also split and
        /// both halves are assigned through their setters, so the text is rebuilt in the combined
        /// form; for example, UDL "3.0" and point "4.5" give "3.0 kPa/4.5 kN".
        /// </summary>
        public CommercialFloorLoadViewModel(string defaultvalue, bool isliveload)
        {
            CommercialLoad = defaultvalue;
            if (isliveload)
            {
                string xUnformVal;
                string xPointLoadVal;
                calsavikCS_LiveLoad.GetLiveLoadValuesFromString(defaultvalue, out xUnformVal, out xPointLoadVal);
                //need to set the UDL and Point Load properties
                UDLSelected = xUnformVal;
                PointLoadSelected = xPointLoadVal;
            }
            //Setup UDL list
            UDLList = new ObservableRangeCollection<string>()
            {
                "2.5",
                "3.0",
                "4.0",
                "5.0",
                "7.5"
            };
            //Setup Point Load List
            PointLoadList = new ObservableRangeCollection<string>()
            {
                "2.7",
                "3.6",
                "4.5",
                "9.0"
            };
        }

        private string mCommercialLoad;
        public string CommercialLoad
        {
            get
            {
                return mCommercialLoad;
            }
            set
            {
                SetProperty(ref mCommercialLoad, value, "CommercialLoad");
            }
        }

        private string mUDLSelected;
        public string UDLSelected
        {
            get
            {
                return mUDLSelected;
            }
            set
            {
                SetProperty(ref mUDLSelected, value, "UDLSelected");
                // Each of the two setters calls SetLiveLoad, so changing either half rewrites
                // CommercialLoad.
                SetLiveLoad();
            }
        }

        private string mPointLoadSelected;
        public string PointLoadSelected
        {
            get
            {
                return mPointLoadSelected;
            }
            set
            {
                SetProperty(ref mPointLoadSelected, value, "PointLoadSelected");
                SetLiveLoad();
            }
        }

        private void SetLiveLoad()
        {
            // Nothing is written until both halves are non-empty, so setting only the first half
            // leaves CommercialLoad as it was.
            if (!string.IsNullOrEmpty(mUDLSelected) & !string.IsNullOrEmpty(mPointLoadSelected))
            {
                CommercialLoad = $"{mUDLSelected} kPa/{mPointLoadSelected} kN";
            }
        }

        private Command mAcceptLoad;
        public Command AcceptLoad
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards.
                return mAcceptLoad ?? (mAcceptLoad = new Command(() =>
                {
                    Accepted.Invoke(this, CommercialLoad);
                }));
            }
        }

        private Command mfiftyAccept;
        public Command fiftyAccept
        {
            get
            {
                return mfiftyAccept ?? (mfiftyAccept = new Command(() =>
                {
                    // The fixed value replaces any combined text before the event is raised, so
                    // handlers receive "50" rather than the kPa/kN form.
                    CommercialLoad = "50";
                    fifityValue.Invoke(this, CommercialLoad);
                }));
            }
        }

        private Command mhundredAccept;
        public Command hundredAccept
        {
            get
            {
                return mhundredAccept ?? (mhundredAccept = new Command(() =>
                {
                    CommercialLoad = "100";
                    hundredValue.Invoke(this, CommercialLoad);
                }));
            }
        }
    }
}
