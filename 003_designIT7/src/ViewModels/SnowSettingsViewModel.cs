/*
 * Builds the list of snow zone names offered for a job from the zones defined for its country and
 * region. Where a zone matches the job's current snow class, the job's own object is used in its
 * place. For Australian jobs a zone is listed only if it passes a region filter, while for any
 * other country every zone is added.
 */
using System;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using designIT7.ViewModels;
using designIT7.Helpers;
using designIT7.Models;
using solsaFen;
using solsaFen.Members;
using Syncfusion;

namespace designIT7.ViewModels
{
    public class SnowSettingsViewModel : BaseViewModel
    {
        #region Constructors

        /// <summary>
        /// Snow settings ViewModel
        /// </summary>
        public SnowSettingsViewModel (calsavikCS_Job inJob)
        {
            mJob = inJob;
            this.SnowZones = new ObservableRangeCollection<string>();

            foreach (calsavikCS_SnowLoad nextSnowZone in calsavikColl_Lists.GetSnowZones(mJob.ProjectCountry, mJob.ProjectRegion))
            {
                calsavikCS_SnowLoad chSL;
                // The job's selected snow class stands in for the matching entry, so its zone name
                // is the one checked and added.
                if (mJob.ProjectSnowClass.SnowZone == nextSnowZone.SnowZone)
                {
                    chSL = mJob.ProjectSnowClass;
                }
                else
                {
                    chSL = nextSnowZone;
                }


                // An Australian zone is kept when it is "-" or empty, or when the region id
                // contains one of the listed codes paired with that zone, and any other pair is
                // dropped. A region id containing NSW keeps AN, AC and AS but not AT.
                if (mJob.ProjectCountry == calsavikEnumCountry.Australia)
                {
                    bool Display = false;

                    if (chSL.SnowZone == "-" || chSL.SnowZone == "")
                    {
                        Display = true;
                    }
                    else if (mJob.ProjectRegion.Id.Contains("VIC") && chSL.SnowZone == "AS")
                    {
                        Display = true;
                    }
                    else if (mJob.ProjectRegion.Id.Contains("TAS") && chSL.SnowZone == "AT")
                    {
                        Display = true;
                    }
                    else if (mJob.ProjectRegion.Id.Contains("ACT") && chSL.SnowZone == "AS")
                    {
                        Display = true;
                    }
                    else if (mJob.ProjectRegion.Id.Contains("NSW") && chSL.SnowZone == "AN")
                    {
                        Display = true;
                    }
                    else if (mJob.ProjectRegion.Id.Contains("NSW") && chSL.SnowZone == "AC")
                    {
                        Display = true;
                    }
                    else if (mJob.ProjectRegion.Id.Contains("NSW") && chSL.SnowZone == "AS")
                    {
                        Display = true;
                    }

                    if (Display)
                    {
                        SnowZones.Add(chSL.SnowZone);
                    }
                }
                else
                {
                    // Outside Australia no filter applies and each zone from the list is added.
                    SnowZones.Add(chSL.SnowZone);
                }

            }
        }


        #region Public Properties
        public ObservableRangeCollection<string> SnowZones { get; set; }
        private calsavikCS_Job mJob;
        #endregion
        #endregion
    }
}
