/*
 * Models the loads on a member: distributed loads set over a start and length, and point loads at
 * a position. calsavikAllLoads keeps one list per kind. RenumberPointLoads labels the point loads
 * and FinishPointLoad tags each with its span. ChangeBeamLength trims the lists to a new length
 * and then tags the spans again. BreakUpLoads cuts the member at every distributed-load end and
 * combines what acts on each piece into calsavikCombinedLoads segments. The Get*String methods and
 * MatchString turn the lists into text, and Clone copies each load with its own position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using solsaFen.Parameters;
using solsaFen.Matrix;

namespace solsaFen.calsavikLoads
{
    /// <summary>A distributed load over a part of the member.</summary>
    public abstract class calsavikLoadUDLBase
    {
        /// <summary>
        /// Null is allowed: StartPosition, RightPosition and the saved length then read 0.
        /// </summary>
        public calsavikCS_Position Position { get; set; }
        [JsonIgnore]
        public decimal StartPosition { get { return Position == null ? 0 : Position.StartPos; } }
        [JsonIgnore]
        public decimal RightPosition { get { return Position == null ? 0 : Position.RightPosition; } }

        /// <summary>The value in the saved-input text.</summary>
        internal abstract string ValueText();

        /// <summary>
        /// Writes "start,length,value" in invariant culture, so a decimal mark is never a comma
        /// that clashes with the field separator; e.g. a load starting at 1200, 600 long, with
        /// value 0.5 gives "1200,600,0.5". A null Position gives "0,0,value".
        /// </summary>
        internal string SavedText()
        {
            return StartPosition.ToString(CultureInfo.InvariantCulture) + "," + (Position == null ? 0 : Position.Length).ToString(CultureInfo.InvariantCulture) + "," + ValueText();
        }
    }

    /// <summary>Floor live load over a position.</summary>
    public class calsavikLiveLoadUDL : calsavikLoadUDLBase
    {
        public calsavikLiveLoadUDL()
        {
        }

        /// <summary>
        /// The copy gets a cloned position and its own calsavikCS_LiveLoad instance made by that
        /// type's copy constructor, not the source's object; a null in the source stays null.
        /// </summary>
        public calsavikLiveLoadUDL(calsavikLiveLoadUDL Copy)
        {
            Position = Copy.Position?.Clone();
            Value = Copy.Value == null ? null : new calsavikCS_LiveLoad(Copy.Value);
        }

        public calsavikLiveLoadUDL(calsavikCS_Position Position, calsavikCS_LiveLoad Value)
        {
            this.Position = Position;
            this.Value = Value;
        }

        public calsavikCS_LiveLoad Value { get; set; }
        [JsonIgnore]
        public string ToStringPretty { get { return Value == null ? "" : Value.ToStringPretty; } }
        /// <summary>
        /// A live load is saved by its Id, not by its numbers; a null Value gives an empty field.
        /// </summary>
        internal override string ValueText() { return Value == null ? "" : Value.Id(); }
    }

    /// <summary>Superimposed dead load over a position, kg/m².</summary>
    public class calsavikDeadLoadUDL : calsavikLoadUDLBase
    {
        public calsavikDeadLoadUDL()
        {
        }

        /// <summary>
        /// Value is a double, so plain assignment copies it; only Position needs a new object.
        /// </summary>
        public calsavikDeadLoadUDL(calsavikDeadLoadUDL Copy)
        {
            Position = Copy.Position?.Clone();
            Value = Copy.Value;
        }

        public calsavikDeadLoadUDL(calsavikCS_Position Position, double Value)
        {
            this.Position = Position;
            this.Value = Value;
        }

        public double Value { get; set; }
        [JsonIgnore]
        public double DeadLoad { get { return Value; } }
        internal override string ValueText() { return Value.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>Roof load width (m) over a position.</summary>
    public class calsavikRLWLoadUDL : calsavikLoadUDLBase
    {
        public calsavikRLWLoadUDL()
        {
        }

        /// <summary>
        /// This class has no copy constructor, so calsavikAllLoads.Clone copies it through this
        /// constructor with a cloned position; calsavikRMLoadUDL is copied the same way.
        /// </summary>
        public calsavikRLWLoadUDL(calsavikCS_Position Position, double Value)
        {
            this.Position = Position;
            this.Value = Value;
        }

        public double Value { get; set; }
        internal override string ValueText() { return Value.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>Roof mass (kg/m²) over a position.</summary>
    public class calsavikRMLoadUDL : calsavikLoadUDLBase
    {
        public calsavikRMLoadUDL()
        {
        }

        public calsavikRMLoadUDL(calsavikCS_Position Position, double Value)
        {
            this.Position = Position;
            this.Value = Value;
        }

        public double Value { get; set; }
        internal override string ValueText() { return Value.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>Floor load width (m) over a position.</summary>
    public class calsavikFLWLoadUDL : calsavikLoadUDLBase
    {
        public calsavikFLWLoadUDL()
        {
        }

        public calsavikFLWLoadUDL(calsavikFLWLoadUDL Copy)
        {
            Position = Copy.Position?.Clone();
            Value = Copy.Value;
        }

        public calsavikFLWLoadUDL(calsavikCS_Position Position, double Value)
        {
            this.Position = Position;
            this.Value = Value;
        }

        public double Value { get; set; }
        internal override string ValueText() { return Value.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>A wall standing along the member over a position; Value is its line load, kN/m.</summary>
    public class calsavikWallLoadUDL : calsavikLoadUDLBase
    {
        /// <summary>
        /// TheWall starts as an empty parameter set and Value as 0; neither is computed here.
        /// </summary>
        public calsavikWallLoadUDL()
        {
            TheWall = new calsavikCS_WallParameters();
        }

        public calsavikWallLoadUDL(calsavikCS_Position Position, calsavikCS_WallParameters TheWall)
        {
            this.Position = Position;
            this.TheWall = TheWall;
            // Value is read from the wall once, here; changing TheWall later does not update it.
            Value = TheWall == null ? 0 : TheWall.WallLoad;
        }

        public calsavikCS_WallParameters TheWall { get; set; }
        public double Value { get; set; }
        /// <summary>
        /// A wall UDL is saved as the wall's raw inputs, not as Value; a null wall gives an empty
        /// field.
        /// </summary>
        internal override string ValueText() { return TheWall == null ? "" : TheWall.RawInputs; }
    }

    /// <summary>A load at a point of the member.</summary>
    public abstract class calsavikPointLoad
    {
        public calsavikCS_Position Position { get; set; }
        public string Text { get; set; }
        /// <summary>"Left" or "Right": the end the entered distance is measured from.</summary>
        public string LocateFrom { get; set; }
        [JsonIgnore]
        public decimal PositionFromLeft { get { return Position == null ? 0 : Position.StartPos; } }
        /// <summary>
        /// Set by FinishPointLoad from the span collection; moving the load does not change it
        /// until that runs again.
        /// </summary>
        public int SpanNo { get; set; }

        public abstract calsavikPointLoad Clone();
        internal abstract string SavedText();
    }

    /// <summary>
    /// A loadbearing wall across the member, carrying roof (RLW, m; RoofMass, kg/m²) and floor
    /// (FLW, m; FloorMass, kg/m²) loads, with the opening it may have.
    /// </summary>
    public class calsavikPointLoad_Wall : calsavikPointLoad
    {
        public calsavikPointLoad_Wall()
        {
            // Both TheWall and Position start non-null, so a new wall reads position 0.
            TheWall = new calsavikCS_WallParameters();
            Position = new calsavikCS_Position();
        }

        public double RLW { get; set; }
        public double FLW { get; set; }
        public double RoofMass { get; set; }
        public double FloorMass { get; set; }
        public calsavikCS_WallParameters TheWall { get; set; }
        public bool IsBearer { get; set; }
        public string PerpLiveLoad { get; set; }
        public string PerpWallLoad { get; set; }
        public string PerpWallSupporting { get; set; }
        /// <summary>Position entered by the user, measured from LocateFrom.</summary>
        public decimal PerpPos { get; set; }
        /// <summary>Width of the opening in the wall at the member, mm.</summary>
        public double Opening { get; set; }
        public string OpeningData { get; set; }
        public double Opening_Equiv_RLW { get; set; }
        public double Opening_Equiv_GTSetback { get; set; }
        public double Opening_Equiv_SupportingGTSetback { get; set; }
        public double Opening_Equiv_TG { get; set; }
        public double Opening_Equiv_LintelSupportingTG { get; set; }
        public double G42Adjacent { get; set; }
        public double G45Adjacent { get; set; }
        public bool TestThisOpening { get; set; }

        public override calsavikPointLoad_Wall Clone()
        {
            // MemberwiseClone copies every number, flag and string reference; Position and TheWall
            // are then replaced with new objects, so the clone shares neither with the source.
            var c = (calsavikPointLoad_Wall)MemberwiseClone();
            c.Position = Position?.Clone();
            c.TheWall = TheWall == null ? null : new calsavikCS_WallParameters(TheWall);
            return c;
        }

        internal override string SavedText()
        {
            // Fields in order: position from left, RLW, roof mass, FLW, floor mass, opening, wall
            // raw inputs, perpendicular live load. OpeningData, the Opening_Equiv values, PerpPos
            // and IsBearer are not written, so walls differing only in them give the same text and
            // the same MatchString.
            return string.Join(",", PositionFromLeft.ToString(CultureInfo.InvariantCulture), Num(RLW), Num(RoofMass), Num(FLW), Num(FloorMass), Num(Opening), TheWall?.RawInputs ?? "", PerpLiveLoad ?? "");
        }

        /// <summary>
        /// Invariant culture keeps '.' as the decimal mark: 2.5 gives "2.5" even where the current
        /// culture would write "2,5".
        /// </summary>
        internal static string Num(double d)
        {
            return d.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A roof load at a point: the roof Area (m²) it gathers and its RoofMass (kg/m²).</summary>
    public class calsavikPointLoad_RoofConcentrated : calsavikPointLoad
    {
        public calsavikPointLoad_RoofConcentrated()
        {
            Position = new calsavikCS_Position();
        }

        public decimal Area { get; set; }
        public int RoofMass { get; set; }
        public decimal DistToSupp { get; set; }

        public override calsavikPointLoad_RoofConcentrated Clone()
        {
            // Area, RoofMass and DistToSupp are value types, so only Position needs a new object.
            var c = (calsavikPointLoad_RoofConcentrated)MemberwiseClone();
            c.Position = Position?.Clone();
            return c;
        }

        internal override string SavedText()
        {
            // Writes position from left, area and roof mass; DistToSupp and LocateFrom are not
            // saved in this text.
            return string.Join(",", PositionFromLeft.ToString(CultureInfo.InvariantCulture), Area.ToString(CultureInfo.InvariantCulture), RoofMass.ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>A floor load at a point: the floor Area (m²) it gathers, its FloorMass (kg/m²) and live load.</summary>
    public class calsavikPointLoad_FloorConcentrated : calsavikPointLoad
    {
        public calsavikPointLoad_FloorConcentrated()
        {
            Position = new calsavikCS_Position();
        }

        public decimal Area { get; set; }
        public int FloorMass { get; set; }
        public int DistToSupp { get; set; }
        public calsavikCS_LiveLoad LiveLoad { get; set; }

        public override calsavikPointLoad_FloorConcentrated Clone()
        {
            var c = (calsavikPointLoad_FloorConcentrated)MemberwiseClone();
            c.Position = Position?.Clone();
            // The live load is rebuilt through its copy constructor so the clone has its own
            // instance.
            c.LiveLoad = LiveLoad == null ? null : new calsavikCS_LiveLoad(LiveLoad);
            return c;
        }

        internal override string SavedText()
        {
            // Writes position from left, area, floor mass and live load Id; the last field is
            // empty when there is no live load.
            return string.Join(",", PositionFromLeft.ToString(CultureInfo.InvariantCulture), Area.ToString(CultureInfo.InvariantCulture), FloorMass.ToString(CultureInfo.InvariantCulture), LiveLoad == null ? "" : LiveLoad.Id());
        }
    }

    /// <summary>
    /// Every load on a member. The Get*String methods give the saved-input text of each kind:
    /// entries separated by ';', fields by ','.
    /// </summary>
    public class calsavikAllLoads
    {
        public calsavikAllLoads()
        {
            // Every list starts empty and non-null; the methods below use them without null
            // checks.
            LiveLoadUDLColl = new List<calsavikLiveLoadUDL>();
            DeadLoadUDLColl = new List<calsavikDeadLoadUDL>();
            RLWLoadUDLColl = new List<calsavikRLWLoadUDL>();
            RMLoadUDLColl = new List<calsavikRMLoadUDL>();
            FLWLoadUDLColl = new List<calsavikFLWLoadUDL>();
            WallLoadUDLColl = new List<calsavikWallLoadUDL>();
            PointLoadWallColl = new List<calsavikPointLoad_Wall>();
            PointLoadRoofConcentratedColl = new List<calsavikPointLoad_RoofConcentrated>();
            PointLoadFloorConcentratedColl = new List<calsavikPointLoad_FloorConcentrated>();
        }

        public List<calsavikLiveLoadUDL> LiveLoadUDLColl { get; set; }
        public List<calsavikDeadLoadUDL> DeadLoadUDLColl { get; set; }
        public List<calsavikRLWLoadUDL> RLWLoadUDLColl { get; set; }
        public List<calsavikRMLoadUDL> RMLoadUDLColl { get; set; }
        public List<calsavikFLWLoadUDL> FLWLoadUDLColl { get; set; }
        public List<calsavikWallLoadUDL> WallLoadUDLColl { get; set; }
        public List<calsavikPointLoad_Wall> PointLoadWallColl { get; set; }
        public List<calsavikPointLoad_RoofConcentrated> PointLoadRoofConcentratedColl { get; set; }
        public List<calsavikPointLoad_FloorConcentrated> PointLoadFloorConcentratedColl { get; set; }

        /// <summary>Every point load, walls first.</summary>
        [JsonIgnore]
        public List<calsavikPointLoad> PointLoadColl
        {
            get
            {
                // A new list is built on each get, so adding to or removing from it changes no
                // stored list; its elements are the stored objects, so setting their fields, as
                // FinishPointLoad does with SpanNo, does change them.
                var l = new List<calsavikPointLoad>();
                l.AddRange(PointLoadWallColl);
                l.AddRange(PointLoadRoofConcentratedColl);
                l.AddRange(PointLoadFloorConcentratedColl);
                return l;
            }
        }

        public void AddRLWLoadUDL(calsavikRLWLoadUDL Load) { RLWLoadUDLColl.Add(Load); }
        public void AddRMLoadUDL(calsavikRMLoadUDL Load) { RMLoadUDLColl.Add(Load); }
        public void AddWallLoadUDL(calsavikWallLoadUDL Load) { WallLoadUDLColl.Add(Load); }

        public void ClearUDLs()
        {
            // Only the distributed lists are cleared; point loads stay.
            LiveLoadUDLColl.Clear();
            DeadLoadUDLColl.Clear();
            RLWLoadUDLColl.Clear();
            RMLoadUDLColl.Clear();
            FLWLoadUDLColl.Clear();
            WallLoadUDLColl.Clear();
        }

        public void ClearPointLoads()
        {
            PointLoadWallColl.Clear();
            PointLoadRoofConcentratedColl.Clear();
            PointLoadFloorConcentratedColl.Clear();
        }

        public void ClearWallPointLoads()
        {
            PointLoadWallColl.Clear();
        }

        public bool IncludesRoofUDL()
        {
            // True only when some roof load width is above 0; roof mass entries alone do not
            // count.
            return RLWLoadUDLColl.Any(r => r.Value > 0);
        }

        /// <summary>The length covered by live loads, mm.</summary>
        public decimal LiveLoadLength()
        {
            // Lengths are added without merging overlaps: live loads 3000 and 2000 long that
            // overlap still give 5000.
            return LiveLoadUDLColl.Sum(l => l.Position == null ? 0 : l.Position.Length);
        }

        public decimal DeadLoadLength()
        {
            return DeadLoadUDLColl.Sum(l => l.Position == null ? 0 : l.Position.Length);
        }

        /// <summary>Sorts the walls from left to right.</summary>
        public void BubbleSortWallPointLoads()
        {
            // OrderBy is stable, so walls at the same position keep their order; the property gets
            // a new list, and a caller holding the old list keeps the old order.
            PointLoadWallColl = PointLoadWallColl.OrderBy(w => w.PositionFromLeft).ToList();
        }

        /// <summary>Names the point loads of each kind by their order from the left: W1, W2, R1, F1...</summary>
        public void RenumberPointLoads()
        {
            // The wall list itself is re-sorted before numbering; roof and floor lists are only
            // walked in sorted order, so they keep their stored order while their Text follows
            // position, e.g. roof loads stored at 3000 then 1000 become R2 then R1.
            BubbleSortWallPointLoads();
            int i = 1;
            foreach (var w in PointLoadWallColl)
            {
                w.Text = "W" + i++;
            }
            i = 1;
            foreach (var r in PointLoadRoofConcentratedColl.OrderBy(r => r.PositionFromLeft))
            {
                r.Text = "R" + i++;
            }
            i = 1;
            foreach (var f in PointLoadFloorConcentratedColl.OrderBy(f => f.PositionFromLeft))
            {
                f.Text = "F" + i++;
            }
        }

        /// <summary>Places each point load on the span it falls in.</summary>
        public void FinishPointLoad(calsavikCS_SpanSupportCollection SpanSupports)
        {
            // With no span collection, every SpanNo keeps its old value.
            if (SpanSupports == null)
            {
                return;
            }
            foreach (calsavikPointLoad p in PointLoadColl)
            {
                // PointLoadColl holds the stored objects, so this sets SpanNo on the loads in each
                // list.
                p.SpanNo = SpanSupports.GetSpanAtPos(p.PositionFromLeft);
            }
        }

        /// <summary>
        /// Fits the loads to a member of a new length: loads starting past the end are removed
        /// (their descriptions are returned) and loads running past it are cut at the end.
        /// </summary>
        public List<string> ChangeBeamLength(calsavikCS_SpanSupportCollection SpanSupports, calsavikEnumCountry Country, calsavikEnumSystem System)
        {
            var removed = new List<string>();
            // SpanSupports is used without a null check here, unlike in FinishPointLoad; the new
            // length covers spans and supports together.
            decimal len = SpanSupports.TotalLengthSpansAndSupports;
            // The name starts each removed entry's text, e.g. "Dead load " followed by the
            // position's text.
            FitUDLs(LiveLoadUDLColl, len, "Live load", removed);
            FitUDLs(DeadLoadUDLColl, len, "Dead load", removed);
            FitUDLs(RLWLoadUDLColl, len, "Roof load", removed);
            FitUDLs(RMLoadUDLColl, len, "Roof mass", removed);
            FitUDLs(FLWLoadUDLColl, len, "Floor load", removed);
            FitUDLs(WallLoadUDLColl, len, "Wall load", removed);
            FitPoints(PointLoadWallColl, len, removed);
            FitPoints(PointLoadRoofConcentratedColl, len, removed);
            FitPoints(PointLoadFloorConcentratedColl, len, removed);
            // Span numbers are set again after trimming, as the spans may have moved with the
            // length.
            FinishPointLoad(SpanSupports);
            return removed;
        }

        private static void FitUDLs<T>(List<T> List, decimal Length, string Name, List<string> Removed) where T : calsavikLoadUDLBase
        {
            // Walks a copy made by ToList, so removing from List inside the loop does not break
            // the enumeration.
            foreach (T u in List.ToList())
            {
                // Loads without a position are never removed or cut.
                if (u.Position == null)
                {
                    continue;
                }
                // With Length 6000, a load starting at 6000 or beyond is removed, while one
                // starting at 5000 with RightPosition 7000 is cut to start 5000, length 1000.
                if (u.StartPosition >= Length)
                {
                    List.Remove(u);
                    Removed.Add(Name + " " + u.Position.ToString());
                }
                else if (u.RightPosition > Length)
                {
                    // The load's Position is replaced by a new object, not edited.
                    u.Position = new calsavikCS_Position(u.StartPosition, Length - u.StartPosition);
                }
            }
        }

        private static void FitPoints<T>(List<T> List, decimal Length, List<string> Removed) where T : calsavikPointLoad
        {
            foreach (T p in List.ToList())
            {
                // Strict comparison: a point load exactly at the new end stays, unlike a UDL
                // starting there.
                if (p.PositionFromLeft > Length)
                {
                    List.Remove(p);
                    // Text is null until RenumberPointLoads has run; "Point load" is written then.
                    Removed.Add((p.Text ?? "Point load") + " at " + p.PositionFromLeft.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Splits the member into segments at every UDL end (and every end of the UDLs of
        /// ImageLoads), each with the sum of the UDLs acting over it.
        /// </summary>
        public List<calsavikCombinedLoads> BreakUpLoads(calsavikEnumCountry Country, calsavikAllLoads ImageLoads)
        {
            // SortedSet drops duplicate cut points and keeps them ascending; ImageLoads only adds
            // cuts, its values are never added to the segments.
            var cuts = new SortedSet<decimal>();
            foreach (calsavikLoadUDLBase u in AllUDLs().Concat(ImageLoads == null ? Enumerable.Empty<calsavikLoadUDLBase>() : ImageLoads.AllUDLs()))
            {
                if (u.Position == null)
                {
                    continue;
                }
                cuts.Add(u.StartPosition);
                cuts.Add(u.RightPosition);
            }
            var result = new List<calsavikCombinedLoads>();
            decimal[] c = cuts.ToArray();
            // n cut points give n-1 segments; with no positioned UDLs there are no cuts and the
            // result is empty.
            for (int i = 0; i + 1 < c.Length; i++)
            {
                // Each segment is tested at its midpoint. E.g. loads over 0-3000 and 2000-5000
                // give cuts 0, 2000, 3000, 5000; the segment 2000-3000, tested at 2500, gets both.
                decimal mid = (c[i] + c[i + 1]) / 2m;
                var seg = new calsavikCombinedLoads(new calsavikCS_Position(c[i], c[i + 1] - c[i]));
                // Dead load, roof and floor load widths and wall loads add up where they overlap.
                seg.DeadLoad = DeadLoadUDLColl.Where(u => Covers(u, mid)).Sum(u => u.Value);
                seg.RLW = RLWLoadUDLColl.Where(u => Covers(u, mid)).Sum(u => u.Value);
                // Roof mass takes the largest covering value, not a sum; DefaultIfEmpty gives 0
                // when none covers.
                seg.RM = RMLoadUDLColl.Where(u => Covers(u, mid)).Select(u => u.Value).DefaultIfEmpty(0).Max();
                seg.FLW = FLWLoadUDLColl.Where(u => Covers(u, mid)).Sum(u => u.Value);
                seg.WallLoad = WallLoadUDLColl.Where(u => Covers(u, mid)).Sum(u => u.Value);
                // Only the covering live load with the largest UDL counts; on a tie the first in
                // list order wins, as OrderByDescending is stable.
                var ll = LiveLoadUDLColl.Where(u => Covers(u, mid) && u.Value != null).OrderByDescending(u => u.Value.UDL).FirstOrDefault();
                seg.LiveLoadId = ll == null ? "" : ll.Value.Id();
                // Segments carrying only roof mass, or nothing (gaps between loads, or pieces cut
                // only by ImageLoads), are left out, so the result can have gaps.
                if (seg.DeadLoad > 0 || seg.RLW > 0 || seg.FLW > 0 || seg.WallLoad > 0 || ll != null)
                {
                    result.Add(seg);
                }
            }
            return result;
        }

        private static bool Covers(calsavikLoadUDLBase u, decimal x)
        {
            // Both ends are inclusive; a load with a null position covers nothing.
            return u.Position != null && x >= u.StartPosition && x <= u.RightPosition;
        }

        internal IEnumerable<calsavikLoadUDLBase> AllUDLs()
        {
            // BreakUpLoads uses this only for cut points, so the order of the kinds does not
            // matter there.
            return LiveLoadUDLColl.Cast<calsavikLoadUDLBase>().Concat(DeadLoadUDLColl).Concat(RLWLoadUDLColl).Concat(RMLoadUDLColl).Concat(FLWLoadUDLColl).Concat(WallLoadUDLColl);
        }

        private static string Join(IEnumerable<string> Items)
        {
            return string.Join(";", Items);
        }

        /// <summary>
        /// Each of these gives an empty string for an empty list.
        /// </summary>
        public string GetLiveLoadString() { return Join(LiveLoadUDLColl.Select(u => u.SavedText())); }
        public string GetDeadLoadString() { return Join(DeadLoadUDLColl.Select(u => u.SavedText())); }
        public string GetFLWString() { return Join(FLWLoadUDLColl.Select(u => u.SavedText())); }
        /// <summary>
        /// Writes the wall point loads; wall UDLs have no Get method and are joined straight into
        /// MatchString.
        /// </summary>
        public string GetWallString() { return Join(PointLoadWallColl.Select(u => u.SavedText())); }
        public string GetRoofConcentratedString() { return Join(PointLoadRoofConcentratedColl.Select(u => u.SavedText())); }
        public string GetFloorConcentratedString() { return Join(PointLoadFloorConcentratedColl.Select(u => u.SavedText())); }

        /// <summary>Roof load widths and masses: "start,length,RLW" entries, then "|", then the roof mass entries.</summary>
        public string GetRoofLoadString()
        {
            // RLW and roof mass entries share the "start,length,value" layout, so only the '|'
            // tells them apart; one RLW of 1.2 over 0-6000 and no mass gives "0,6000,1.2|".
            return Join(RLWLoadUDLColl.Select(u => u.SavedText())) + "|" + Join(RMLoadUDLColl.Select(u => u.SavedText()));
        }

        /// <summary>A key that is equal for two members with the same loads.</summary>
        public string MatchString()
        {
            // The eight parts keep a fixed order, and an empty kind still leaves its separator;
            // nothing is sorted here, so equal keys need the same loads in the same list order.
            // Fields missing from a SavedText never change the key.
            return string.Join("þ", GetLiveLoadString(), GetDeadLoadString(), GetFLWString(), GetRoofLoadString(), Join(WallLoadUDLColl.Select(u => u.SavedText())),
                GetWallString(), GetRoofConcentratedString(), GetFloorConcentratedString());
        }

        public calsavikAllLoads Clone()
        {
            // Each list is rebuilt with new load objects and cloned positions, so editing the
            // clone leaves this instance unchanged.
            var c = new calsavikAllLoads();
            c.LiveLoadUDLColl = LiveLoadUDLColl.Select(u => new calsavikLiveLoadUDL(u)).ToList();
            c.DeadLoadUDLColl = DeadLoadUDLColl.Select(u => new calsavikDeadLoadUDL(u)).ToList();
            c.RLWLoadUDLColl = RLWLoadUDLColl.Select(u => new calsavikRLWLoadUDL(u.Position?.Clone(), u.Value)).ToList();
            c.RMLoadUDLColl = RMLoadUDLColl.Select(u => new calsavikRMLoadUDL(u.Position?.Clone(), u.Value)).ToList();
            c.FLWLoadUDLColl = FLWLoadUDLColl.Select(u => new calsavikFLWLoadUDL(u)).ToList();
            // Value is set after construction, so a stored Value that differs from
            // TheWall.WallLoad is kept.
            c.WallLoadUDLColl = WallLoadUDLColl.Select(u => new calsavikWallLoadUDL(u.Position?.Clone(), u.TheWall == null ? null : new calsavikCS_WallParameters(u.TheWall)) { Value = u.Value }).ToList();
            c.PointLoadWallColl = PointLoadWallColl.Select(p => p.Clone()).ToList();
            c.PointLoadRoofConcentratedColl = PointLoadRoofConcentratedColl.Select(p => p.Clone()).ToList();
            c.PointLoadFloorConcentratedColl = PointLoadFloorConcentratedColl.Select(p => p.Clone()).ToList();
            return c;
        }
    }
}

namespace solsaFen.Matrix
{
    /// <summary>One segment of the member with the UDLs acting over it combined.</summary>
    public class calsavikCombinedLoads
    {
        public calsavikCombinedLoads()
        {
        }

        public calsavikCombinedLoads(calsavikCS_Position Position)
        {
            this.Position = Position;
        }

        public calsavikCS_Position Position { get; set; }
        /// <summary>Superimposed dead load, kg/m².</summary>
        public double DeadLoad { get; set; }
        /// <summary>Id of the largest live load over the segment ("" for none).</summary>
        public string LiveLoadId { get; set; }
        /// <summary>
        /// Sum of the roof load widths over the segment.
        /// </summary>
        public double RLW { get; set; }
        /// <summary>
        /// Largest roof mass over the segment, not a sum.
        /// </summary>
        public double RM { get; set; }
        /// <summary>
        /// Sum of the floor load widths over the segment.
        /// </summary>
        public double FLW { get; set; }
        /// <summary>
        /// Sum of the wall UDL values over the segment.
        /// </summary>
        public double WallLoad { get; set; }
    }
}
