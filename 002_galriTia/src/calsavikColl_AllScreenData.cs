/*
 * Loads screen, menu, input-field, action and calculator definitions from embedded XML resources
 * into typed lists, and on request builds screen, menu, input-field, action and calculator objects
 * from them. LoadData reads the resources in a set order and sorts the field, collection and
 * action lists, so later lookups can binary-search them. PopulateMenus is a separate call that
 * fills the web-link records GetMenuData uses. Menus, screens and collection rows are filtered by
 * the country given at construction, and screens also by system and OS. Building a screen expands
 * its input-field collection recursively into field objects, applying per-collection overrides and
 * resolving "@(key)@" country string tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace galriTia
{
    /// <summary>
    /// Holds every definition for one country and target device. An instance is empty until
    /// LoadData has run, and until PopulateMenus has run for web links; every lookup and builder
    /// reads from the lists those methods fill.
    /// </summary>
    public class calsavikColl_AllScreenData
    {
        /// <summary>
        /// Decides which Menu and Screen records are kept, which collection rows apply in
        /// CreateInputFields, and which strings ConvertForCountry looks up.
        /// </summary>
        private calsavikEnumCountry mCountry;
        /// <summary>
        /// When this is phone, FindActionData first looks for an action whose ID ends in "_PHONE"
        /// before trying the plain ID.
        /// </summary>
        private eTargetDevice TargetDevice;
        private List<calsavikCS_MenusData> mMenuData = new List<calsavikCS_MenusData>();
        private List<calsavikCS_ScreensData> mScreensData = new List<calsavikCS_ScreensData>();
        private List<calsavikCS_InputFieldsData> mInputFieldsData = new List<calsavikCS_InputFieldsData>();
        private List<calsavikCS_InputFieldCollectionData> mInputFieldCollectionData = new List<calsavikCS_InputFieldCollectionData>();
        private List<calsavikCS_InputFieldCalcData> mInputFieldCalcData = new List<calsavikCS_InputFieldCalcData>();
        private List<calsavikCS_Actions> mActionsData = new List<calsavikCS_Actions>();
        /// <summary>
        /// Replaced on each CreateScreenObject call and then filtered by
        /// GetAncillaryProductsForSpec, which reads it from this field rather than from a
        /// parameter.
        /// </summary>
        private Dictionary<string, string> mAncillaryProducts = new Dictionary<string, string>();

        public calsavikColl_AllScreenData(calsavikEnumCountry Country, eTargetDevice targetdevice)
        {
            // Only country and device are stored here; every list stays empty until LoadData (and
            // PopulateMenus) runs.
            mCountry = Country;
            TargetDevice = targetdevice;
        }

        //--------------------------------------------------------------------------------------------
        #region Properties
        //--------------------------------------------------------------------------------------------

        public List<calsavikCS_InputFieldCollectionData> InputFieldCollectionData
        {
            // CreateInputFields scans this list with a filter, while FindInputFieldCollectionData
            // binary-searches it with CompareInputFieldsCollection, so a list assigned here must
            // be sorted by that comparer for that lookup.
            get { return mInputFieldCollectionData; }
            set { mInputFieldCollectionData = value; }
        }

        public List<calsavikCS_Actions> ActionsData
        {
            // FindActionData binary-searches this list with CompareActions, so a list assigned
            // through this setter must already be sorted by that comparer or lookups can miss
            // rows.
            get { return mActionsData; }
            set { mActionsData = value; }
        }

        public List<calsavikCS_InputFieldCalcData> InputFieldCalcData
        {
            get { return mInputFieldCalcData; }
            set { mInputFieldCalcData = value; }
        }

        public List<calsavikCS_InputFieldsData> InputFieldsData
        {
            // FindInputFieldData binary-searches this list with CompareInputFields; a replacement
            // list must be sorted the same way, because the load-time sort is not repeated.
            get { return mInputFieldsData; }
            set { mInputFieldsData = value; }
        }
        public List<calsavikCS_MenusData> MenuData
        {
            get { return mMenuData; }
            set { mMenuData = value; }
        }
        public List<calsavikCS_ScreensData> ScreensData
        {
            get { return mScreensData; }
            set { mScreensData = value; }
        }
        #endregion
        //--------------------------------------------------------------------------------------------
        #region Data Reading
        //--------------------------------------------------------------------------------------------
        internal bool LoadData(calsavikEnumSystems ForSystem)
        {
            // Records are appended to the existing lists, which are not cleared first, so calling
            // this twice adds each record a second time.
            try
            {
                // Screens come first and are the only step that takes the system filter; then
                // collection rows, input fields, actions and calculators. A false result stops the
                // remaining steps, but each step here either returns true or throws.
                if (!PopulateScreens(ForSystem))
                    return false;
                if (!PopulateInputFieldsCollection())
                    return false;
                if (!PupulateInputFields())
                    return false;
                if (!PopulateActions())
                    return false;
                if (!PopulateInputFieldCalc())
                    return false;
                return true;
            }
            catch (calsavikSCR_Exception ex)
            {
                // Library exceptions get this method added to their trace. Anything else is
                // wrapped, so callers see only calsavikSCR_Exception.
                throw ex.AddTrace("ReadData");
            }
            catch (Exception ex)
            {
                throw new calsavikSCR_Exception(ex, "ReadData");
            }
        }

        /// <summary>
        /// Fills mMenuData with the Menu records whose Country matches mCountry. LoadData does not
        /// call this, so GetMenuData only adds web links once this has run.
        /// </summary>
        internal bool PopulateMenus()
        {
            try
            {
                calsavikCS_MenusData row = null;
                System.IO.Stream strm = calsavikSCR_General.GetResourceStream(this, "dsMenus.xml");
                System.Xml.XmlReader reader;
                // Not reset for each Menu record, so a record with no Country element is tested
                // against the previous record's code. Before any Country element has been read it
                // is empty, and Enum.Parse then throws.
                string CountryCode = "";

                #region Basic XML file reader
                reader = XmlReader.Create(strm);
                // Each record is built from its start tag to its end tag. ReadInnerXml in a field
                // case leaves the reader on the node after that element, and the loop's Read then
                // steps past that node. The file therefore needs whitespace after each field
                // element, or the next element or the record's end tag is skipped.
                while (reader.Read())
                {
                    if ((reader.Name == "Menu") && (reader.IsStartElement()))
                    {
                        row = new calsavikCS_MenusData();
                    }
                    if ((reader.Name == "Menu") && !(reader.IsStartElement()))
                    {
                        // Parse ignores case; a code that is not a calsavikEnumCountry name
                        // throws, and the catch below rethrows it as calsavikSCR_Exception.
                        if ((calsavikEnumCountry)Enum.Parse(typeof(calsavikEnumCountry), CountryCode, true) == mCountry) mMenuData.Add(row);
                    }
                    // Element names are matched case-sensitively and as they stand, so "token" and
                    // "menutext" must be lower case in the resource. A field element seen before
                    // any Menu start tag finds row null and throws.
                    switch (reader.Name)
                    {
                        case "Country":
                            CountryCode = ReadInnerXML(reader);
                            break;
                        case "token":
                            row.Token = ReadInnerXML(reader);
                            break;
                        case "LinkTxt":
                            row.LinkText = ReadInnerXML(reader);
                            break;
                        case "menutext":
                            row.menutext = ReadInnerXML(reader);
                            break;
                        case "weblink":
                            row.weblink = ReadInnerXML(reader);
                            break;
                    }
                }
                #endregion
            }
            catch (calsavikSCR_Exception ex)
            {
                throw ex.AddTrace("PopulateMenus");
            }
            catch (Exception ex)
            {
                throw new calsavikSCR_Exception(ex, "PopulateMenus");
            }

            return true;
        }

        /// <summary>
        /// Adds every InputFieldCalculator record with no country or system filter and leaves the
        /// list unsorted, because FindCalcData searches it linearly.
        /// </summary>
        private bool PopulateInputFieldCalc()
        {
            try
            {
                calsavikCS_InputFieldCalcData row=null;
                System.Xml.XmlReader reader;
                reader = XmlReader.Create(calsavikSCR_General.GetResourceStream(this, "dsInputFieldCalc.xml"));

                #region Basic XML file reader
                while (reader.Read())
                {
                    if ((reader.Name == "InputFieldCalculator") && (reader.IsStartElement()))
                    {
                        row = new calsavikCS_InputFieldCalcData();
                    }
                    if ((reader.Name == "InputFieldCalculator") && !(reader.IsStartElement()))
                    {
                        // Each record is added at its end tag. A record with a missing field keeps
                        // whatever value the row type starts with.
                        mInputFieldCalcData.Add(row);
                    }
                    switch (reader.Name)
                    {
                        case "InputFieldCalculatorID":
                            row.InputFieldCalculatorID=ReadInnerXML(reader); break;
                        case "Caption":
                            row.Caption=ReadInnerXML(reader); break;
                        case "InputFieldCollectionID":
                            row.InputFieldCollectionID=ReadInnerXML(reader); break;
                        case "Buttons":
                            row.Buttons=ReadInnerXML(reader); break;
                    }
                }
                #endregion
            }
            catch (calsavikSCR_Exception ex)
            {
                throw ex.AddTrace("PopulateInputFieldCalc");
            }
            catch (Exception ex)
            {
                throw new calsavikSCR_Exception(ex, "PopulateInputFieldCalc");
            }

            return true;
        }
       
        private bool PopulateActions()
        {
            try
            {
                calsavikCS_Actions row=null;
                System.Xml.XmlReader reader;
                // Reads dsActions.xml with the same start-tag, end-tag and field-switch pattern as
                // the other loaders.
                reader = XmlReader.Create(calsavikSCR_General.GetResourceStream(this,"dsActions.xml"));

                #region Basic XML file reader
                while (reader.Read())
                {
                    if ((reader.Name == "Action") && (reader.IsStartElement()))
                    {
                        row = new calsavikCS_Actions();
                    }
                    if ((reader.Name == "Action") && !(reader.IsStartElement()))
                    {
                        mActionsData.Add(row);
                    }
                    switch (reader.Name)
                    {
                        case "ActionID":
                            row.ActionID=ReadInnerXML(reader); break;
                        case "Caption":
                            row.Caption=ReadInnerXML(reader); break;
                        case "ImageFilePaths":
                            // Image paths are stored lower-cased; CreateDisplayActionObject later
                            // splits this string on the pipe delimiter into separate paths.
                            row.ImageFilePaths=ReadInnerXML(reader).ToLower(); break;
                        case "ChildActionsID":
                            row.ChildActionsID=ReadInnerXML(reader); break;
                        case "InputFieldCalculatorID":
                            row.InputFieldCalculatorID=ReadInnerXML(reader); break;
                    }
                }
                #endregion
                // Required by FindActionData, which binary-searches with the same CompareActions
                // comparer; without this sort, lookups can fail for IDs that are present.
                mActionsData.Sort(new CompareActions());
            }
            catch (calsavikSCR_Exception ex)
            {
                throw ex.AddTrace("PopulateActions");
            }
            catch (Exception ex)
            {
                throw new calsavikSCR_Exception(ex, "PopulateActions");
            }

            return true;
        }

        private bool PupulateInputFields()
        {
            try
            {
                // Scratch text for the elements that are parsed into non-string fields below.
                string sTmp;
                calsavikCS_InputFieldsData row = null;
                System.Xml.XmlReader reader;
                reader = XmlReader.Create(calsavikSCR_General.GetResourceStream(this, "dsInputFields.xml"));

                #region Basic XML file reader
                while (reader.Read())
                {
                    if ((reader.Name == "InputField") && (reader.IsStartElement()))
                    {
                        row = new calsavikCS_InputFieldsData();
                    }

                    if ((reader.Name == "InputField") && !(reader.IsStartElement()))
                    {
                        mInputFieldsData.Add(row);
                    }
                    switch (reader.Name)
                    {
                        case "InputFieldID":
                            row.InputFieldID = ReadInnerXML(reader); break;
                        case "Caption":
                            row.Caption = ReadInnerXML(reader); break;
                        case "ControlType":
                            row.ControlType = ReadInnerXML(reader); break;
                        case "DefaultState":
                            row.DefaultState = ReadInnerXML(reader); break;
                        case "ControlOptions":
                            row.ControlOptions = ReadInnerXML(reader); break;
                        case "AllowNull":
                            row.AllowNull = ReadInnerXML(reader); break;
                        case "SelectionOptions":
                            row.SelectionOptions = ReadInnerXML(reader); break;
                        case "SelectionValues":
                            row.SelectionValues = ReadInnerXML(reader); break;
                        case "FocusActionID":
                            row.FocusActionID = ReadInnerXML(reader); break;
                        case "ValueChangedActionID":
                            row.ValueChangedActionId = ReadInnerXML(reader); break;
                        case "ChildInputsCollectionID":
                            row.ChildInputsCollectionID = ReadInnerXML(reader); break;
                        case "Token":
                            row.Token = ReadInnerXML(reader); break;
                        case "VisibleOnReport":
                            // Text that bool.TryParse rejects, including an empty element, leaves
                            // false rather than throwing, unlike the strict bool.Parse used for
                            // screens.
                            sTmp = ReadInnerXML(reader); bool bTmp;
                            bool.TryParse(sTmp, out bTmp); row.VisibleOnReport = bTmp; break;
                        case "ReportCaption":
                            row.ReportCaption = ReadInnerXML(reader); break;
                        case "ValueFormatString":
                            row.ValueFormatString = ReadInnerXML(reader); break;
                        case "WidthRatio":
                            // An empty or non-numeric WidthRatio becomes 0 instead of failing the
                            // load.
                            sTmp = ReadInnerXML(reader); int iTmp;
                            int.TryParse(sTmp, out iTmp);
                            row.WidthRatio = iTmp;
                            break;
                        case "ALTID":
                            sTmp = ReadInnerXML(reader);
                            row.AltId = sTmp;
                            break;
                    }
                }
                #endregion
                // Required by FindInputFieldData, which binary-searches with CompareInputFields.
                // If two records compare equal, the search may return either one.
                mInputFieldsData.Sort(new CompareInputFields());
            }
            catch (calsavikSCR_Exception ex)
            {
                throw ex.AddTrace("PupulateInputFields");
            }
            catch (Exception ex)
            {
                throw new calsavikSCR_Exception(ex, "PupulateInputFields");
            }

            return true;
        }

        /// <summary>
        /// Keeps only screens that pass the system, OS and country tests. A bad Sequence, boolean
        /// or ForSystem code throws and fails the whole load.
        /// </summary>
        private bool PopulateScreens(calsavikEnumSystems ForSystem)
        {
            try
            {
                string sTmp;
                // Set only by a ForOS element and never reset per Screen, so a screen without
                // ForOS inherits the previous screen's OS result.
                bool Found = false;
                calsavikCS_ScreensData row = null;
                System.IO.Stream strm = calsavikSCR_General.GetResourceStream(this, "dsScreens.xml");  
                System.Xml.XmlReader reader;
                // Reset to true at each Screen start tag; a Country element that does not match
                // mCountry clears it.
                bool incl=true;
                reader = System.Xml.XmlReader.Create(strm);
                while (reader.Read())
                {
                    if ((reader.Name == "Screen") && (reader.IsStartElement()))
                    {
                        row = new calsavikCS_ScreensData();
                        incl = true;
                    }
                    if ((reader.Name == "Screen") && !(reader.IsStartElement()))
                    {
                        // A screen is kept when ALL is requested, or when its ForSystem list holds
                        // the requested system and its ForOS text contains "WIN"; either way the
                        // Country test must also pass. Example: ForSystem "DIT,DCF", ForOS "WIN",
                        // no Country, and DESIGNIT_COMMERCIAL requested, so the screen is kept.
                        if (((row.ForSystem.Contains(ForSystem)) && Found) || (ForSystem == calsavikEnumSystems.ALL))
                        {
                            if (incl) mScreensData.Add(row);
                        }
                    }

                    switch (reader.Name)
                    {
                        case "ScreenID":
                            row.ScreenId = ReadInnerXML(reader); break;
                        case "InputFieldCollectionID":
                            row.InputFieldCollection = ReadInnerXML(reader); break;
                        case "Caption":
                            row.Caption = ReadInnerXML(reader); break;
                        case "MenuCaption":
                            row.MenuCaption = ReadInnerXML(reader); break;
                        case "PhoneCaption":
                            row.PhoneCaption = ReadInnerXML(reader); break;
                        case "ParentMenu":
                            row.ParentMenu = ReadInnerXML(reader); break;
                        case "Sequence":
                            sTmp=ReadInnerXML(reader);
                            // int.Parse throws on empty or non-numeric text. This number also
                            // orders menus in GetMenuData and supplies the digit groups
                            // GetAncillaryProductsForSpec compares.
                            row.Sequence = int.Parse(sTmp);
                            break;
                        case "DefaultActionID":
                            row.DefaultActionID = ReadInnerXML(reader); break;
                        case "PostCalcActionID":
                            row.PostCalcActionID = ReadInnerXML(reader); break;
                        case "EnableDeadLoad":
                            // bool.Parse accepts only "true" or "false", ignoring case. Any other
                            // text, including an empty element, throws and fails the load; the
                            // same holds for each Enable flag, EnableWall and Config2.
                            sTmp = ReadInnerXML(reader); row.EnableDeadLoad = bool.Parse(sTmp); break;
                        case "EnableLiveload":
                            sTmp = ReadInnerXML(reader); row.EnableLiveload = bool.Parse(sTmp); break;
                        case "EnableMaxSpan":
                            sTmp = ReadInnerXML(reader); row.EnableMaxSpan = bool.Parse(sTmp); break;
                        case "EnableRigidityRatio":
                            sTmp = ReadInnerXML(reader); row.EnableRigidityRatio = bool.Parse(sTmp); break;
                        case "EnableCapacityRatio":
                            sTmp = ReadInnerXML(reader); row.EnableCapacityRatio = bool.Parse(sTmp); break;
                        case "EnableWind":
                            sTmp = ReadInnerXML(reader); row.EnableWind = bool.Parse(sTmp); break;
                        case "EnableSnow":
                            sTmp = ReadInnerXML(reader); row.EnableSnow = bool.Parse(sTmp); break;
                        case "OutputOptions":
                            row.OutputOptions = ReadInnerXML(reader); break;
                        case "MemberCode":
                            // The value read is also kept as DefaultMemberCode, so the screen
                            // keeps a record of its starting member code.
                            row.MemberCode = ReadInnerXML(reader); row.DefaultMemberCode = row.MemberCode; break;
                        case "Links":
                            row.Links = ReadInnerXML(reader); break;

                        case "EnableWall":
                            sTmp = ReadInnerXML(reader); row.EnableWall = bool.Parse(sTmp); break;
                        case "TopMenu":
                            row.TopMenu = ReadInnerXML(reader); break;

                        case "ProductList":
                            row.ProdList = ReadInnerXML(reader); break;
                        case "SelectedMemberOptions":
                            row.MemberSelectedOptions = ReadInnerXML(reader); break;
                        case "Config2":
                            sTmp = ReadInnerXML(reader); row.Config2 = bool.Parse(sTmp); break;
                        case "ForSystem":
                            sTmp = ReadInnerXML(reader);
                            // The split is on bare commas with no trimming, so "DIT, DCF" yields "
                            // DCF". That entry matches no case and throws.
                            var sList = sTmp.Split(',');
                            for (int s = 0; s < sList.Length; s++)
                            {
                                var sSys = sList[s];
                                switch (sSys)
                                {
                                    // DIT7CF and DCF both map to DESIGNIT_COMMERCIAL. MISC is
                                    // accepted but adds no system, so a MISC-only screen is kept
                                    // only when ALL is requested.
                                    case "DIT":
                                        row.ForSystem.Add(calsavikEnumSystems.DESIGNIT); break;
                                    case "DIT7CF":
                                    case "DCF":
                                        row.ForSystem.Add(calsavikEnumSystems.DESIGNIT_COMMERCIAL); break;
                                    case "DIT7":
                                        row.ForSystem.Add(calsavikEnumSystems.designIT7); break;
                                    case "MISC": break;
                                    default: throw new calsavikSCR_Exception("System does not exist!" + sSys, "PopulateScreens");
                                }
                            }
                            
                            break;
                        case "LimitId":
                            row.LimitId = ReadInnerXML(reader);
                            break;
                        case "AlternateCalcCaption":
                            row.AltCalcCaption = ReadInnerXML(reader); 
                            break;
                        case "ForOS":
                            sTmp = ReadInnerXML(reader);
                            Found = false;
                            // Any ForOS text containing the substring "WIN" sets Found; other text
                            // clears it.
                            if (sTmp.Contains("WIN")) Found = true;
                            break;
                        case "Country":
                            sTmp = ReadInnerXML(reader);
                            // An empty Country keeps the screen for every country. For NewZealand
                            // only "NZ" is kept, and for any other country only "AUS" is kept.
                            if (!string.IsNullOrEmpty(sTmp))
                            {
                                if (mCountry == calsavikEnumCountry.NewZealand)
                                {
                                    if (sTmp != "NZ") incl=false;
                                }
                                else
                                {
                                    if (sTmp != "AUS") incl=false;
                                }
                            }
                            break;
                    }
                }
            }
            catch (calsavikSCR_Exception ex)
            {
                throw ex.AddTrace("PopulateMenus");
            }
            catch (Exception ex)
            {
                throw new calsavikSCR_Exception(ex, "PopulateMenus");
            }

            return true;
        }

        private bool PopulateInputFieldsCollection()
        {
            try
            {
                calsavikCS_InputFieldCollectionData row=null;
                System.Xml.XmlReader reader;
                // Reads dsInputFieldCollections.xml; each record links one input field into a
                // collection and may override that field's settings.
                reader = XmlReader.Create(calsavikSCR_General.GetResourceStream(this, "dsInputFieldCollections.xml"));
                string sTmp = "";
                #region Basic XML file reader
                while (reader.Read())
                {
                    if ((reader.Name == "InputFieldCollection") && (reader.IsStartElement()))
                    {
                        row = new calsavikCS_InputFieldCollectionData();
                    }
                    if ((reader.Name == "InputFieldCollection") && !(reader.IsStartElement()))
                    {
                        mInputFieldCollectionData.Add(row);
                    }
                    switch (reader.Name)
                    {
                        case "InputFieldCollectionID":
                            row.InputFieldCollectionID=ReadInnerXML(reader);break;
                        case "InputFieldID":
                            row.InputFieldId=ReadInnerXML(reader);break;
                        case "Sequence":
                            // Sequence stays a string here; CreateInputFields sorts by string
                            // comparison, so "10" comes before "9".
                            row.Sequence=ReadInnerXML(reader);  break;
                        case "ReportSequence":
                            row.ReportSequence=ReadInnerXML(reader);  break;
                        case "DefaultStateOverride":
                            row.DefaultStateOverride=ReadInnerXML(reader); break;
                        case "ControlOptionsOverride":
                            row.ControlOptionsOverride=ReadInnerXML(reader); break;
                        case "SelectionOptionsOverride":
                            row.SelectionOptionsOverride = ReadInnerXML(reader); break;
                        case "SelectionValuesOverride":
                            row.SelectionValuesOverride = ReadInnerXML(reader); break;
                         case "FocusActionIDOverride":
                            row.FocusActionIDOverride=ReadInnerXML(reader); break;
                        case "ValueChangedActionIDOverride":
                            row.ValueChangedActionIDOverride = ReadInnerXML(reader); break;
                        case "AllowNullOverride":
                            row.AllowNullOverride = ReadInnerXML(reader); break;
                        case "CaptionOverride":
                            row.CaptionOverride = ReadInnerXML(reader); break;
                        case "InputFieldNameOverride":
                            row.InputFieldNameOverride = ReadInnerXML(reader); break;
                        case "ForCountry":
                            // Checked later in CreateInputFields: empty applies everywhere, while
                            // "AUS" and "NZ" apply only to their own country.
                            row.ForCountry = ReadInnerXML(reader); break;
                        case "TblMulti":
                            // bool.Parse throws on anything other than true or false, so a
                            // TblMulti element must not be empty.
                            sTmp = ReadInnerXML(reader); row.IsTableMultiOveride = bool.Parse(sTmp); break;
                    }
                }
                #endregion
                // Sorted for FindInputFieldCollectionData's binary search; CreateInputFields
                // filters and re-sorts its own copy, so it does not depend on this order.
                mInputFieldCollectionData.Sort(new CompareInputFieldsCollection());
            }
            catch (calsavikSCR_Exception ex)
            {
                throw ex.AddTrace("PopulateMenus");
            }
            catch (Exception ex)
            {
                throw new calsavikSCR_Exception(ex, "PopulateMenus");
            }

            return true;
        }
        private string ReadInnerXML(XmlReader reader)
        {
            // ReadInnerXml returns raw markup, so an escaped ampersand arrives as "&amp;" and
            // becomes "&&"; other entities such as "&lt;" stay escaped. Trim removes surrounding
            // indentation. For example, " R&amp;D " becomes "R&&D".
            return reader.ReadInnerXml().Trim().Replace("&amp;", "&&");
        }
        #endregion
        //--------------------------------------------------------------------------------------------
        #region Create screen data
        //--------------------------------------------------------------------------------------------
        public calsavikSCRColl_Menu GetMenuData()
        {
            try
            {
                // Root menu with empty text. Its SubMenu holds the top menus, each top menu holds
                // parent menus, and each screen becomes an item in its parent menu.
                calsavikSCRColl_Menu Menus = new calsavikSCRColl_Menu("");
                calsavikSCRColl_Menu topmenu=null;
                // Sorting a copy leaves ScreensData in load order. List.Sort is not stable, so
                // screens with equal Sequence may appear in either order.
                var newScreens = this.ScreensData.ToList();
                newScreens.Sort(delegate(calsavikCS_ScreensData x, calsavikCS_ScreensData y)
                {
                    return x.Sequence.CompareTo(y.Sequence);
                });
                foreach (calsavikCS_ScreensData screen in newScreens)
                {
                    string TopMenuText = screen.TopMenu;
                    string MenuText = screen.ParentMenu;
                    string ScreenId = screen.ScreenId;
                    string ChildMenuText = screen.MenuCaption;

                    // A screen is placed only when MenuCaption, TopMenu and ParentMenu are all
                    // non-empty; other screens get no menu item.
                    if (ChildMenuText != "" && TopMenuText != "" && MenuText != "" )
                    {
                        //find menu or create it
                        topmenu = Menus.MenuByName(TopMenuText);
                        // MenuByName lets later screens join menus created by earlier ones, so
                        // menus appear in the order of the first screen, by Sequence, that names
                        // them.
                        if (topmenu == null) 
                        { 
                            topmenu = new calsavikSCRColl_Menu(TopMenuText);
                            Menus.SubMenu.Add(topmenu);
                        }
                        calsavikSCRColl_Menu menu = topmenu.MenuByName(MenuText);
                        if (menu == null) 
                        {
                            menu = new calsavikSCRColl_Menu(MenuText);
                            topmenu.SubMenu.Add(menu);
                        }
                        //create item for screen
                        calsavikSCR_MenuItem oItem = new calsavikSCR_MenuItem(ChildMenuText, ScreenId, TopMenuText, MenuText);
                        menu.MenuItems.Add(oItem);
                    }

                }
                foreach (calsavikCS_MenusData item in mMenuData)
                {
                    string newMenuText = item.menutext;
                    // COMMON and CALSAVIK links, matched case-insensitively, go on the root menu.
                    // Other links attach to every top menu whose text matches menutext, ignoring
                    // case.
                    if (item.Token != null && (item.Token.ToUpper() == "COMMON" || item.Token.ToUpper() == "CALSAVIK"))
                    {
                        Menus.WebLinks.Add(new calsavikSCRColl_Menu.calsavikSCR_WebLinks(item.LinkText, item.weblink, item.Token));
                    }
                    else
                    {
                        // Only top menus are searched. A record whose menutext names no top menu
                        // adds nothing, since web-link records create no menus of their own.
                        foreach (calsavikSCRColl_Menu menuitem in Menus.SubMenu)
                        {
                            if (menuitem.MenuText.ToUpper() == newMenuText.ToUpper())
                            {
                                // An empty weblink still adds an entry, with link text, link and
                                // token all empty.
                                if (item.weblink == "")
                                {
                                    menuitem.WebLinks.Add(new calsavikSCRColl_Menu.calsavikSCR_WebLinks("", "", ""));
                                }
                                else
                                {
                                    menuitem.WebLinks.Add(new calsavikSCRColl_Menu.calsavikSCR_WebLinks(item.LinkText, item.weblink, item.Token));
                                }
                            }
                        }
                    }
                }
               
                return Menus; 
            }
            catch (Exception ex)
            {
                // Every failure, a calsavikSCR_Exception included, is wrapped again with this
                // method's name.
                throw new calsavikSCR_Exception(ex, "GetMenuData");
            }
        }        
        //--------------------------------------------------------------------------------------------
        public calsavikSCR_Screen CreateScreenObject(string sScreenID, Dictionary<string, string> AncillaryProducts,
            solsaFen.calsavikCS_Analysis inAnalysis, solsaFen.calsavikCS_SnowLoad inSnowLoad, string SupplierPreference)
        {
            try
            {
                // Stored in a field because GetAncillaryProductsForSpec reads it from there when
                // the object initializer below runs.
                mAncillaryProducts = AncillaryProducts;
                // FindScreenData returns null for an unknown ID; the next line then throws, and
                // the caller receives calsavikSCR_Exception.
                calsavikCS_ScreensData drScreensData = FindScreenData(sScreenID);
                List<calsavikSCR_InputField> InputFlds = CreateInputFields(drScreensData.InputFieldCollection, false);

                string DefaultId=System.Convert.ToString(drScreensData.DefaultActionID);
                string PostCalcId=System.Convert.ToString(drScreensData.PostCalcActionID);
                calsavikSCR_Screen oScreen =
                    new calsavikSCR_Screen(mCountry, sScreenID, drScreensData.Caption,
                        InputFlds,
                        drScreensData.MenuCaption, drScreensData.ParentMenu,
                        DefaultId, PostCalcId, drScreensData.EnableDeadLoad,
                        drScreensData.EnableLiveload, drScreensData.EnableMaxSpan,
                        drScreensData.EnableRigidityRatio, drScreensData.EnableCapacityRatio,
                        drScreensData.EnableWind, drScreensData.EnableSnow, drScreensData.EnableWall, 
                        drScreensData.OutputOptions, drScreensData.MemberCode, drScreensData.Links,
                        drScreensData.TopMenu, drScreensData.ProdList, drScreensData.MemberSelectedOptions
                        , drScreensData.Config2, drScreensData.LimitId, drScreensData.AltCalcCaption,
                        drScreensData.PhoneCaption, drScreensData.Sequence, SupplierPreference
                        )
                    {
                        Analysis = inAnalysis,
                        SnowLoad = inSnowLoad,
                        AncillaryProducts = GetAncillaryProductsForSpec(inAnalysis, drScreensData.Sequence)
                    };
                // Called after the object initializer, so Analysis, SnowLoad and the filtered
                // AncillaryProducts are already set when these run.
                oScreen.ChangeProductCombo();
                oScreen.IndividualScreenInitialise();
              
                return oScreen;
            }
            catch (Exception ex)
            {
                throw new calsavikSCR_Exception(ex, "CreateScreenObject");
            }
        }

        private Dictionary<string, string> GetAncillaryProductsForSpec(solsaFen.calsavikCS_Analysis inAnalysis, int sequence)
        {
            try
            {
                solsaFen.calsavikCS_Product product;
                Dictionary<string, string> retProducts = new Dictionary<string, string>();
                string sSequence = sequence.ToString();
                int SeqGroup = -1;
                int SeqSubGroup = -1;
                int SeqItem = -1;
                // The sequence is read as digit groups: the first digit is the group, the next two
                // the subgroup and the next two the item, so 10203 gives 1, 2 and 3. Any other
                // value needs at least five digits or Substring throws. 99 keeps all three at -1,
                // which no UseIn entry can match, so client-specific products are dropped for it.
                if (sequence != 99)
                {
                    int.TryParse(sSequence.Substring(0, 1), out SeqGroup);
                    int.TryParse(sSequence.Substring(1, 2), out SeqSubGroup);
                    int.TryParse(sSequence.Substring(3, 2), out SeqItem);
                }
                bool Include;
                foreach (KeyValuePair<string, string> ancillary in mAncillaryProducts)
                {
                    // Products the analysis cannot find by ID or description are left out of the
                    // result entirely.
                    product = inAnalysis.ProductCollection.ItemByIDorDescription(ancillary.Key, true, false);
                    if (product == null) continue;

                    // A product with no ForClient is always included. One with ForClient is
                    // excluded unless a UseIn entry matches this screen's sequence.
                    if (string.IsNullOrEmpty(product.ForClient))
                    {
                        Include = true;
                    }
                    else
                    {
                        Include = false;
                        bool Exclude = false;
                        if (!string.IsNullOrWhiteSpace(product.UseIn))
                        {
                            // Exclude carries across entries: "-" sets it, "+" clears it, and an
                            // entry with no sign reuses the previous setting. Each matching entry
                            // overwrites Include, so the last match wins. Example for sequence
                            // 10203 and UseIn "10000,-10203": the first entry includes all of
                            // group 1, and the second matches item 1-02-03 and excludes it.
                            foreach (string useIn in product.UseIn.Split(','))
                            {
                                string sUse = useIn;
                                if (sUse.Substring(0, 1) == "-")
                                {
                                    Exclude = true;
                                    sUse = sUse.Substring(1, sUse.Length - 1);
                                }
                                else if (sUse.Substring(0, 1) == "+")
                                {
                                    Exclude = false;
                                    sUse = sUse.Substring(1, sUse.Length - 1);
                                }
                                int iUse;
                                int.TryParse(sUse, out iUse);
                                // Entries that parse to zero or fail to parse are skipped. A
                                // positive entry needs five digits after its sign, or Substring
                                // throws.
                                if (iUse > 0)
                                {
                                    int UseGroup, UseSubGroup, UseItem;
                                    int.TryParse(sUse.Substring(0, 1), out UseGroup);
                                    int.TryParse(sUse.Substring(1, 2), out UseSubGroup);
                                    int.TryParse(sUse.Substring(3, 2), out UseItem);
                                    if (SeqGroup == UseGroup)
                                    {
                                        // UseSubGroup 0 covers the whole group and UseItem 0 the
                                        // whole subgroup. For example, 10200 matches 10201 and
                                        // 10299 but not 10301.
                                        if (UseSubGroup == 0)
                                        {
                                            Include = !Exclude;
                                        }
                                        else if (UseSubGroup == SeqSubGroup)
                                        {
                                            if (UseItem == 0)
                                            {
                                                Include = !Exclude;
                                            }
                                            else if (UseItem == SeqItem)
                                            {
                                                Include = !Exclude;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (Include)
                    {
                        retProducts.Add(ancillary.Key, ancillary.Value);
                    }
                }
                return retProducts;
            }
            catch (Exception ex)
            {
                throw new calsavikSCR_Exception(ex, "GetAncillaryProductsForSpec");
            }
        }

        /// <summary>
        /// Builds a screen from only its ID, caption, fields and default action. Unlike
        /// CreateScreenObject, it leaves mAncillaryProducts untouched and does not call
        /// IndividualScreenInitialise.
        /// </summary>
        public calsavikSCR_Screen CreateScreenNoCalcObject(string sScreenID, solsaFen.calsavikCS_Analysis inAnalysis)
        {
            try
            {
                calsavikCS_ScreensData drScreensData = FindScreenData(sScreenID);
                List<calsavikSCR_InputField> InputFlds = CreateInputFields(drScreensData.InputFieldCollection, false);

                string DefaultId = System.Convert.ToString(drScreensData.DefaultActionID);
               
                calsavikSCR_Screen oScreen =
                    new calsavikSCR_Screen(this.mCountry, sScreenID, drScreensData.Caption,
                        InputFlds, DefaultId)
                    {
                        Analysis = inAnalysis
                    };
                oScreen.ChangeProductCombo();
              
                return oScreen;
            }
            catch (Exception ex)
            {
                throw new calsavikSCR_Exception(ex, "CreateScreenNoCalcObject");
            }
        }

        public calsavikSCR_InputFieldCollection CreateInputFieldCalculator(string sCalcID)
        {
            try
            {
                // FindCalcData returns null for an unknown ID; the next line then throws, and the
                // caller receives calsavikSCR_Exception.
                calsavikCS_InputFieldCalcData drCalc = FindCalcData(sCalcID);
                string sInputColl = drCalc.InputFieldCollectionID;
                // Passing true carries the calculator flag down through child collections as well
                // as the top-level fields.
                List<calsavikSCR_InputField> InputFlds = CreateInputFields(sInputColl, true);
                foreach (calsavikSCR_InputField fld in InputFlds)
                {
                    fld.IsCalculatorInputField = true;
                }
                // Buttons are split on DELIM_OPT rather than the pipe used elsewhere; an empty
                // Buttons string yields one empty entry.
                var Buttons = drCalc.Buttons.Split(calsavikSCR_General.DELIM_OPT);
                calsavikSCR_InputFieldCollection oCalc =
                    new calsavikSCR_InputFieldCollection(this.mCountry, sInputColl,
                        drCalc.Caption, InputFlds, null, null, Buttons, "");
               
                return oCalc;
            }
            catch (Exception ex)
            {
                throw new calsavikSCR_Exception(ex, "CreateInputFieldCalculator");
            }
        }
        //--------------------------------------------------------------------------------------------
        public calsavikSCR_DisplayAction CreateActionObject(string sActionID, string ImageModifier)
        {
            // The lookup prefers the phone variant when TargetDevice is phone; ImageModifier is
            // passed on unchanged to the display action.
            calsavikCS_Actions drAction = FindActionData(sActionID);
            if (drAction == null)
            {
                throw new calsavikSCR_Exception("Cannot find action " + sActionID, "CreateActionObject");
            }
            
            return CreateDisplayActionObject(drAction, ImageModifier);
        }
        //--------------------------------------------------------------------------------------------
        public calsavikSCR_InputField FindInputField(string InputFieldID)
        {
            calsavikSCR_InputField retHandle = null;
            // A fresh collection row is passed as the override, so every value comes from the
            // field record unless that row type starts with non-empty override values.
            calsavikCS_InputFieldCollectionData InpColData = new calsavikCS_InputFieldCollectionData();
            // A linear search, so it does not depend on the list order; returns null when no ID
            // matches.
            foreach (calsavikCS_InputFieldsData drInp in mInputFieldsData)
            {
                if (drInp.InputFieldID == InputFieldID)
                {
                    return CreateInputFieldObject(drInp, InpColData, false); 
                }
            }
            return retHandle;
        }
        //--------------------------------------------------------------------------------------------
        public List<calsavikSCR_InputField> FindInputFieldCollection(string InputFldCollId)
        {
            // Unlike FindInputField, this goes through the collection rows, and it falls back to a
            // single field whose ID equals the collection ID.
            return CreateInputFields(InputFldCollId, false);
        }
        //--------------------------------------------------------------------------------------------
        private calsavikSCR_InputField CreateInputFieldObject(calsavikCS_InputFieldsData drInputField,
            calsavikCS_InputFieldCollectionData drInputFieldOverride1, bool ForCalulator)
        {
            try
            {
                calsavikSCR_InputField retHandle = null;
                string[] ActionsIDsUpdate = null;
                string[] ActionsIDsCalc = null;
                List<calsavikSCR_InputField> ChildInputFields = null;
                string sInputFieldID = drInputField.InputFieldID;

                #region Go get the Input fields
                string sAltId = drInputField.AltId;
                string Caption = "";
                string ControlType = System.Convert.ToString(drInputField.ControlType);
                // The child collection ID, captions, options, values, states and action IDs all
                // pass through ConvertForCountry, so any pipe-separated part may be a "@(key)@"
                // token resolved for mCountry.
                string ChildInputColectionId = this.ConvertForCountry(drInputField.ChildInputsCollectionID, calsavikSCR_General.DELIM_PIPE);
               
                string DefaultState = "";
                string ControlOptions = "";
                string uSelectionOptions = "";
                string uSelectionValues = "";
                string fActionIDs = "";
                string vActionIDs = "";
                bool AllowNull=false;
                bool IsTblMulti=false;
                // Convert.ToBoolean accepts only "true" or "false", ignoring case; any other
                // non-empty text throws.
                if (drInputField.AllowNull != "")
                {
                    AllowNull = System.Convert.ToBoolean(drInputField.AllowNull);
                }
                                
                DefaultState = this.ConvertForCountry(drInputField.DefaultState, calsavikSCR_General.DELIM_PIPE);
                ControlOptions = this.ConvertForCountry(drInputField.ControlOptions, calsavikSCR_General.DELIM_PIPE);
                fActionIDs = this.ConvertForCountry(drInputField.FocusActionID, calsavikSCR_General.DELIM_PIPE);
                vActionIDs = this.ConvertForCountry(drInputField.ValueChangedActionId, calsavikSCR_General.DELIM_PIPE);
                Caption = this.ConvertForCountry(drInputField.Caption, calsavikSCR_General.DELIM_PIPE);
                uSelectionOptions = this.ConvertForCountry(drInputField.SelectionOptions, calsavikSCR_General.DELIM_PIPE);
                uSelectionValues = this.ConvertForCountry(drInputField.SelectionValues, calsavikSCR_General.DELIM_PIPE);
                
                
                #endregion
                #region Override the choices
                // Each override replaces the field's own value only when it is non-empty, and it
                // is itself converted for the country first.
                if (drInputFieldOverride1 != null)
                {
                    if (drInputFieldOverride1.DefaultStateOverride != "")
                    {
                        DefaultState = this.ConvertForCountry(drInputFieldOverride1.DefaultStateOverride, calsavikSCR_General.DELIM_PIPE);
                    }
                    if (drInputFieldOverride1.ControlOptionsOverride != "")
                    {
                        ControlOptions = this.ConvertForCountry(drInputFieldOverride1.ControlOptionsOverride, calsavikSCR_General.DELIM_PIPE);
                    }
                    if (drInputFieldOverride1.SelectionOptionsOverride != "")
                    {
                        uSelectionOptions = 
                            this.ConvertForCountry(drInputFieldOverride1.SelectionOptionsOverride, calsavikSCR_General.DELIM_PIPE);                        
                    }
                    if (drInputFieldOverride1.SelectionValuesOverride != "")
                    {
                        uSelectionValues =
                            this.ConvertForCountry(drInputFieldOverride1.SelectionValuesOverride, calsavikSCR_General.DELIM_PIPE);                       
                    }
                    if (drInputFieldOverride1.FocusActionIDOverride != "")
                    {
                        fActionIDs = this.ConvertForCountry(drInputFieldOverride1.FocusActionIDOverride, calsavikSCR_General.DELIM_PIPE);
                    }
                    if (drInputFieldOverride1.ValueChangedActionIDOverride != "")
                    {
                        vActionIDs = this.ConvertForCountry(
                            drInputFieldOverride1.ValueChangedActionIDOverride.ToString(), calsavikSCR_General.DELIM_PIPE);
                    }
                    if (drInputFieldOverride1.AllowNullOverride != "")
                    {
                        AllowNull = System.Convert.ToBoolean(drInputFieldOverride1.AllowNullOverride);
                    }
                    if (drInputFieldOverride1.CaptionOverride != "")
                    {
                        Caption = this.ConvertForCountry(drInputFieldOverride1.CaptionOverride,calsavikSCR_General.DELIM_PIPE);
                    }
                    // The table-multi flag is taken only when CHHOPTIONS is set and span tables
                    // are enabled; otherwise it stays false.
                    if (calsavikSCR_General.CHHOPTIONS != null && calsavikSCR_General.CHHOPTIONS.CALSAVIKOption_RunSpanTables)
                    {
                        IsTblMulti = drInputFieldOverride1.IsTableMultiOveride;
                    }

                }
                #endregion
                // Action ID strings are split on the pipe. An empty string leaves the array null
                // rather than holding one empty ID.
                if (fActionIDs != "")
                {
                    ActionsIDsUpdate = fActionIDs.Split(calsavikSCR_General.DELIM_PIPE);
                }
                if (vActionIDs != "")
                {
                    ActionsIDsCalc = vActionIDs.Split(calsavikSCR_General.DELIM_PIPE);
                }
                // Child fields are built recursively with the same calculator flag, through
                // CreateInputFields, which also calls this method.
                if (ChildInputColectionId != "")
                {
                    ChildInputFields = CreateInputFields(ChildInputColectionId, ForCalulator);
                }
                // A tilde in options or values counts the same as the pipe, so "A~B" and "A|B"
                // both give two entries.
                uSelectionOptions = uSelectionOptions.Replace('~', calsavikSCR_General.DELIM_PIPE);
                uSelectionValues = uSelectionValues.Replace('~', calsavikSCR_General.DELIM_PIPE);
                Dictionary<string, string> OptionsMap = new Dictionary<string, string>();
                var Options = uSelectionOptions.Split(calsavikSCR_General.DELIM_PIPE);
                // Without values, each option maps to itself, and a repeated option throws from
                // Dictionary.Add. An empty options string gives one entry that maps "" to "".
                if (uSelectionValues == "")
                {
                    for (int i = 0; i <= Options.Length-1; i++)
                    {
                        OptionsMap.Add(Options[i], Options[i]);
                    }                        
                }
                else
                {
                    var Values = uSelectionValues.Split(calsavikSCR_General.DELIM_PIPE);
                    // With values, the counts must match. For example, "S|M|L" with "1|2|3" maps S
                    // to 1, M to 2 and L to 3, and a repeated option keeps its first value.
                    if (Options.Length != Values.Length)
                    {
                        throw new calsavikSCR_Exception("Options and Values mismatch in InputField " + drInputField.Caption, "CreateInputFieldObject");
                    }
                    for (int i = 0; i <= Options.Length-1; i++)
                    {
                        if (!OptionsMap.Keys.Contains(Options[i]))
                        {
                            OptionsMap.Add(Options[i], Values[i]);
                        }
                    }
                }
                // Only OPT, CMB and CBG receive the options map. Any ControlType not listed leaves
                // retHandle null, so the first assignment below throws and is wrapped.
                if (drInputField.ControlType == "OPT")
                {
                    retHandle = new calsavikSCR_InputFieldRadioButton(sInputFieldID, sAltId,Caption, ControlType,
                        DefaultState, ControlOptions,
                        ActionsIDsUpdate, ActionsIDsCalc, ChildInputFields, OptionsMap);
                }
                else if (drInputField.ControlType == "CMB")
                {
                    retHandle = new calsavikSCR_InputFieldCombo(sInputFieldID, sAltId, Caption, ControlType,
                        DefaultState, ControlOptions,
                        ActionsIDsUpdate, ActionsIDsCalc, ChildInputFields, OptionsMap);
                }
                else if (drInputField.ControlType == "TXT")
                {
                    retHandle = new calsavikSCR_InputFieldTextBox(sInputFieldID, sAltId, Caption, ControlType,
                        DefaultState, ControlOptions,
                        ActionsIDsUpdate, ActionsIDsCalc, ChildInputFields);
                }
                else if (drInputField.ControlType == "NTXT")
                {
                    retHandle = new calsavikSCR_InputFieldNumericTextBox(sInputFieldID, sAltId, Caption, ControlType,
                        DefaultState, ControlOptions,
                        ActionsIDsUpdate, ActionsIDsCalc, ChildInputFields);
                }
                else if (drInputField.ControlType == "LBL")
                {
                    retHandle = new calsavikSCR_InputFieldLabel(sInputFieldID, sAltId, Caption, ControlType,
                        DefaultState, ControlOptions,
                        ActionsIDsUpdate, ActionsIDsCalc, ChildInputFields);

                }
                else if (drInputField.ControlType == "LBLBTN")
                {
                    retHandle = new calsavikSCR_InputFieldLabelAndCommand(sInputFieldID, sAltId, Caption, ControlType,
                        DefaultState, ControlOptions,
                        ActionsIDsUpdate, ActionsIDsCalc, ChildInputFields);
                }
                else if (drInputField.ControlType == "BTN")
                {
                    retHandle = new calsavikSCR_InputFieldButton(sInputFieldID, sAltId, Caption, ControlType,
                        DefaultState, ControlOptions,
                        ActionsIDsUpdate, ActionsIDsCalc, ChildInputFields);
                }
                else if (drInputField.ControlType == "GB")
                {
                    retHandle = new calsavikSCR_InputFieldGroupBox(sInputFieldID, sAltId, Caption, ControlType,
                        DefaultState, ControlOptions,
                        ActionsIDsUpdate, ActionsIDsCalc, ChildInputFields);
                }
                else if (drInputField.ControlType == "COLGB")
                {
                    retHandle = new calsavikSCR_InputFieldColumnGroup(sInputFieldID, sAltId, Caption, ControlType,
                        DefaultState, ControlOptions,
                        ActionsIDsUpdate, ActionsIDsCalc, ChildInputFields);
                }
                else if (drInputField.ControlType == "CHK")
                {
                    retHandle = new calsavikSCR_InputFieldCheckBox(sInputFieldID, sAltId, Caption, ControlType,
                        DefaultState, ControlOptions,
                        ActionsIDsUpdate, ActionsIDsCalc, ChildInputFields);
                }
                else if (drInputField.ControlType == "CBG")
                {
                    retHandle = new calsavikSCR_InputFieldCheckBoxGroup(sInputFieldID, sAltId, Caption, ControlType,
                        DefaultState, ControlOptions,
                        ActionsIDsUpdate, ActionsIDsCalc, ChildInputFields, OptionsMap);
                }
                else if (drInputField.ControlType == "VAL")
                {
                    // VAL keeps only the ID, alternate ID and default state; caption, options,
                    // actions and children are not passed.
                    retHandle = new calsavikSCR_InputFieldValueOnly(sInputFieldID, sAltId, DefaultState);                   
                }
                else if (drInputField.ControlType == "TBL")
                {
                    retHandle = new calsavikSCR_InputFieldTable(sInputFieldID, sAltId, Caption, ControlType,
                        DefaultState, ControlOptions,
                        ActionsIDsUpdate, ActionsIDsCalc, ChildInputFields);
                }
                #region set common variables
                retHandle.WidthRatio = drInputField.WidthRatio;
                // Set only when the record says true; otherwise the object keeps its own default.
                if (drInputField.VisibleOnReport)
                {
                    retHandle.VisibleOnReport = System.Convert.ToBoolean(drInputField.VisibleOnReport);
                }
                // Runs after construction, so Value starts as whatever GetDefaultValue gives for
                // the default state handed to the constructor.
                retHandle.Value = retHandle.GetDefaultValue();
                retHandle.ReportCaption = drInputField.ReportCaption;
                retHandle.ReportValueFormat = this.ConvertForCountry(drInputField.ValueFormatString, calsavikSCR_General.DELIM_PIPE);
                retHandle.Token = drInputField.Token;
                retHandle.AllowNull = AllowNull;
                // Set for every field here, so the calculator flag never depends on a caller
                // setting it later.
                retHandle.IsCalculatorInputField = ForCalulator;
                retHandle.IsTableMulti = IsTblMulti;
                #endregion
                return retHandle;
            }
            catch (Exception ex)
            {
                throw new calsavikSCR_Exception(ex, "CreateInputFieldCalculator");
            }
        }
        //--------------------------------------------------------------------------------------------
        private string ConvertForCountry(string inStr, char chdelim)
        {
            #region Cater for country delimiters and words
            string retStr = "";
            string sKey;
            string sVal = "";
            string[] sVals;
            string[] sSubVals;
            string sTmp;
            string seperator = chdelim.ToString();

            // Strings without "@(" are returned unchanged, empty ones included. Otherwise the
            // string is split on the delimiter, each part holding both "@(" and ")@" is resolved,
            // and the parts that are kept are joined again.
            if (inStr.Contains("@("))
            {
                string[] sParts;
                if (seperator != "" && inStr.Contains(seperator))
                {
                    sParts = inStr.Split(chdelim);
                }
                else
                {
                    // With no delimiter present, the whole text is handled as one part.
                    sParts = new string[1]; sParts[0] = inStr;
                }
                int x = 0;
                foreach (string sPart in sParts)
                {
                    if (sPart.Contains("@(") && sPart.Contains(")@"))
                    {
                        sVal = "";
                        sKey = calsavikSCR_General.ExtractStringKey(sPart);
                        sTmp = calsavikSCR_General.GetString(mCountry, this, sKey);
                        // If the key has no text for this country, sVal stays empty, and the whole
                        // part is dropped along with its separator.
                        if (!string.IsNullOrEmpty(sTmp))
                        {
                            // A '^' splits the looked-up text into a default before it and
                            // "user=value" after it. The value is used only when user equals
                            // CHHOPTIONS.CALSAVIKOption_CustomUser. Example: "Beam^u1=Joist" gives
                            // "Joist" when the custom user is u1 and "Beam" otherwise.
                            if (sTmp.Contains("^"))
                            {
                                sSubVals = sTmp.Split('^');
                                sTmp = sSubVals[0];
                                if (sSubVals[1].Contains("="))
                                {
                                    sVals = sSubVals[1].Split('=');
                                    if (calsavikSCR_General.CHHOPTIONS != null && sVals[0] == calsavikSCR_General.CHHOPTIONS.CALSAVIKOption_CustomUser)
                                    {
                                        sTmp = sVals[1];
                                    }
                                }
                            }
                            // Only the exact "@(" + key + ")@" text is replaced, so text around
                            // the token in the same part is kept.
                            sVal = sPart.Replace("@(" + sKey + ")@", sTmp);
                        }
                    }
                    else
                    {
                        sVal = sPart;
                    }
                    // Every empty part is dropped, not only unresolved tokens. For example,
                    // "A||@(K)@" with K unresolved returns "A".
                    if (!string.IsNullOrEmpty(sVal))
                    {
                        if (x > 0)
                        {
                            retStr += seperator;
                        }
                        retStr += sVal;
                        x++;
                    }
                }
                return retStr;
            }
            else
            {
                return inStr;
            }
            #endregion
        }
        //--------------------------------------------------------------------------------------------
        private calsavikSCR_DisplayAction CreateDisplayActionObject(calsavikCS_Actions dr, string ImageModifier)
        {
            string[] ChildActions = null;
            calsavikSCR_InputFieldCollection Calc = null;
            bool NoA=false;
            // An empty ChildActionsID leaves ChildActions null rather than an array with one empty
            // ID.
            if (dr.ChildActionsID != "")
            {
                ChildActions = dr.ChildActionsID.Split(calsavikSCR_General.DELIM_PIPE);
            }
            if (dr.InputFieldCalculatorID != "")
            {
                // "NO_ACTION" sets the no-action flag and builds no calculator; any other
                // non-empty ID builds one through CreateInputFieldCalculator.
                if (dr.InputFieldCalculatorID=="NO_ACTION")
                {
                    NoA=true;
                }
                else
                {
                    Calc = CreateInputFieldCalculator(dr.InputFieldCalculatorID);
                }
            }
            // ImageFilePaths is pipe-separated and was already lower-cased by PopulateActions.
            return new calsavikSCR_DisplayAction(dr.ActionID, dr.Caption, dr.ImageFilePaths.Split(calsavikSCR_General.DELIM_PIPE),
                ChildActions, Calc, NoA, ImageModifier);
        }
        //--------------------------------------------------------------------------------------------
        private List<calsavikSCR_InputField> CreateInputFields(string sInputFieldCollectionID, bool ForCalculator
           )
        {
            try
            {
                calsavikCS_InputFieldsData drInp = null;
                List<calsavikSCR_InputField> newList = new List<calsavikSCR_InputField>();
                calsavikSCR_InputField oInpFld = null;
                // All collection rows with this ID are taken with a linear filter, so the order of
                // the stored list does not matter here.
                List<calsavikCS_InputFieldCollectionData> InpColAll = mInputFieldCollectionData.Where(
                    delegate(calsavikCS_InputFieldCollectionData g) { return g.InputFieldCollectionID == sInputFieldCollectionID; }).ToList();

                // Sequence is a string, so ordering is textual: "2" comes after "10". Rows with
                // equal sequence may come out in either order.
                InpColAll.Sort(delegate(calsavikCS_InputFieldCollectionData x, calsavikCS_InputFieldCollectionData y)
                {
                    return x.Sequence.CompareTo(y.Sequence);
                });
                string InpId="";
                bool IncCountry;
                foreach (calsavikCS_InputFieldCollectionData col in InpColAll)
                {
                    // The field ID may itself be a country token, so one row can point at
                    // different fields in different countries.
                    InpId = this.ConvertForCountry(col.InputFieldId, calsavikSCR_General.DELIM_PIPE);
                    // FindInputFieldData throws for an unknown ID, and it runs before the country
                    // test, so even a row excluded for this country must name an existing field.
                    drInp = FindInputFieldData(InpId);
                    IncCountry = true;
                    // An empty ForCountry includes the row everywhere. "AUS" and "NZ" include it
                    // only for Australia or NewZealand, and any other value excludes it.
                    if (col.ForCountry!="")
                    {
                        IncCountry = false;
                        if (col.ForCountry == "AUS" && mCountry == calsavikEnumCountry.Australia)
                        {
                            IncCountry = true; 
                        }
                        else if (col.ForCountry == "NZ" && mCountry == calsavikEnumCountry.NewZealand)
                        {
                            IncCountry = true; 
                        }
                    }
                    if (drInp != null && IncCountry)
                    {
                        oInpFld = CreateInputFieldObject(drInp, col, ForCalculator);
                        newList.Add(oInpFld);
                    }
                }
                // When no row produced a field, the collection ID is tried as a single input field
                // ID with no overrides, so a screen can name one field directly. If it is not a
                // field ID either, FindInputFieldData throws.
                if (newList.Count == 0)
                {
                    drInp=FindInputFieldData(sInputFieldCollectionID);
                    if (drInp != null)
                    {
                        oInpFld = CreateInputFieldObject(drInp, null, ForCalculator);
                        newList.Add(oInpFld);
                    }
                }

                return newList;
            }
            catch (Exception ex)
            {
                throw new calsavikSCR_Exception(ex, "CreateInputFields");
            }
        }
        #endregion
        //--------------------------------------------------------------------------------------------
        #region Find data
        //--------------------------------------------------------------------------------------------

        private calsavikCS_ScreensData FindScreenData(string ScreenID)
        {
            // A linear search that returns the first screen with this ID, or null.
            foreach (calsavikCS_ScreensData dr in mScreensData)
            {
                if (dr.ScreenId == ScreenID)
                {
                    return dr;
                }
            }
            return null;
        }

        private calsavikCS_Actions FindActionData(string ActionID)
        {
            calsavikCS_Actions Opt = new calsavikCS_Actions();
            // On a phone, the "_PHONE" variant is tried first and returned if found; otherwise,
            // and on other devices, the plain ID is searched and a miss throws. Example: "CALC" on
            // a phone looks for "CALC_PHONE" and then "CALC".
            if (TargetDevice == eTargetDevice.phone)
            {
                if (!ActionID.Contains("_PHONE")) Opt.ActionID = ActionID + "_PHONE";

                // BinarySearch needs mActionsData sorted by CompareActions, which PopulateActions
                // does; a negative result means no match.
                int RecNoPhone = mActionsData.BinarySearch(Opt, new CompareActions());
                if (RecNoPhone >= 0)
                {
                    return this.mActionsData[RecNoPhone];
                }
            }
            Opt = new calsavikCS_Actions();
            Opt.ActionID = ActionID;
            Int32 RecNo = mActionsData.BinarySearch(Opt, new CompareActions());
            if (RecNo < 0)
            {
                throw new calsavikSCR_Exception("Cannot find Action " + ActionID, "FindActionData");
            }
            return mActionsData[RecNo];
        }

        private calsavikCS_InputFieldCalcData FindCalcData(string CalcID)
        {
            // A linear search that returns the first calculator with this ID, or null.
            foreach (calsavikCS_InputFieldCalcData dr in mInputFieldCalcData)
            {
                if (dr.InputFieldCalculatorID == CalcID)
                {
                    return dr;
                }
            }
            return null;
        }

        private calsavikCS_InputFieldCollectionData FindInputFieldCollectionData(string InpId)
        {
            calsavikCS_InputFieldCollectionData Opt = new calsavikCS_InputFieldCollectionData();
            Opt.InputFieldCollectionID = InpId;
            // Returns one row that CompareInputFieldsCollection rates equal to a probe carrying
            // only this ID. When several rows qualify, any one of them may be returned.
            int RecNo = mInputFieldCollectionData.BinarySearch(Opt, new CompareInputFieldsCollection());
            if (RecNo < 0)
            {
                throw new calsavikSCR_Exception("Cannot find InputFieldCollectionData " + InpId, "FindInputFieldCollectionData");
            }
            return mInputFieldCollectionData[RecNo];
        }

        private calsavikCS_InputFieldsData FindInputFieldData(string InpId)
        {
            calsavikCS_InputFieldsData Opt = new calsavikCS_InputFieldsData();
            Opt.InputFieldID = InpId;
            // A negative result means no match and throws, so callers never receive null from this
            // method.
            int RecNo = mInputFieldsData.BinarySearch(Opt, new CompareInputFields());
            if (RecNo < 0)
            {
                throw new calsavikSCR_Exception("Cannot find mInputFieldsData " + InpId, "FindInputFieldData");
            }
            return mInputFieldsData[RecNo];
        }
        #endregion
        //--------------------------------------------------------------------------------------------
    }



}
