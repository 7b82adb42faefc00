/*
 * Holds a tree of input fields and works out their calculated values and their visibility.
 * ApplyRules first evaluates every CALC= option through calsavikSCR_Formula, looking field ids up
 * in this collection and then in an optional second one. It then sets Visible from the VIS= and
 * HIDEIF= rules, testing them against the current values of other fields. The formula reader is a
 * small recursive-descent parser that yields NaN for a missing field, a bad number or leftover
 * text. The constructor also maps the id to a screen enum, either through an alias table or by a
 * case-insensitive enum name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace galriTia
{
    /// <summary>
    /// A set of input fields: a screen, or the fields of a field calculator.
    /// </summary>
    public class calsavikSCR_InputFieldCollection
    {
        // Screen ids the app uses that name an enum member differently.
        private static readonly Dictionary<string, calsavikEnumScreenNames> mScreenIdAliases = new Dictionary<string, calsavikEnumScreenNames>(StringComparer.OrdinalIgnoreCase)
        {
            { "ENG_JOIST", calsavikEnumScreenNames.FLOOR_JOIST_CALCULATOR },
            { "ENG_BEARER", calsavikEnumScreenNames.BEARER_CALCULATOR },
            { "ENG_LINTEL", calsavikEnumScreenNames.LINTEL_LOWER_CALCULATOR },
            { "FLOORJOIST_HOLES", calsavikEnumScreenNames.JOIST_COMPLEX_MULTIPLE },
            { "FLOORJOIST_SIMPLEHOLES", calsavikEnumScreenNames.SIMPLE_HOLE_DIST_CALC },
            { "FJCALC_CONCENTRATED", calsavikEnumScreenNames.JOIST_ULTIMATE_CONCENTRATED },
            { "SCR_DLG_CONCENTRATED", calsavikEnumScreenNames.ConcreteBeamsBureau_BEAMS }
        };

        public calsavikSCR_InputFieldCollection(calsavikEnumCountry country, string id, string caption, List<calsavikSCR_InputField> fields,
            string menuCaption, string parentMenu, string[] buttons, string defaultActionId)
        {
            Country = country;
            ID = id;
            Caption = caption ?? "";
            // Null lists and texts become empty, so the later walks and comparisons need no null
            // checks.
            InputFields = fields ?? new List<calsavikSCR_InputField>();
            MenuCaption = menuCaption ?? "";
            ParentMenu = parentMenu ?? "";
            Buttons = buttons ?? new string[0];
            DefaultActionID = defaultActionId ?? "";
            calsavikEnumScreenNames screen;
            // Aliases are tried before enum names; an id that matches neither leaves ScreenID at
            // the enum's default value.
            if (mScreenIdAliases.TryGetValue(ID, out screen) || Enum.TryParse(ID, true, out screen))
            {
                ScreenID = screen;
            }
        }

        public string ID { get; private set; }
        public calsavikEnumScreenNames ScreenID { get; private set; }
        public calsavikEnumCountry Country { get; private set; }
        public string Caption { get; set; }
        public string MenuCaption { get; protected set; }
        public string ParentMenu { get; protected set; }
        public string DefaultActionID { get; protected set; }
        public string[] Buttons { get; private set; }
        public List<calsavikSCR_InputField> InputFields { get; private set; }

        /// <summary>
        /// Every field, each followed by the fields inside it.
        /// </summary>
        public IEnumerable<calsavikSCR_InputField> InputFieldsRecursive
        {
            // Lazy, so each enumeration walks the current tree again; changing a child list while
            // an enumeration is running throws.
            get { return Flatten(InputFields); }
        }

        public IEnumerable<calsavikSCR_InputField> GetInputs()
        {
            return InputFieldsRecursive;
        }

        public calsavikSCR_InputField FindInputField(string id)
        {
            // Hidden fields are found as well.
            return FindInputField(id, false);
        }

        /// <summary>
        /// The first field with the id at any depth, or null. With OnlyIfActive, fields that are
        /// not active are passed over, so an active field of the same id further on is found.
        /// </summary>
        public calsavikSCR_InputField FindInputField(string id, bool OnlyIfActive)
        {
            // Ids are compared ordinally and case-sensitively, unlike the option keys. The search
            // runs in tree order, so a parent is found before its children.
            return InputFieldsRecursive.FirstOrDefault(f => f.ID == id && (!OnlyIfActive || f.Active));
        }

        /// <summary>
        /// Works out every field with a CALC= formula, then applies the VIS= and HIDEIF= rules.
        /// Fields are looked up in this collection first, then in lookIn.
        /// </summary>
        internal void ApplyRules(calsavikSCR_InputFieldCollection lookIn)
        {
            // Calculations run before the visibility pass, so VIS= and HIDEIF= rules see the new
            // results. A formula that reads a CALC= field further down the tree still sees that
            // field's previous value.
            foreach (calsavikSCR_InputField fld in InputFieldsRecursive)
            {
                string formula = fld.GetOption("CALC");
                if (formula != null)
                {
                    // Every id the formula names goes through FieldNumber, so one missing field or
                    // non-numeric value makes the whole result NaN.
                    double result = calsavikSCR_Formula.Evaluate(formula, id => FieldNumber(id, lookIn));
                    // NaN or infinity, as from 1/0, gives "". Otherwise the result is rounded to
                    // DP decimals (2 by default), so 10/3 gives "3.33", or "3" with DP=0.
                    // Math.Round rounds halves to even, so 2.5 with DP=0 gives "2".
                    string val = double.IsNaN(result) || double.IsInfinity(result) ? ""
                        : Math.Round(result, (int)(double.TryParse(fld.GetOption("DP"), NumberStyles.Float, CultureInfo.InvariantCulture, out double dp) ? dp : 2)).ToString(CultureInfo.InvariantCulture);
                    // Only a real change writes the value and raises RefreshUIValue.
                    if (val != fld.Value)
                    {
                        fld.Value = val;
                        fld.RefreshUIValue = true;
                    }
                }
            }
            // Rules are applied in field order, so a rule may name a field whose own rule came
            // earlier.
            foreach (calsavikSCR_InputField fld in InputFieldsRecursive)
            {
                string show = fld.GetOption("VIS");
                string hide = fld.GetOption("HIDEIF");
                if (show != null || hide != null)
                {
                    // A field with both rules shows only when VIS matches and HIDEIF does not; a
                    // field with neither rule keeps its Visible, including a HIDE start.
                    fld.Visible = (show == null || RuleMatches(show, lookIn)) && (hide == null || !RuleMatches(hide, lookIn));
                }
            }
        }

        private double FieldNumber(string id, calsavikSCR_InputFieldCollection lookIn)
        {
            // This collection wins over lookIn, which may be null. Inactive fields still feed
            // formulas, because FindInputField is called without OnlyIfActive.
            calsavikSCR_InputField fld = FindInputField(id) ?? lookIn?.FindInputField(id);
            double val;
            // An empty value, a value that is not a number and an unknown id all give NaN.
            if (fld == null || !double.TryParse(fld.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out val))
            {
                return double.NaN;
            }
            return val;
        }

        private bool RuleMatches(string rule, calsavikSCR_InputFieldCollection lookIn)
        {
            int colon = rule.IndexOf(':');
            // With no colon the whole text is the id, and since colon + 1 is then 0, that text is
            // also the only item: the rule "SPAN" matches when SPAN holds "SPAN".
            string id = colon < 0 ? rule : rule.Substring(0, colon);
            calsavikSCR_InputField fld = FindInputField(id) ?? lookIn?.FindInputField(id);
            // A missing or inactive field never matches, so a VIS rule naming a hidden field hides
            // this one, and a HIDEIF rule naming it never hides.
            if (fld == null || !fld.Active)
            {
                return false;
            }
            foreach (string item in rule.Substring(colon + 1).Split(','))
            {
                // Items are not trimmed. "*steel" matches "Cold Steel" as a case-insensitive
                // substring, and a bare "*" matches any value, even "".
                if (item.StartsWith("*") ? fld.Value.IndexOf(item.Substring(1), StringComparison.OrdinalIgnoreCase) >= 0
                    : string.Equals(item, fld.Value, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private static IEnumerable<calsavikSCR_InputField> Flatten(IEnumerable<calsavikSCR_InputField> fields)
        {
            foreach (calsavikSCR_InputField fld in fields)
            {
                yield return fld;
                foreach (calsavikSCR_InputField child in Flatten(fld.ChildInputFields))
                {
                    yield return child;
                }
            }
        }
    }

    /// <summary>
    /// Works out a CALC= formula: numbers, field ids, + - * / and brackets. A field without a
    /// number gives NaN, and so does the whole formula.
    /// </summary>
    internal class calsavikSCR_Formula
    {
        private string mText;
        private int mPos;
        private Func<string, double> mLookup;

        private calsavikSCR_Formula(string text, Func<string, double> lookup)
        {
            // Only spaces are removed, so "A + 2" reads as "A+2", while a tab stops the parse and
            // leaves text unread.
            mText = text.Replace(" ", "");
            mLookup = lookup;
        }

        public static double Evaluate(string text, Func<string, double> lookup)
        {
            calsavikSCR_Formula f = new calsavikSCR_Formula(text, lookup);
            double result = f.Sum();
            // Unread text makes the whole formula NaN: "(2+3))" reads 5 but leaves ")" unread.
            return f.mPos == f.mText.Length ? result : double.NaN;
        }

        private double Sum()
        {
            double val = Product();
            while (mPos < mText.Length && (mText[mPos] == '+' || mText[mPos] == '-'))
            {
                // Terms combine left to right, so 8-3-2 gives 3; Product binds tighter, so 2+3*4
                // gives 14.
                val = mText[mPos++] == '+' ? val + Product() : val - Product();
            }
            return val;
        }

        private double Product()
        {
            double val = Term();
            while (mPos < mText.Length && (mText[mPos] == '*' || mText[mPos] == '/'))
            {
                // Factors also combine left to right: 12/3/2 gives 2, and a zero divisor yields
                // infinity or NaN rather than an exception.
                val = mText[mPos++] == '*' ? val * Term() : val / Term();
            }
            return val;
        }

        private double Term()
        {
            // Reached when the text ends after an operator or '(', as in "2+", which gives NaN.
            if (mPos >= mText.Length)
            {
                return double.NaN;
            }
            char c = mText[mPos];
            if (c == '(')
            {
                mPos++;
                double val = Sum();
                // A missing ')' makes the bracket NaN.
                if (mPos < mText.Length && mText[mPos] == ')')
                {
                    mPos++;
                    return val;
                }
                return double.NaN;
            }
            if (c == '-')
            {
                mPos++;
                // The minus covers the next term only, so -2*3 is (-2)*3 and --2 is 2.
                return -Term();
            }
            int start = mPos;
            // Digits and dots are read greedily, so "1.2.3" fails to parse and gives NaN.
            if (char.IsDigit(c) || c == '.')
            {
                while (mPos < mText.Length && (char.IsDigit(mText[mPos]) || mText[mPos] == '.'))
                {
                    mPos++;
                }
                double num;
                return double.TryParse(mText.Substring(start, mPos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out num) ? num : double.NaN;
            }
            // An id cannot start with a digit or a dot, since those take the number branch: "2A"
            // reads 2, then stops at "A" and leaves it unread.
            while (mPos < mText.Length && (char.IsLetterOrDigit(mText[mPos]) || mText[mPos] == '_'))
            {
                mPos++;
            }
            // Any other character, such as '%', reads nothing and does not move the position, so
            // Evaluate also sees it as leftover text.
            return mPos > start ? mLookup(mText.Substring(start, mPos - start)) : double.NaN;
        }
    }
}
