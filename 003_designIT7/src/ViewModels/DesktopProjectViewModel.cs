/*
 * Loads every menu screen once when constructed, through Globals.Menus.GetAllMenus.
 * RefreshMenuList then filters that fixed list by a case-insensitive substring match on
 * SearchText. It replaces SearchResults in one step and sets two opposite flags for the found and
 * not-found views.
 */
using galriTia;
using System;
using System.Collections.Generic;
using System.Linq;

namespace designIT7.ViewModels
{
    public class DesktopProjectViewModel : BaseViewModel
    {
        public Helpers.ObservableRangeCollection<calsavikSCR_MenuItem> SearchResults { get; set; }
        /// <summary>
        /// Filled once in the constructor and only read afterwards.
        /// </summary>
        List<calsavikSCR_MenuItem> AllScreens;

        bool mNoResults;
        bool mResultsFound;

        public DesktopProjectViewModel()
        {            
            SearchResults = new Helpers.ObservableRangeCollection<calsavikSCR_MenuItem>();
            AllScreens = new List<calsavikSCR_MenuItem>();

            Globals.Menus.GetAllMenus(ref AllScreens);
        }

        public void RefreshMenuList(string textentered)
        {
            List<calsavikSCR_MenuItem> tempMenus = new List<calsavikSCR_MenuItem>();

            // Null or empty text matches nothing, so the results are emptied and NoResults becomes
            // true.
            if (!string.IsNullOrEmpty(textentered))
            {
                foreach (calsavikSCR_MenuItem item in AllScreens)
                {
                    // Both sides are lower-cased, so "Beam" matches "floor beam".
                    if (item.SearchText.ToLower().Contains(textentered.ToLower()))
                    {
                        tempMenus.Add(item);
                    }
                }
            }

            SearchResults.ReplaceRange(tempMenus);

            // The two flags are always set as opposites.
            ResultsFound = tempMenus.Count > 0;
            NoResults = tempMenus.Count == 0;
        }

        public bool NoResults
        {
            get { return mNoResults; }
            set { SetProperty(ref mNoResults, value); }
        }

        public bool ResultsFound
        {
            get { return mResultsFound; }
            set { SetProperty(ref mResultsFound, value); }
        }
    }
}
