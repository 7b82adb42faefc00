/*
 * Builds report blocks from the results of a member analysis: a serviceability table, a reaction
 * table with the bearing each support needs, and a text verdict on a bracket. Each report is a
 * list of calsavikCS_DCElement items. With WithStyle it also gets a heading and country-specific
 * notes from the design-certificate strings. The concrete results types expose their data under
 * different names, so the private helpers use type tests to find the product, the reactions and
 * the load cases. Missing data falls back to Australia, null reactions or the code's permanent k1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using solsaFen.Engineering_Simple;
using solsaFen.Members;
using solsaFen.Results;

namespace solsaFen
{
    public abstract partial class calsavikCS_ResultsBase
    {
        public List<calsavikCS_DCElement> GenerateServiceabilityTableWithStyle(bool WithStyle)
        {
            // Same table with UnitWall 0.
            return GenerateServiceabilityTableWithStyle(WithStyle, 0);
        }

        /// <summary>The deflections checked (one row per span or cantilever and term) with their limits; WithStyle adds the heading and notes.</summary>
        public List<calsavikCS_DCElement> GenerateServiceabilityTableWithStyle(bool WithStyle, int UnitWall)
        {
            var list = new List<calsavikCS_DCElement>();
            // For New Zealand, the note keys get an "NZ" suffix.
            bool nz = Country() == calsavikEnumCountry.NewZealand;
            if (WithStyle)
            {
                list.Add(new calsavikCS_DCElementHeader2("Serviceability"));
            }
            // Five equal columns: text left-aligned, numbers right-aligned.
            var t = new calsavikCS_DCElementTable(5, 100, new[] { "w25", "w25", "w25", "w25", "w25" },
                new[] { calsavikEnumAlignment.left, calsavikEnumAlignment.left, calsavikEnumAlignment.right, calsavikEnumAlignment.right, calsavikEnumAlignment.right }, CALSAVIKEnumDCBorders.Visible);
            t.Rows.Add(new calsavikCS_DCElementTableRow(true, "Location", "Case", "Deflection (mm)", "Limit (mm)", "Ratio"));
            foreach (var r in ServiceabilityRows)
            {
                // The ratio is limit over |deflection|, capped at 99, and a zero deflection shows
                // 99. For example, a limit of 12.0 and a deflection of -4.8 give 12.0 / 4.8 =
                // 2.50.
                double ratio = Math.Abs(r.Actual) < 1e-9 ? 99 : Math.Min(99, r.Limit / Math.Abs(r.Actual));
                t.Rows.Add(new calsavikCS_DCElementTableRow(false, r.Location, r.Case, Num(Math.Abs(r.Actual), "0.0"), Num(r.Limit, "0.0"), Num(ratio, "0.00")));
            }
            list.Add(t);
            if (WithStyle)
            {
                // A note missing from the tables (null or empty) is left out rather than printed
                // blank.
                foreach (string key in new[] { "SERVICEABILITY1", "SERVICEABILITY3" })
                {
                    string text = calsavikCS_GlobalProcedures.GetDCertString(key + (nz ? "NZ" : ""));
                    if (!string.IsNullOrEmpty(text))
                    {
                        list.Add(new calsavikCS_DCElementParagraph(text));
                    }
                }
            }
            return list;
        }

        /// <summary>Unfactored reactions of each action at each support and the bearing each support needs.</summary>
        public List<calsavikCS_DCElement> GenerateReactionTableWithStyle(calsavikEnumScreenNames Screen, bool WithStyle)
        {
            var list = new List<calsavikCS_DCElement>();
            bool nz = Country() == calsavikEnumCountry.NewZealand;
            if (WithStyle)
            {
                list.Add(new calsavikCS_DCElementHeader2("Reactions"));
            }
            // Action columns follow the order in which each action first appears in
            // ActionReactions.
            var actions = ActionReactions.Select(r => r.Action).Distinct().ToList();
            // One column for the support letter, one per action, and one for bearing.
            int cols = actions.Count + 2;
            var t = new calsavikCS_DCElementTable(cols, 100, Enumerable.Repeat("w25", cols).ToArray(),
                Enumerable.Range(0, cols).Select(i => i == 0 ? calsavikEnumAlignment.left : calsavikEnumAlignment.right).ToArray(), CALSAVIKEnumDCBorders.Visible);
            t.Rows.Add(new calsavikCS_DCElementTableRow(true, new[] { "Support" }.Concat(actions.Select(a => a + " (kN)")).Concat(new[] { "Bearing (mm)" }).ToArray()));
            var reactions = Reactions();
            // One row per support, in ascending order: support 1 shows as "A", support 2 as "B".
            foreach (int s in ActionReactions.Select(r => r.Support).Distinct().OrderBy(s => s))
            {
                var cells = new List<string> { ((char)('A' + s - 1)).ToString() };
                // Sums every row for this support and action; a pair with no rows shows 0.00.
                cells.AddRange(actions.Select(a => Num(ActionReactions.Where(r => r.Support == s && r.Action == a).Sum(r => r.Reaction), "0.00")));
                int ba = 0;
                int bb = 0;
                if (reactions != null)
                {
                    // GetBearing takes the largest bearing over the strength cases. With no
                    // reactions, both values stay 0.
                    reactions.GetBearing(s, ref ba, ref bb);
                }
                // ba of 9999 or more prints "not adequate". Otherwise ba 45 with bb 30 prints "45
                // (30 with stiffeners)", and bb 0 prints just "45".
                cells.Add(ba >= 9999 ? "not adequate" : bb > 0 ? ba + " (" + bb + " with stiffeners)" : ba.ToString());
                t.Rows.Add(new calsavikCS_DCElementTableRow(false, cells.ToArray()));
            }
            list.Add(t);
            if (WithStyle)
            {
                string text = calsavikCS_GlobalProcedures.GetDCertString(nz ? "REACTIONNZ" : "REACTION");
                if (!string.IsNullOrEmpty(text))
                {
                    list.Add(new calsavikCS_DCElementParagraph(text));
                }
            }
            return list;
        }

        /// <summary>
        /// Checks the bracket against the design reactions at support A (1), support B (2) or the
        /// larger of both (3): in every strength case k1 x the bracket capacity for the joint group
        /// and fastener must reach the reaction.
        /// </summary>
        public void VerifyBracket(calsavikCS_Bracket Bracket, calsavikEnumScreenNames Screen, int Support, calsavikEnumJointGroups JointGroup, calsavikEnumFastenerType Fastener, ref string Result)
        {
            var reactions = Reactions();
            if (Bracket == null || reactions == null || reactions.Count == 0)
            {
                Result = "No bracket or reactions to check";
                return;
            }
            var caps = Fastener == calsavikEnumFastenerType.Nail ? Bracket.NailCapacity : Bracket.ScrewCapacity;
            // Brings the joint group to the capacity-table key: a name already starting "JD" is
            // kept, and "J3" becomes "JD3".
            string jd = JointGroup.ToString().StartsWith("JD") ? JointGroup.ToString() : "JD" + JointGroup.ToString().Substring(1);
            double cap;
            // A missing capacity table or joint-group entry ends with a message, not an exception.
            if (caps == null || !caps.TryGetValue(jd, out cap))
            {
                Result = "Bracket " + Bracket.BracketID + " has no " + Fastener.ToString().ToLower() + " capacity for joint group " + JointGroup;
                return;
            }
            // Support 1 checks the first support and 2 checks support number reactions.Count. Any
            // other value checks both.
            var ends = Support == 1 ? new[] { 1 } : Support == 2 ? new[] { reactions.Count } : new[] { 1, reactions.Count };
            double worst = double.MaxValue;
            calsavikCS_LoadCaseReaction gov = null;
            foreach (int s in ends)
            {
                foreach (var r in reactions.GetLoadCaseSupportReactions(s))
                {
                    // Zero and negative (uplift) reactions are skipped; only downward reactions
                    // load the bracket.
                    if (r.Reaction <= 0)
                    {
                        continue;
                    }
                    // Ratio = k1 × capacity / reaction. For example, a capacity of 10 kN with k1
                    // 0.8 against a 5 kN reaction gives 1.6.
                    double ratio = r.Reaction <= 0 ? 99 : cap * K1(r) / r.Reaction;
                    // The lowest ratio governs, and gov keeps the reaction it came from for the
                    // message.
                    if (ratio < worst)
                    {
                        worst = ratio;
                        gov = r;
                    }
                }
            }
            if (gov == null)
            {
                Result = "Bracket " + Bracket.BracketID + ": no downward reaction to carry";
                return;
            }
            // The bracket is adequate when the worst ratio reaches 1.
            Result = "Bracket " + Bracket.BracketID + " (" + Bracket.Manufacturer + ", " + Fastener.ToString().ToLower() + "s, " + jd + "): capacity "
                + Num(cap * K1(gov), "0.00") + " kN for " + Num(gov.Reaction, "0.00") + " kN at support " + (char)('A' + gov.SuNo - 1) + " (" + gov.Description + ") - "
                + (worst >= 1 ? "adequate" : "NOT adequate");
        }

        private calsavikEnumCountry Country()
        {
            // Any other subclass, or a null ProductAndSection, gives Australia.
            var ps = this is calsavikCS_Results r ? r.ProductAndSection : (this as calsavikCS_SimpleCalcResults)?.ProductAndSection;
            return ps == null ? calsavikEnumCountry.Australia : ps.Country;
        }

        private calsavikCS_LoadCaseReactions Reactions()
        {
            // Null for any other subclass; callers check for null.
            return this is calsavikCS_Results r ? r.Reactions : (this as calsavikCS_SimpleCalcResults)?.SupportReactions;
        }

        private double K1(calsavikCS_LoadCaseReaction r)
        {
            var cases = (this as calsavikCS_Results)?.LoadCaseCollection ?? (this as calsavikCS_SimpleCalcResults)?.LoadCaseCollection;
            var lc = cases?.FirstOrDefault(c => c.Description == r.Description);
            // Uses the k1 of the load case whose description matches the reaction. With no match,
            // or no k1 above 0, it uses the code's permanent-duration k1 for the country.
            return lc != null && lc.K1 > 0 ? lc.K1 : Calc.calsavikTimberCode.K1(Country() == calsavikEnumCountry.NewZealand, Calc.calsavikDuration.Permanent);
        }

        private static string Num(double v, string f)
        {
            // Invariant culture keeps a decimal point in the report whatever the machine's locale.
            return v.ToString(f, CultureInfo.InvariantCulture);
        }
    }
}
