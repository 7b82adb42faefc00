/*
 * Event arguments that carry engine objects from solsaFen and galriTia, selections and results
 * between the views, view models and calculators, across three namespaces. Most are filled once
 * through their constructors and expose get-only properties; the others let handlers or callers
 * set values afterwards. CommercialFlooringEventArgs is the one with logic: it turns the chosen
 * flooring into the engine's pipe-separated input and into display text.
 */
using galriTia;
using solsaFen;
using solsaFen.Members;

namespace designIT7.Models
{
    public class ImageClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the input field whose image was clicked, another display action and a caption.
        /// </summary>
        public ImageClickedEventArgs(calsavikSCR_InputField inp, calsavikSCR_DisplayAction altAction, string caption)
        {
            InptField = inp;
            AltDisplyActn = altAction;
            Caption = caption;
        }

        public calsavikSCR_InputField InptField { get; set; }
        public calsavikSCR_DisplayAction AltDisplyActn { get; set; }
        public string Caption { get; set; }
    }

    public class CalculatorPostProcessEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the second constructor; through the first, CalcType keeps the enum default,
        /// WallsSupportingTG.
        /// </summary>
        public enum eCalcType
        {
            WallsSupportingTG,
            WallsSupportingGT,
            LintelSupportingTG,
            LintelSupportingGT
        }

        public CalculatorPostProcessEventArgs(List<PostProcessAdditionalMember> added, calsavikCS_MemberCalculator selected, byte[] spansImage)
        {
            PostProcessMember = added;
            SelectedMember = selected;
            SpansSupportImage = spansImage;
        }

        public CalculatorPostProcessEventArgs(eCalcType calcType, List<PostProcessAdditionalMember> added, calsavikCS_MemberCalculator original, byte[] spansImage)
            : this(added, original, spansImage)
        {
            CalcType = calcType;
        }

        public eCalcType CalcType { get; set; }
        public List<PostProcessAdditionalMember> PostProcessMember { get; set; }
        public calsavikCS_MemberCalculator SelectedMember { get; set; }
        public byte[] SpansSupportImage { get; set; }
    }

    /// <summary>
    /// The flooring chosen for a commercial floor.
    /// </summary>
    public class CommercialFlooringEventArgs : EventArgs
    {
        public CommercialFlooringEventArgs(string product, int thickness, string stressGrade, decimal eix, calsavikSCR_InputFieldLabelAndCommand field, string extra)
        {
            Product = product;
            Thickness = thickness;
            StressGrade = stressGrade;
            FlooringEIX = eix;
            Field = field;
            Extra = extra;
            // The button text is taken once at construction and is null when no field is given;
            // later changes to the field's text are not seen by ToString.
            mText = field?.ButtonText;
        }

        private readonly string mText;

        public string Product { get; }
        public int Thickness { get; }
        public string StressGrade { get; }
        /// <summary>
        /// The only settable value, so an updated EIX is what GetInputFields writes.
        /// </summary>
        public decimal FlooringEIX { get; set; }
        public calsavikSCR_InputFieldLabelAndCommand Field { get; }
        public string Extra { get; }

        /// <summary>
        /// The flooring as the engine input reads it: product|thickness|stress grade|EIX.
        /// </summary>
        public string GetInputFields()
        {
            // EIX is written with the invariant culture, so the decimal point is always ".": "A",
            // 19, "B" and 12.5 give "A|19|B|12.5". A null product or grade becomes an empty field.
            return string.Join("|", Product, Thickness, StressGrade, FlooringEIX.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The flooring as the list showed it when it was accepted.
        /// </summary>
        public override string ToString()
        {
            // Because ?? binds more loosely than +, the whole concatenation is the fallback: with
            // no button text, 19 and "X" give "19 mm X".
            return mText ?? Thickness + " mm " + Product;
        }
    }

    public class OutriggerEventArgs : EventArgs
    {
        /// <summary>
        /// Starts as true, so the overhang counts as OK unless a handler sets it false.
        /// </summary>
        public bool OHOk { get; set; } = true;
        public bool CheckOH1Reinforcement { get; set; }
        public bool CheckOH2Reinforcement { get; set; }
        public calsavikOutrigger OH1OR { get; set; }
        public calsavikOutrigger OH2OR { get; set; }
    }
}

namespace designIT7.Views
{
    using designIT7.Models;

    public class SubImageClickedEventArgs : EventArgs
    {
        public SubImageClickedEventArgs(calsavikSCR_InputField inputField, string actionId, List<string> parentActionIds)
        {
            InputField = inputField;
            ActionId = actionId;
            // The list of parent action ids is stored as given, so later changes by the sender
            // show through.
            ParentActionId = parentActionIds;
        }

        public calsavikSCR_InputField InputField { get; }
        public string ActionId { get; }
        public List<string> ParentActionId { get; }
    }

    public class ContextImageEventArgs : EventArgs
    {
        public ContextImageEventArgs(string actionId)
        {
            ActionId = actionId;
        }

        public string ActionId { get; }
    }

    public class PerpWallEventArgs : EventArgs
    {
        public PerpWallEventArgs(int wallPos)
        {
            WallPos = wallPos;
        }

        public int WallPos { get; }
    }

    public class FloorMassEventArgs : EventArgs
    {
        /// <summary>
        /// The floor mass is passed as text and may be set by the handler.
        /// </summary>
        public string FloorMass { get; set; }
    }

    public class PostProcessAcceptEventArgs : EventArgs
    {
        /// <summary>
        /// Pairs a member shared by the calculators with the new member to accept.
        /// </summary>
        public PostProcessAcceptEventArgs(calsavikCS_MemberCalculator common, calsavikCS_MemberCalculator newMember)
        {
            CommonMember = common;
            NewMember = newMember;
        }

        public calsavikCS_MemberCalculator CommonMember { get; }
        public calsavikCS_MemberCalculator NewMember { get; }
    }

    public class ScreenChangedEventArgs : EventArgs
    {
        public ScreenChangedEventArgs(calsavikSCR_InputField inp)
        {
            InputField = inp;
        }

        public calsavikSCR_InputField InputField { get; }
    }

    public class LinkEventArgs : EventArgs
    {
        public LinkEventArgs(string tag, List<string> fields)
        {
            Tag = tag;
            Fields = fields;
        }

        public string Tag { get; }
        public List<string> Fields { get; }
    }

    public class TempSettingsEventArgs : EventArgs
    {
        /// <summary>
        /// Says whether Accept was clicked and holds the earlier setting values by key.
        /// </summary>
        public TempSettingsEventArgs(bool acceptClicked, Dictionary<string, string> priorValues)
        {
            AcceptClicked = acceptClicked;
            PriorValues = priorValues;
        }

        public bool AcceptClicked { get; }
        public Dictionary<string, string> PriorValues { get; }
    }
}

namespace designIT7.ViewModels
{
    public class SpanSupportEventArgs : EventArgs
    {
        public SpanSupportEventArgs(calsavikCS_SpanSupportCollection coll)
        {
            SpanSuppColl = coll;
        }

        /// <summary>
        /// The collection is fixed at construction, while the image can be set afterwards and
        /// starts as null.
        /// </summary>
        public calsavikCS_SpanSupportCollection SpanSuppColl { get; }
        public byte[] SpanSupportImage { get; set; }
    }
}
