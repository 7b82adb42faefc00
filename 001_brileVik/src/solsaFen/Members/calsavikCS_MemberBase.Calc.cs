/*
 * Renders one member as certificate elements. It writes a heading, the member's size and its
 * visible design inputs with their drawings. Snow follows, then the capacity and rigidity ratios
 * taken from whichever results type the member holds, then the results' serviceability and
 * reaction tables. Calculator members add their web hole cases, and the notes come last as
 * bulleted pairs. The job's certificate supplies the member number and may strip those bulleted
 * notes afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace solsaFen.Members
{
    public abstract partial class calsavikCS_MemberBase
    {
        /// <summary>Design inputs the certificate leaves out: they steer the calculators only.</summary>
        private static readonly string[] HiddenInputs = { "SUFFIX", "SCREEN", "MEMBER", "PRODUCT", "PRODUCT_CMB", "SECTION_CMB", "NUM_SECTIONS" };

        /// <summary>The certificate elements of this member alone.</summary>
        public List<calsavikCS_DCElement> GenerateMemberOnlyDesignCert(int MemberNo, calsavikCS_SnowLoad SnowLoad)
        {
            // This shorter overload passes METRIC as the unit system.
            return GenerateMemberOnlyDesignCert(MemberNo, SnowLoad, calsavikEnumSystem.METRIC);
        }

        /// <summary>
        /// Heading, member size, design inputs (with their drawings), snow, the strength and
        /// rigidity ratios, the serviceability and reaction tables, web hole cases and the notes.
        /// </summary>
        public List<calsavikCS_DCElement> GenerateMemberOnlyDesignCert(int MemberNo, calsavikCS_SnowLoad SnowLoad, calsavikEnumSystem UnitSystem)
        {
            var list = new List<calsavikCS_DCElement>();
            // Trim removes the stray space when the code or description is missing. For example, a
            // null code with "Bearer" gives "Member 3: Bearer".
            list.Add(new calsavikCS_DCElementHeader2("Member " + MemberNo + ": " + ((MemberCode ?? "") + " " + (MemberDescription ?? "")).Trim()));
            var ps = ProductAndSection();
            if (ps != null)
            {
                list.Add(new calsavikCS_DCElementTitleValuePair("Member:", ps.ToStringPretty()));
            }
            foreach (var di in DesignInputs ?? new Engineering_Simple.calsavikColl_DesignInputs())
            {
                // An input is written only when both its name and value are non-empty and its name
                // is not in HiddenInputs, compared case-insensitively.
                if (!string.IsNullOrEmpty(di.FieldName) && !string.IsNullOrEmpty(di.FieldValue) && !HiddenInputs.Contains(di.FieldName, StringComparer.OrdinalIgnoreCase))
                {
                    var cf = di.CertFieldData;
                    string title = cf != null && !string.IsNullOrEmpty(cf.Caption) ? cf.Caption : di.FieldName;
                    // A caption from the cert field data replaces the raw field name. FormatValue
                    // puts the value in place of "[0]" in the format.
                    list.Add(new calsavikCS_DCElementTitleValuePair(title + ":", cf != null ? cf.FormatValue(di.FieldValue) : di.FieldValue));
                }
                // This loop sits outside the visibility test, so drawings of hidden or empty
                // inputs are still added. Null images and zero-length images are skipped.
                foreach (var img in di.Images ?? new List<calsavikCS_Image>())
                {
                    if (img?.ImageBytes != null && img.ImageBytes.Length > 0)
                    {
                        list.Add(new calsavikCS_DCElementBase64Image(img.ImageBytes));
                    }
                }
            }
            if (SnowLoad != null && SnowLoad.HasSnow)
            {
                list.Add(new calsavikCS_DCElementTitleValuePair("Snow:", SnowLoad.ToStringPretty()));
            }
            var results = ResultsBase();
            if (results != null)
            {
                double strength;
                double rigidity;
                if (results is calsavikCS_Results r)
                {
                    // The governing strength ratio is the smallest of the main span and the two
                    // overhang ratios.
                    strength = new[] { r.LowestStrengthRatio, r.LowestOH1StrengthRatio, r.LowestOH2StrengthRatio }.Min();
                    rigidity = (double)new[] { r.LowestRigidityRatio, r.LowestOH1RigRatio, r.LowestOH2RigRatio }.Min();
                }
                else
                {
                    // Any results that are not calsavikCS_Results are cast to the simple results
                    // type, so another type would throw InvalidCastException here.
                    var s = (Engineering_Simple.calsavikCS_SimpleCalcResults)results;
                    strength = s.CapacityRatio;
                    // Only positive rigidity ratios compete, and zero means no value. For example,
                    // Raw 1.4, OH1 0 and OH2 0.9 give 0.9. If none is positive, RigidityRatioRaw
                    // itself is used.
                    rigidity = new[] { s.RigidityRatioRaw, s.RigidityRatioOH1, s.RigidityRatioOH2 }.Where(x => x > 0).DefaultIfEmpty(s.RigidityRatioRaw).Min();
                }
                // The governing case is appended in brackets only when the results name one.
                list.Add(new calsavikCS_DCElementTitleValuePair("Capacity ratio:", Ratio(strength) + (string.IsNullOrEmpty(results.GoverningStrength) ? "" : " (" + results.GoverningStrength + ")")));
                list.Add(new calsavikCS_DCElementTitleValuePair("Rigidity ratio:", Ratio(rigidity) + (string.IsNullOrEmpty(results.GoverningRigidity) ? "" : " (" + results.GoverningRigidity + ")")));
                list.AddRange(results.GenerateServiceabilityTableWithStyle(false));
                list.AddRange(results.GenerateReactionTableWithStyle(ScreenId, false));
            }
            // Web hole cases exist only on calculator members. Each case adds a "Holes:" pair and
            // its drawing, and the hole notes paragraph follows once after all cases.
            if (this is calsavikCS_MemberCalculator mc && mc.WebPenetrationCases != null && mc.WebPenetrationCases.Count > 0)
            {
                foreach (var wc in mc.WebPenetrationCases)
                {
                    list.Add(new calsavikCS_DCElementTitleValuePair("Holes:", wc.Heading ?? ""));
                    if (wc.Image?.ImageBytes != null && wc.Image.ImageBytes.Length > 0)
                    {
                        list.Add(new calsavikCS_DCElementBase64Image(wc.Image.ImageBytes));
                    }
                }
                string holes = calsavikCS_GlobalProcedures.GetDCertString("HOLENOTES");
                if (!string.IsNullOrEmpty(holes))
                {
                    list.Add(new calsavikCS_DCElementParagraph(holes));
                }
            }
            if (results != null)
            {
                // Notes without short text are skipped, and a note without a caption gets an empty
                // title. The bulleted indent is what lets DesignCertificate filter notes out.
                foreach (var n in results.NotesRecursive().Where(n => !string.IsNullOrEmpty(n.ShortText)))
                {
                    list.Add(new calsavikCS_DCElementTitleValuePair(string.IsNullOrEmpty(n.Caption) ? "" : n.Caption + ":", n.ShortText, calsavikCS_DCElementTitleValuePair.calsavikEnumIndent.bulleted));
                }
            }
            return list;
        }

        /// <summary>
        /// Ratios of 99 or more print "n/a", and the rest print with two decimals in the invariant
        /// culture. For example, 0.847 gives "0.85" and 120 gives "n/a".
        /// </summary>
        private static string Ratio(double r)
        {
            return r >= 99 ? "n/a" : r.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
