/*
 * Holds the geometry types of a member: extents in mm from the left end, outriggers, supports,
 * spans and cantilevers, and holes. calsavikCS_SpanSupportCollection keeps a list of supports and
 * a total length. After every change to either, Rebuild sets the left cantilever from 0 to the
 * first support and the right one from the last support to the end. Spans and Supports are built
 * fresh on each read, with the left cantilever at index 0 so support and span numbers start at 1.
 * String keys built from rounded lengths let two members of equal geometry be matched.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using solsaFen.calsavikLoads;

namespace solsaFen
{
    /// <summary>An extent along the member, mm from its left end.</summary>
    public class calsavikCS_Position
    {
        public calsavikCS_Position()
        {
        }

        public calsavikCS_Position(decimal StartPos, decimal Length)
        {
            this.StartPos = StartPos;
            this.Length = Length;
        }

        public decimal StartPos { get; set; }
        public decimal Length { get; set; }
        [JsonIgnore]
        public decimal StartPosition { get { return StartPos; } }
        [JsonIgnore]
        public decimal RightPosition { get { return StartPos + Length; } }
        [JsonIgnore]
        public decimal MidPoint { get { return StartPos + Length / 2m; } }

        public calsavikCS_Position Clone()
        {
            return new calsavikCS_Position(StartPos, Length);
        }

        public override string ToString()
        {
            // Invariant culture gives "1200-1500" whatever the user's decimal separator.
            return StartPos.ToString(CultureInfo.InvariantCulture) + "-" + RightPosition.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>An outrigger beside or inside a cantilever.</summary>
    public class calsavikOutrigger
    {
        /// <summary>
        /// Aside is the same value as Adjacent.
        /// </summary>
        public enum ePositioning
        {
            Adjacent = 0,
            Aside = Adjacent,
            Inside
        }

        public calsavikOutrigger()
        {
        }

        public calsavikOutrigger(calsavikCS_ProductAndSection ProdSect, ePositioning Positioning)
        {
            this.ProdSect = ProdSect;
            this.Positioning = Positioning;
        }

        public calsavikCS_ProductAndSection ProdSect { get; set; }
        public ePositioning Positioning { get; set; }
    }

    /// <summary>One support, span or cantilever of the member.</summary>
    public class calsavikSpanItem
    {
        public enum eSpanOrSupport
        {
            Support = 0,
            Span,
            Cantilever
        }

        public calsavikSpanItem()
        {
            // Pos is never null from either constructor, so Length can always be read.
            Pos = new calsavikCS_Position();
        }

        public calsavikSpanItem(eSpanOrSupport Kind, decimal Start, decimal Length)
        {
            SpanOrSupport = Kind;
            Pos = new calsavikCS_Position(Start, Length);
        }

        public eSpanOrSupport SpanOrSupport { get; set; }
        public calsavikCS_Position Pos { get; set; }
        /// <summary>Outrigger on a cantilever (null for none).</summary>
        public calsavikOutrigger Outrigger { get; set; }
        /// <summary>Plywood reinforcement step of a cantilever: 0 none, 1, 2.</summary>
        public int ReinforcementCounter { get; set; }
        [JsonIgnore]
        public decimal Length { get { return Pos.Length; } }

        public calsavikSpanItem Clone()
        {
            // The copy gets its own Pos, but Outrigger is still shared with the original.
            var c = (calsavikSpanItem)MemberwiseClone();
            c.Pos = Pos.Clone();
            return c;
        }

        public override string ToString()
        {
            return Length.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A hole in the member: centre position along it, shape and size, mm.</summary>
    public class calsavikMemberHole
    {
        public calsavikMemberHole()
        {
        }

        /// <summary>
        /// Copies the error message too, so a copied hole keeps its last check result.
        /// </summary>
        public calsavikMemberHole(calsavikMemberHole Copy)
        {
            CentrePosition = Copy.CentrePosition;
            HoleShape = Copy.HoleShape;
            HeightDiameter = Copy.HeightDiameter;
            Width = Copy.Width;
            HoleErrorMessage = Copy.HoleErrorMessage;
        }

        public calsavikMemberHole(decimal CentrePosition, calsavikEnumHoleShape HoleShape, decimal HeightDiameter, decimal Width)
        {
            this.CentrePosition = CentrePosition;
            this.HoleShape = HoleShape;
            this.HeightDiameter = HeightDiameter;
            this.Width = Width;
        }

        public decimal CentrePosition { get; set; }
        public calsavikEnumHoleShape HoleShape { get; set; }
        public decimal HeightDiameter { get; set; }
        public decimal Width { get; set; }
        /// <summary>Why the hole fails the hole rules ("" when it passes).</summary>
        public string HoleErrorMessage { get; set; }
        /// <summary>Horizontal size: the diameter of a round or square hole, else the width.</summary>
        [JsonIgnore]
        public decimal HorizontalSize { get { return HoleShape == calsavikEnumHoleShape.Circle || HoleShape == calsavikEnumHoleShape.Square ? HeightDiameter : Width; } }
        [JsonIgnore]
        public decimal StartPosition { get { return CentrePosition - HorizontalSize / 2m; } }
        [JsonIgnore]
        public decimal RightPosition { get { return CentrePosition + HorizontalSize / 2m; } }
    }

    /// <summary>
    /// The member's supports and spans, left to right, with the cantilevers OHA and OHB. Supports
    /// and Spans are 1-based: item 0 is the left cantilever.
    /// </summary>
    public partial class calsavikCS_SpanSupportCollection
    {
        public const int MinimumMemberSpan = 300;

        /// <summary>
        /// AddSupport keeps this list sorted by start. The SupportItems setter stores a list as
        /// given, and Rebuild reads its first and last items as the end supports.
        /// </summary>
        private List<calsavikSpanItem> mSupports = new List<calsavikSpanItem>();
        private decimal mTotalLength;

        public calsavikCS_SpanSupportCollection()
        {
            // Both cantilevers start at zero length; Rebuild only ever replaces their Pos.
            OHA = new calsavikSpanItem(calsavikSpanItem.eSpanOrSupport.Cantilever, 0, 0);
            OHB = new calsavikSpanItem(calsavikSpanItem.eSpanOrSupport.Cantilever, 0, 0);
            Member_Holes = new List<calsavikMemberHole>();
        }

        /// <summary>The supports from the left; set for saving and reading.</summary>
        public List<calsavikSpanItem> SupportItems
        {
            get { return mSupports; }
            // Null becomes an empty list. The caller's list object itself is kept, so later edits
            // to it bypass Rebuild.
            set { mSupports = value ?? new List<calsavikSpanItem>(); Rebuild(); }
        }

        public decimal TotalLength
        {
            get { return mTotalLength; }
            set { mTotalLength = value; Rebuild(); }
        }

        public calsavikSpanItem OHA { get; set; }
        public calsavikSpanItem OHB { get; set; }
        public List<calsavikMemberHole> Member_Holes { get; set; }
        public bool IsIndicitiveSpanInfo { get; set; }

        [JsonIgnore]
        public decimal CONST_MIN_MEMBER_SPAN { get { return MinimumMemberSpan; } }

        /// <summary>
        /// Adds a support of the given length starting at StartPos on a member of TotalLength; the
        /// spans and cantilevers are worked out again.
        /// </summary>
        public void AddSupport(int TotalLength, int StartPos, int SupportLength)
        {
            // Each call also replaces the member's total length.
            mTotalLength = TotalLength;
            mSupports.Add(new calsavikSpanItem(calsavikSpanItem.eSpanOrSupport.Support, StartPos, SupportLength));
            mSupports.Sort((a, b) => a.Pos.StartPos.CompareTo(b.Pos.StartPos));
            Rebuild();
        }

        /// <summary>
        /// Example: supports at 450–540 and 4140–4230 on a 4500 member give cantilever A 0–450 and
        /// cantilever B 4230–4500 (270).
        /// </summary>
        private void Rebuild()
        {
            if (mSupports.Count == 0)
            {
                OHA.Pos = new calsavikCS_Position(0, 0);
                OHB.Pos = new calsavikCS_Position(0, 0);
                return;
            }
            OHA.Pos = new calsavikCS_Position(0, mSupports[0].Pos.StartPos);
            decimal end = mSupports[mSupports.Count - 1].Pos.RightPosition;
            // Math.Max stops a negative right cantilever when the last support runs past the end.
            OHB.Pos = new calsavikCS_Position(end, Math.Max(0, mTotalLength - end));
        }

        [JsonIgnore]
        public int SupportCount { get { return mSupports.Count; } }
        [JsonIgnore]
        public int SpanCount { get { return Math.Max(0, mSupports.Count - 1); } }

        [JsonIgnore]
        public List<calsavikSpanItem> SupportsZeroBased { get { return new List<calsavikSpanItem>(mSupports); } }

        [JsonIgnore]
        public List<calsavikSpanItem> Supports
        {
            get
            {
                // Cantilever A at index 0 puts support n at index n.
                var l = new List<calsavikSpanItem>() { OHA };
                l.AddRange(mSupports);
                return l;
            }
        }

        /// <summary>The clear spans between supports, 1-based (item 0 is the left cantilever).</summary>
        [JsonIgnore]
        public List<calsavikSpanItem> Spans
        {
            get
            {
                var l = new List<calsavikSpanItem>() { OHA };
                for (int i = 1; i < mSupports.Count; i++)
                {
                    // Span i runs from the right edge of support i−1 to the start of support i
                    // (zero-based supports). For the example above, span 1 is 540–4140, 3600 long.
                    decimal s = mSupports[i - 1].Pos.RightPosition;
                    l.Add(new calsavikSpanItem(calsavikSpanItem.eSpanOrSupport.Span, s, mSupports[i].Pos.StartPos - s));
                }
                return l;
            }
        }

        public calsavikSpanItem ItemSupport(int SupportNo)
        {
            // Index 0 returns cantilever A. A number past the last support throws
            // ArgumentOutOfRangeException.
            return Supports[SupportNo];
        }

        public calsavikSpanItem get_ItemSupport(int SupportNo)
        {
            return ItemSupport(SupportNo);
        }

        public calsavikSpanItem ItemSpan(int SpanNo)
        {
            return Spans[SpanNo];
        }

        [JsonIgnore]
        public int CantileverALength { get { return (int)Math.Round(OHA.Length); } }
        [JsonIgnore]
        public int CantileverBLength { get { return (int)Math.Round(OHB.Length); } }

        [JsonIgnore]
        public decimal TotalLengthSpansAndSupports { get { return mTotalLength; } }
        /// <summary>From the left edge of the first support to the right edge of the last.</summary>
        [JsonIgnore]
        public int TotalLengthSpansAndSupportsNoOH { get { return mSupports.Count == 0 ? 0 : (int)Math.Round(mSupports[mSupports.Count - 1].Pos.RightPosition - mSupports[0].Pos.StartPos); } }
        [JsonIgnore]
        public decimal TotalLengthInSpans { get { return Spans.Skip(1).Sum(s => s.Length); } }

        /// <summary>Drawable once there are two supports, a length and no support outside the member.</summary>
        [JsonIgnore]
        public bool IsValidFordrawing
        {
            get
            {
                if (mSupports.Count < 2 || mTotalLength <= 0)
                {
                    return false;
                }
                // A zero-length support or a zero or negative clear span means supports touch or
                // overlap.
                if (mSupports.Any(s => s.Length <= 0))
                {
                    return false;
                }
                if (Spans.Skip(1).Any(s => s.Length <= 0))
                {
                    return false;
                }
                return mSupports[mSupports.Count - 1].Pos.RightPosition <= mTotalLength;
            }
        }

        /// <summary>
        /// Support numbers start at 1. An end support counts as intermediate when a cantilever lies
        /// beyond it. With three supports, cantilever A 450 and cantilever B 0: supports 1 and 2
        /// are intermediate, 3 is not. Numbers 0 or above the count give false.
        /// </summary>
        public bool IsIntermediateSupport(short SupportNo)
        {
            if (SupportNo > 1 && SupportNo < SupportCount)
            {
                return true;
            }
            if (SupportNo == 1)
            {
                return OHA.Length > 0;
            }
            if (SupportNo == SupportCount)
            {
                return OHB.Length > 0;
            }
            return false;
        }

        /// <summary>The span (1..SpanCount) at the position; -1 on cantilever A, -2 on cantilever B (as the app reads SpanNo); on a support, the span it starts.</summary>
        public int GetSpanAtPos(decimal Position)
        {
            if (mSupports.Count == 0)
            {
                return 0;
            }
            if (Position < mSupports[0].Pos.StartPos)
            {
                return -1;
            }
            if (Position > mSupports[mSupports.Count - 1].Pos.RightPosition)
            {
                return -2;
            }
            var spans = Spans;
            // A position inside support k is past the start of k, so it falls into the span after
            // it. A position exactly at a support's start returns the span that ends there.
            for (int i = 1; i < spans.Count; i++)
            {
                if (Position <= spans[i].Pos.RightPosition)
                {
                    return i;
                }
            }
            // Reached for a position on the last support, so that gives the last span, not one it
            // starts.
            return spans.Count - 1;
        }

        /// <summary>The centre of the support nearest the position; IsLeft tells whether that support lies left of it.</summary>
        public decimal GetClosestSupport(decimal Position, ref bool IsLeft)
        {
            if (mSupports.Count == 0)
            {
                return 0;
            }
            // OrderBy is stable, so when two support centres are equally near, the left support
            // wins.
            calsavikSpanItem best = mSupports.OrderBy(s => Math.Abs(s.Pos.MidPoint - Position)).First();
            // True also when the position is exactly at the centre. With no supports, IsLeft keeps
            // the caller's value.
            IsLeft = best.Pos.MidPoint <= Position;
            return best.Pos.MidPoint;
        }

        [JsonIgnore]
        public bool HasAnOutrigger { get { return OHA.Outrigger != null || OHB.Outrigger != null; } }
        [JsonIgnore]
        public bool HasReinforcement { get { return OHA.ReinforcementCounter > 0 || OHB.ReinforcementCounter > 0; } }

        /// <summary>
        /// Cantilever A's outrigger wins when both cantilevers have one, so the text below
        /// describes only that one.
        /// </summary>
        private calsavikOutrigger AnOutrigger { get { return OHA.Outrigger ?? OHB.Outrigger; } }

        [JsonIgnore]
        public string OutriggerType { get { return AnOutrigger == null ? "" : AnOutrigger.Positioning.ToString(); } }
        [JsonIgnore]
        public string OutriggerProduct { get { return AnOutrigger?.ProdSect?.Product == null ? "" : AnOutrigger.ProdSect.Product.ProductDescription; } }
        [JsonIgnore]
        public string OutriggerSection { get { return AnOutrigger?.ProdSect?.Section == null ? "" : AnOutrigger.ProdSect.Section.DisplayName; } }
        [JsonIgnore]
        public string OutriggerNumSections { get { return AnOutrigger?.ProdSect == null ? "" : AnOutrigger.ProdSect.NumSections.ToString(); } }

        /// <summary>Cantilever lengths "A,B" in mm.</summary>
        public string GetOHString()
        {
            return CantileverALength + "," + CantileverBLength;
        }

        /// <summary>Clear span lengths in mm, comma separated.</summary>
        public string GetSpanString()
        {
            // Spans of 3600.4 and 4199.6 give "3600,4200".
            return string.Join(",", Spans.Skip(1).Select(s => ((int)Math.Round(s.Length)).ToString()));
        }

        /// <summary>Support (bearing) lengths in mm, comma separated.</summary>
        public string GetBearingString()
        {
            return string.Join(",", mSupports.Select(s => ((int)Math.Round(s.Length)).ToString()));
        }

        /// <summary>A key that is equal for two members of the same geometry.</summary>
        public string MatchString()
        {
            // Example: "OH=450,270;SPAN=3600;BEARING=90,90".
            return "OH=" + GetOHString() + ";SPAN=" + GetSpanString() + ";BEARING=" + GetBearingString();
        }

        public calsavikCS_SpanSupportCollection Clone()
        {
            // The new collection makes fresh cantilevers that the copies below replace.
            var c = new calsavikCS_SpanSupportCollection();
            c.mTotalLength = mTotalLength;
            c.IsIndicitiveSpanInfo = IsIndicitiveSpanInfo;
            c.mSupports = mSupports.Select(s => s.Clone()).ToList();
            c.OHA = OHA.Clone();
            c.OHB = OHB.Clone();
            // A new list holding the same hole objects, so an error message set on a hole shows in
            // both collections.
            c.Member_Holes = new List<calsavikMemberHole>(Member_Holes);
            // Re-derives the cantilever positions from the copied supports; the copied outrigger
            // and reinforcement stay.
            c.Rebuild();
            return c;
        }
    }
}
