using System;
using System.Collections.Generic;

namespace galriTia
{
    /// <summary>
    /// The screens, menus and actions of one system for the current country and device, read once
    /// from the embedded data.
    /// </summary>
    public class chhScrColl_Screens
    {
        private calsavikColl_AllScreenData mScreenData;
        private Dictionary<string, string> mAncillaryProducts;

        /// <param name="country">"Australia" or "New Zealand" (the enum names work too)</param>
        public chhScrColl_Screens(string country, calsavikEnumSystems system, Dictionary<string, string> ancillaryProducts,
            eTargetDevice device = eTargetDevice.desktop)
        {
            calsavikEnumCountry ctry;
            if (!Enum.TryParse((country ?? "").Replace(" ", ""), true, out ctry))
            {
                ctry = calsavikEnumCountry.Australia;
            }
            mAncillaryProducts = ancillaryProducts ?? new Dictionary<string, string>();
            mScreenData = new calsavikColl_AllScreenData(ctry, device);
            mScreenData.LoadData(system);
            mScreenData.PopulateMenus();
        }

        public calsavikColl_AllScreenData ScreenData
        {
            get { return mScreenData; }
        }

        public calsavikSCRColl_Menu GetMenus()
        {
            return mScreenData.GetMenuData();
        }

        public calsavikSCR_Screen Screen(string screenId, calsavikCS_Analysis analysis, calsavikCS_SnowLoad snowLoad, string supplierPreference)
        {
            return mScreenData.CreateScreenObject(screenId, mAncillaryProducts, analysis, snowLoad, supplierPreference);
        }

        /// <summary>
        /// The action with the id; an empty action (no images, no calculator) for no id.
        /// </summary>
        public calsavikSCR_DisplayAction GetActionObject(string actionId)
        {
            if (string.IsNullOrEmpty(actionId))
            {
                return new calsavikSCR_DisplayAction("", "", null, null, null, true, "");
            }
            return mScreenData.CreateActionObject(actionId, "");
        }
    }
}
