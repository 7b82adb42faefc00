/*
 * Plain rows for each kind of screen-definition record: menus, screens, input fields, field
 * collections, field calculators and actions. Alongside them are three comparers that order
 * action, field and collection rows by their ids. The rows hold no logic. Several string
 * properties carry the ids of other rows or delimited lists, and the code that reads them splits
 * or looks them up. Unset booleans stay false and unset integers stay 0. The comparers let a list
 * be sorted and then binary-searched with one consistent ordering.
 */
using System;
using System.Collections.Generic;

namespace galriTia
{
    // Rows filled by calsavikColl_AllScreenData from the embedded ds*.xml files. Every string
    // starts as "", because the reader sets only the elements a record holds.

    public class calsavikCS_MenusData
    {
        public string Token { get; set; } = "";
        public string LinkText { get; set; } = "";
        public string menutext { get; set; } = "";
        public string weblink { get; set; } = "";
    }

    public class calsavikCS_ScreensData
    {
        public string ScreenId { get; set; } = "";
        public string InputFieldCollection { get; set; } = "";
        public string Caption { get; set; } = "";
        public string MenuCaption { get; set; } = "";
        public string PhoneCaption { get; set; } = "";
        public string ParentMenu { get; set; } = "";
        public string DefaultActionID { get; set; } = "";
        public string PostCalcActionID { get; set; } = "";
        public string OutputOptions { get; set; } = "";
        public string MemberCode { get; set; } = "";
        public string DefaultMemberCode { get; set; } = "";
        public string Links { get; set; } = "";
        public string TopMenu { get; set; } = "";
        public string ProdList { get; set; } = "";
        public string MemberSelectedOptions { get; set; } = "";
        public string LimitId { get; set; } = "";
        public string AltCalcCaption { get; set; } = "";
        /// <summary>
        /// Sequence is an int here, so it stays 0 when the record does not set it.
        /// </summary>
        public int Sequence { get; set; }
        public bool EnableDeadLoad { get; set; }
        public bool EnableLiveload { get; set; }
        public bool EnableMaxSpan { get; set; }
        public bool EnableRigidityRatio { get; set; }
        public bool EnableCapacityRatio { get; set; }
        public bool EnableWind { get; set; }
        public bool EnableSnow { get; set; }
        public bool EnableWall { get; set; }
        public bool Config2 { get; set; }
        /// <summary>
        /// ForSystem starts as an empty list, so systems can be added to it without a null check.
        /// </summary>
        public List<calsavikEnumSystems> ForSystem { get; set; } = new List<calsavikEnumSystems>();
    }

    public class calsavikCS_InputFieldsData
    {
        public string InputFieldID { get; set; } = "";
        public string Caption { get; set; } = "";
        public string ControlType { get; set; } = "";
        public string DefaultState { get; set; } = "";
        public string ControlOptions { get; set; } = "";
        /// <summary>
        /// AllowNull is kept as raw text, not a bool, so whoever reads it decides how to interpret
        /// its value.
        /// </summary>
        public string AllowNull { get; set; } = "";
        public string SelectionOptions { get; set; } = "";
        public string SelectionValues { get; set; } = "";
        public string FocusActionID { get; set; } = "";
        public string ValueChangedActionId { get; set; } = "";
        public string ChildInputsCollectionID { get; set; } = "";
        public string Token { get; set; } = "";
        public string ReportCaption { get; set; } = "";
        public string ValueFormatString { get; set; } = "";
        public string AltId { get; set; } = "";
        public bool VisibleOnReport { get; set; }
        /// <summary>
        /// WidthRatio stays 0 when the record does not set it.
        /// </summary>
        public int WidthRatio { get; set; }
    }

    public class calsavikCS_InputFieldCollectionData
    {
        public string InputFieldCollectionID { get; set; } = "";
        public string InputFieldId { get; set; } = "";
        /// <summary>
        /// Sequence and ReportSequence are strings in this row. Compared as strings, "10" sorts
        /// before "9", so they need converting to numbers before ordering.
        /// </summary>
        public string Sequence { get; set; } = "";
        public string ReportSequence { get; set; } = "";
        public string DefaultStateOverride { get; set; } = "";
        public string ControlOptionsOverride { get; set; } = "";
        public string SelectionOptionsOverride { get; set; } = "";
        public string SelectionValuesOverride { get; set; } = "";
        public string FocusActionIDOverride { get; set; } = "";
        public string ValueChangedActionIDOverride { get; set; } = "";
        public string AllowNullOverride { get; set; } = "";
        public string CaptionOverride { get; set; } = "";
        public string InputFieldNameOverride { get; set; } = "";
        public string ForCountry { get; set; } = "";
        /// <summary>
        /// Stays false unless the record sets it.
        /// </summary>
        public bool IsTableMultiOveride { get; set; }
    }

    public class calsavikCS_InputFieldCalcData
    {
        public string InputFieldCalculatorID { get; set; } = "";
        public string Caption { get; set; } = "";
        public string InputFieldCollectionID { get; set; } = "";
        public string Buttons { get; set; } = "";
    }

    public class calsavikCS_Actions
    {
        public string ActionID { get; set; } = "";
        public string Caption { get; set; } = "";
        public string ImageFilePaths { get; set; } = "";
        public string ChildActionsID { get; set; } = "";
        public string InputFieldCalculatorID { get; set; } = "";
    }

    // Ordinal comparers used for both Sort and BinarySearch; a null key sorts first.

    public class CompareActions : IComparer<calsavikCS_Actions>
    {
        public int Compare(calsavikCS_Actions x, calsavikCS_Actions y)
        {
            // The comparison is ordinal and case-sensitive, by UTF-16 code unit: "A9" sorts after
            // "A10", and "B" sorts before "a". The rows themselves must not be null, because their
            // ids are read directly.
            return string.CompareOrdinal(x.ActionID, y.ActionID);
        }
    }

    public class CompareInputFields : IComparer<calsavikCS_InputFieldsData>
    {
        public int Compare(calsavikCS_InputFieldsData x, calsavikCS_InputFieldsData y)
        {
            // A list must be sorted with this same comparer before BinarySearch is used on it, or
            // the search can miss rows that are present.
            return string.CompareOrdinal(x.InputFieldID, y.InputFieldID);
        }
    }

    public class CompareInputFieldsCollection : IComparer<calsavikCS_InputFieldCollectionData>
    {
        public int Compare(calsavikCS_InputFieldCollectionData x, calsavikCS_InputFieldCollectionData y)
        {
            // Orders by collection id alone. Rows that share an id compare equal, so BinarySearch
            // may return any one of them.
            return string.CompareOrdinal(x.InputFieldCollectionID, y.InputFieldCollectionID);
        }
    }
}
