/*
 * Models the input fields of a screen as a tree of fields that hold a text value which is never
 * null. Each field turns its ControlOptions text into a case-insensitive key/value map in its
 * constructor. That map then gives the width, the starting visibility, the decimals, the limits,
 * editability and the button text. A parent's constructor sets Parent on each of its children,
 * which is how Active walks up the tree and RefreshAllUIValues walks down it. Multi-option fields
 * keep a caption-to-value map, so assigning a caption stores that option's value. The base
 * constructor parses the options before a subclass constructor body runs, so subclass constructors
 * can already read them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace galriTia
{
    /// <summary>
    /// Root of every input: the id and focus actions can be set only by derived types, while the
    /// caption and value are public.
    /// </summary>
    public abstract class calsavikSCR_Input
    {
        /// <summary>
        /// Backing store for Value; it starts as "" and the setter turns null into "", so readers
        /// never get null.
        /// </summary>
        private string mValue = "";

        public string ID { get; protected set; } = "";
        public string Caption { get; set; } = "";
        /// <summary>
        /// May be null; constructors pass it through unchecked, which is why FocusAction tests for
        /// null before reading it.
        /// </summary>
        public string[] FocusActionIds { get; protected set; }

        public virtual string Value
        {
            get { return mValue; }
            // Null becomes "", so comparisons such as Value == "" need no null check anywhere.
            set { mValue = value ?? ""; }
        }

        /// <summary>
        /// The first focus action id, or null when the field has none.
        /// </summary>
        public string FocusAction
        {
            get { return FocusActionIds != null && FocusActionIds.Length > 0 ? FocusActionIds[0] : null; }
        }
    }

    /// <summary>
    /// One input of a screen or calculator. ControlOptions holds items separated by DELIM_OPT:
    /// MIN=, MAX=, DP= (decimals), W= (width), EDIT (combo takes typed values), HIDE (starts
    /// hidden), BTN= (command button text), LIST= (combo filled from the products), CALC= (value
    /// worked out from other fields), VIS=FIELD:v1,v2 (shown only while FIELD is active and its
    /// value matches one of the items) and HIDEIF=FIELD:v1,v2 (hidden while one matches). An item
    /// "*text" matches a value containing text.
    /// </summary>
    public abstract class calsavikSCR_InputField : calsavikSCR_Input
    {
        /// <summary>
        /// The default state text as given; the constructor does not copy it into Value, and
        /// GetDefaultValue hands it out for callers to apply.
        /// </summary>
        private string mDefaultState;
        /// <summary>
        /// The last value given to RefreshAllUIValues; the setter also pushes that value into every
        /// descendant.
        /// </summary>
        private bool mRefreshAll;
        /// <summary>
        /// Keys compare case-insensitively, so "w=5" and "W=5" both set the width; a repeated key
        /// keeps the text of its last item.
        /// </summary>
        private Dictionary<string, string> mOptions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        protected calsavikSCR_InputField(string id, string altId, string caption, string controlType, string defaultState,
            string controlOptions, string[] focusActionIds, string[] valueChangedActionIds, List<calsavikSCR_InputField> childFields)
        {
            ID = id;
            AltId = altId ?? "";
            Caption = caption ?? "";
            InputType = controlType ?? "";
            mDefaultState = defaultState ?? "";
            ControlOptions = controlOptions ?? "";
            FocusActionIds = focusActionIds;
            ValueChangedActionIds = valueChangedActionIds;
            // A null child list becomes an empty one, so HasChildInputs and the recursive walks
            // never meet null.
            ChildInputFields = childFields ?? new List<calsavikSCR_InputField>();
            foreach (calsavikSCR_InputField child in ChildInputFields)
            {
                // Each child points back here, so Active can require every enclosing field to be
                // visible; a field placed under two parents keeps the later one.
                child.Parent = this;
            }
            // Each item is KEY=text or a bare KEY, and spaces around both parts are trimmed:
            // "W=120" gives W -> "120" and "HIDE" gives HIDE -> "".
            foreach (string item in ControlOptions.Split(calsavikSCR_General.DELIM_OPT))
            {
                // Only the first '=' splits, so "VIS=SPAN:a=b" has the key VIS and the text
                // "SPAN:a=b".
                int eq = item.IndexOf('=');
                string key = (eq < 0 ? item : item.Substring(0, eq)).Trim();
                // Empty items, as made by a doubled or trailing delimiter, trim to an empty key
                // and are skipped.
                if (key != "")
                {
                    mOptions[key] = eq < 0 ? "" : item.Substring(eq + 1).Trim();
                }
            }
            // A missing W or a text that is not a number leaves -1; the cast cuts a fractional
            // width such as "7.9" down to 7.
            width = (int)GetNumberOption("W", -1);
            // HIDE, with or without text, starts the field hidden; VIS= and HIDEIF= rules can
            // overwrite Visible later.
            Visible = GetOption("HIDE") == null;
        }

        public string AltId { get; private set; }
        /// <summary>
        /// The control type code (OPT, CMB, NTXT, LBL...).
        /// </summary>
        public string InputType { get; private set; }
        public string ControlOptions { get; private set; }
        public string[] ValueChangedActionIds { get; private set; }
        public List<calsavikSCR_InputField> ChildInputFields { get; private set; }
        /// <summary>
        /// Null for a top-level field; it is set only by the constructor of the field that lists
        /// this one as a child.
        /// </summary>
        public calsavikSCR_InputField Parent { get; private set; }
        public int WidthRatio { get; set; }
        public bool VisibleOnReport { get; set; }
        public string ReportCaption { get; set; } = "";
        public string ReportValueFormat { get; set; } = "";
        public string Token { get; set; } = "";
        public bool AllowNull { get; set; }
        public bool IsCalculatorInputField { get; set; }
        public bool IsTableMulti { get; set; }
        /// <summary>
        /// This field's own flag only; Active also takes the enclosing fields into account.
        /// </summary>
        public bool Visible { get; set; }
        public bool Enabled { get; set; } = true;
        public object ObjectTag { get; set; }
        public List<string> ControlResourceId { get; private set; } = new List<string>();
        public string ContainerResourceId { get; set; } = "";
        public string FieldMessage { get; set; } = "";
        /// <summary>
        /// A field calculator: when one of its inputs changes, the screen works out that
        /// calculator's CALC= field and copies the result into this field's Value.
        /// </summary>
        public calsavikSCR_InputFieldCollection ActionCalculator { get; set; }
        /// <summary>
        /// The rule, load and product-list code sets this true after changing Value, so the control
        /// picks up the new value.
        /// </summary>
        public bool RefreshUIValue { get; set; }
        /// <summary>
        /// Width in layout units; -1 means the default width.
        /// </summary>
        public int width { get; set; }

        public bool HasChildInputs
        {
            get { return ChildInputFields.Count > 0; }
        }

        /// <summary>
        /// A field is active while it and every field it sits in are visible.
        /// </summary>
        public bool Active
        {
            // Recurses through Parent, so a hidden group makes every field inside it inactive
            // while their own Visible stays true.
            get { return Visible && (Parent == null || Parent.Active); }
        }

        /// <summary>
        /// Setting it asks this field and all fields inside it to refresh their controls.
        /// </summary>
        public bool RefreshAllUIValues
        {
            get { return mRefreshAll; }
            set
            {
                // Also sets this field's RefreshUIValue, so setting false clears that flag on the
                // whole subtree.
                mRefreshAll = value;
                RefreshUIValue = value;
                foreach (calsavikSCR_InputField child in ChildInputFields)
                {
                    // Recursion reaches every descendant, not just the direct children.
                    child.RefreshAllUIValues = value;
                }
            }
        }

        /// <summary>
        /// Virtual so multi-option fields can return the caption that matches a default given as a
        /// value.
        /// </summary>
        public virtual string GetDefaultValue()
        {
            return mDefaultState;
        }

        public void SetDefaultValue(string value)
        {
            // Null is stored as "", which matches the constructor's handling of defaultState.
            mDefaultState = value ?? "";
        }

        /// <summary>
        /// The text of a ControlOptions item ("" for an item without '='), or null when absent.
        /// </summary>
        public string GetOption(string key)
        {
            string val;
            // The dictionary's comparer makes the lookup case-insensitive; callers test against
            // null to tell whether a bare flag such as EDIT is present.
            return mOptions.TryGetValue(key, out val) ? val : null;
        }

        protected double GetNumberOption(string key, double defaultValue)
        {
            double val;
            // Parses with the invariant culture and NumberStyles.Float, so "2.5" and "1e3" are
            // read on any machine, while "1,000" or a missing option (null text) falls back to
            // defaultValue.
            return double.TryParse(GetOption(key), NumberStyles.Float, CultureInfo.InvariantCulture, out val) ? val : defaultValue;
        }
    }

    /// <summary>
    /// A field with a fixed set of options, kept as caption to value. Its Value is the option
    /// value: setting a caption stores the value of that caption.
    /// </summary>
    public abstract class calsavikSCR_InputFieldMultiOption : calsavikSCR_InputField
    {
        /// <summary>
        /// Captions are the keys, so each caption appears once. The map passed in is kept rather
        /// than copied, so ClearOptions and AddCaptionAndValue change the caller's dictionary too.
        /// </summary>
        protected Dictionary<string, string> mOptionsMap;

        protected calsavikSCR_InputFieldMultiOption(string id, string altId, string caption, string controlType, string defaultState,
            string controlOptions, string[] focusActionIds, string[] valueChangedActionIds, List<calsavikSCR_InputField> childFields,
            Dictionary<string, string> optionsMap)
            : base(id, altId, caption, controlType, defaultState, controlOptions, focusActionIds, valueChangedActionIds, childFields)
        {
            mOptionsMap = optionsMap ?? new Dictionary<string, string>();
            // Dropping an empty caption keeps Value "" meaning "no selection", because setting ""
            // can then never map to an option value.
            mOptionsMap.Remove("");
        }

        public IEnumerable<KeyValuePair<string, string>> CaptionsAndValues
        {
            get { return mOptionsMap; }
        }

        public override string Value
        {
            get { return base.Value; }
            set
            {
                string val;
                // The text is tried as a caption first, and anything else, including an option
                // value, is stored as given: with {"Pine" -> "P1"}, both "Pine" and "P1" store
                // "P1". The null check is needed because Dictionary throws on a null key.
                base.Value = value != null && mOptionsMap.TryGetValue(value, out val) ? val : value;
            }
        }

        /// <summary>
        /// Position of the current value among the options, -1 when it is none of them.
        /// </summary>
        public int ValueIndex
        {
            // Searches the values in map order, so the index lines up with GetSelectionCaptions.
            get { return Array.IndexOf(GetSelectionValues(), Value); }
        }

        /// <summary>
        /// Keys and Values of one Dictionary enumerate in the same order, so index i of the
        /// captions and index i of the values name the same option.
        /// </summary>
        public string[] GetSelectionCaptions()
        {
            return mOptionsMap.Keys.ToArray();
        }

        public string[] GetSelectionValues()
        {
            return mOptionsMap.Values.ToArray();
        }

        /// <summary>
        /// Takes the caption shown by the control; the Value setter turns it into the stored option
        /// value.
        /// </summary>
        public void OptionChanged(string caption)
        {
            Value = caption;
        }

        /// <summary>
        /// The caption of the default state, so a default given as a value selects its option.
        /// </summary>
        public override string GetDefaultValue()
        {
            string def = base.GetDefaultValue();
            // The first option whose value equals the default wins. With {"Pine" -> "P1"}, a
            // default of "P1" gives "Pine", while "Oak" matches nothing and comes back unchanged.
            foreach (KeyValuePair<string, string> kv in mOptionsMap)
            {
                if (kv.Value == def)
                {
                    return kv.Key;
                }
            }
            return def;
        }

        public void AddCaptionAndValue(string caption, string value)
        {
            // A repeated caption is ignored and keeps its first value; without this check
            // Dictionary.Add would throw when a list is refilled with duplicates.
            if (!mOptionsMap.ContainsKey(caption))
            {
                mOptionsMap.Add(caption, value);
            }
        }

        /// <summary>
        /// Empties the list but leaves Value as it was; the screen calls this before refilling the
        /// product and section lists.
        /// </summary>
        internal void ClearOptions()
        {
            mOptionsMap.Clear();
        }
    }

    public class calsavikSCR_InputFieldRadioButton : calsavikSCR_InputFieldMultiOption
    {
        public calsavikSCR_InputFieldRadioButton(string id, string altId, string caption, string controlType, string defaultState,
            string controlOptions, string[] focusActionIds, string[] valueChangedActionIds, List<calsavikSCR_InputField> childFields,
            Dictionary<string, string> optionsMap)
            : base(id, altId, caption, controlType, defaultState, controlOptions, focusActionIds, valueChangedActionIds, childFields, optionsMap)
        {
        }
    }

    public class calsavikSCR_InputFieldCombo : calsavikSCR_InputFieldMultiOption
    {
        public calsavikSCR_InputFieldCombo(string id, string altId, string caption, string controlType, string defaultState,
            string controlOptions, string[] focusActionIds, string[] valueChangedActionIds, List<calsavikSCR_InputField> childFields,
            Dictionary<string, string> optionsMap)
            : base(id, altId, caption, controlType, defaultState, controlOptions, focusActionIds, valueChangedActionIds, childFields, optionsMap)
        {
            // EDIT, with or without text, lets the combo take typed values, and saved values are
            // then loaded even if no option holds them.
            Editable = GetOption("EDIT") != null;
            // Without DP the combo shows 0 decimals; a MIN or MAX that is absent or not a number
            // falls back to 0 or 100000.
            DecimalPlaces = (int)GetNumberOption("DP", 0);
            MinValue = GetNumberOption("MIN", 0);
            MaxValue = GetNumberOption("MAX", 100000);
        }

        public bool Editable { get; set; }
        public int DecimalPlaces { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
    }

    public class calsavikSCR_InputFieldCheckBoxGroup : calsavikSCR_InputFieldMultiOption
    {
        public calsavikSCR_InputFieldCheckBoxGroup(string id, string altId, string caption, string controlType, string defaultState,
            string controlOptions, string[] focusActionIds, string[] valueChangedActionIds, List<calsavikSCR_InputField> childFields,
            Dictionary<string, string> optionsMap)
            : base(id, altId, caption, controlType, defaultState, controlOptions, focusActionIds, valueChangedActionIds, childFields, optionsMap)
        {
        }
    }

    public class calsavikSCR_InputFieldTextBox : calsavikSCR_InputField
    {
        public calsavikSCR_InputFieldTextBox(string id, string altId, string caption, string controlType, string defaultState,
            string controlOptions, string[] focusActionIds, string[] valueChangedActionIds, List<calsavikSCR_InputField> childFields)
            : base(id, altId, caption, controlType, defaultState, controlOptions, focusActionIds, valueChangedActionIds, childFields)
        {
        }
    }

    public class calsavikSCR_InputFieldNumericTextBox : calsavikSCR_InputField
    {
        public calsavikSCR_InputFieldNumericTextBox(string id, string altId, string caption, string controlType, string defaultState,
            string controlOptions, string[] focusActionIds, string[] valueChangedActionIds, List<calsavikSCR_InputField> childFields)
            : base(id, altId, caption, controlType, defaultState, controlOptions, focusActionIds, valueChangedActionIds, childFields)
        {
            // Uses the same fallbacks as the combo: 0 decimals, and limits of 0 to 100000.
            DecimalPlaces = (int)GetNumberOption("DP", 0);
            MinValue = GetNumberOption("MIN", 0);
            MaxValue = GetNumberOption("MAX", 100000);
        }

        public int DecimalPlaces { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
    }

    public class calsavikSCR_InputFieldLabel : calsavikSCR_InputField
    {
        public calsavikSCR_InputFieldLabel(string id, string altId, string caption, string controlType, string defaultState,
            string controlOptions, string[] focusActionIds, string[] valueChangedActionIds, List<calsavikSCR_InputField> childFields)
            : base(id, altId, caption, controlType, defaultState, controlOptions, focusActionIds, valueChangedActionIds, childFields)
        {
        }
    }

    /// <summary>
    /// A caption with a command button; the button shows ButtonText (BTN= in ControlOptions).
    /// </summary>
    public class calsavikSCR_InputFieldLabelAndCommand : calsavikSCR_InputField
    {
        public calsavikSCR_InputFieldLabelAndCommand(string id, string altId, string caption, string controlType, string defaultState,
            string controlOptions, string[] focusActionIds, string[] valueChangedActionIds, List<calsavikSCR_InputField> childFields)
            : base(id, altId, caption, controlType, defaultState, controlOptions, focusActionIds, valueChangedActionIds, childFields)
        {
            // With no BTN option the button text is "" rather than null.
            ButtonText = GetOption("BTN") ?? "";
        }

        public string ButtonText { get; set; }
    }

    public class calsavikSCR_InputFieldButton : calsavikSCR_InputField
    {
        public calsavikSCR_InputFieldButton(string id, string altId, string caption, string controlType, string defaultState,
            string controlOptions, string[] focusActionIds, string[] valueChangedActionIds, List<calsavikSCR_InputField> childFields)
            : base(id, altId, caption, controlType, defaultState, controlOptions, focusActionIds, valueChangedActionIds, childFields)
        {
        }
    }

    public class calsavikSCR_InputFieldGroupBox : calsavikSCR_InputField
    {
        public calsavikSCR_InputFieldGroupBox(string id, string altId, string caption, string controlType, string defaultState,
            string controlOptions, string[] focusActionIds, string[] valueChangedActionIds, List<calsavikSCR_InputField> childFields)
            : base(id, altId, caption, controlType, defaultState, controlOptions, focusActionIds, valueChangedActionIds, childFields)
        {
        }
    }

    public class calsavikSCR_InputFieldColumnGroup : calsavikSCR_InputField
    {
        public calsavikSCR_InputFieldColumnGroup(string id, string altId, string caption, string controlType, string defaultState,
            string controlOptions, string[] focusActionIds, string[] valueChangedActionIds, List<calsavikSCR_InputField> childFields)
            : base(id, altId, caption, controlType, defaultState, controlOptions, focusActionIds, valueChangedActionIds, childFields)
        {
        }
    }

    public class calsavikSCR_InputFieldCheckBox : calsavikSCR_InputField
    {
        public calsavikSCR_InputFieldCheckBox(string id, string altId, string caption, string controlType, string defaultState,
            string controlOptions, string[] focusActionIds, string[] valueChangedActionIds, List<calsavikSCR_InputField> childFields)
            : base(id, altId, caption, controlType, defaultState, controlOptions, focusActionIds, valueChangedActionIds, childFields)
        {
        }
    }

    public class calsavikSCR_InputFieldTable : calsavikSCR_InputField
    {
        public calsavikSCR_InputFieldTable(string id, string altId, string caption, string controlType, string defaultState,
            string controlOptions, string[] focusActionIds, string[] valueChangedActionIds, List<calsavikSCR_InputField> childFields)
            : base(id, altId, caption, controlType, defaultState, controlOptions, focusActionIds, valueChangedActionIds, childFields)
        {
        }
    }

    /// <summary>
    /// A value the screen carries without showing it.
    /// </summary>
    public class calsavikSCR_InputFieldValueOnly : calsavikSCR_InputField
    {
        /// <summary>
        /// Uses the type code VAL with no options, focus actions, value-changed actions or
        /// children; the empty option text leaves it visible, and the base constructor turns the
        /// null child list into an empty one.
        /// </summary>
        public calsavikSCR_InputFieldValueOnly(string id, string altId, string defaultState)
            : base(id, altId, "", "VAL", defaultState, "", null, null, null)
        {
        }
    }
}
