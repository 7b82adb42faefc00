/*
 * Builds the whole project's design certificate as an ordered list of elements. It starts with the
 * title and project rows, then adds paragraphs looked up by key, then each member's own block from
 * GenerateMemberOnlyDesignCert, then the closing paragraphs and, when asked for New Zealand, a
 * producer statement. S fetches text by key, while Pair and Para drop blank values, so missing
 * fields and texts leave no empty rows. The country and the system decide which keys are read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace solsaFen.Members
{
    public partial class calsavikCS_Job
    {
        /// <summary>
        /// The certificate of the whole project: header, project and specifier, the standards,
        /// each member's elements (with its notes when IncludeNotes and PrintNotesInCertificate),
        /// references, the void clause and, for New Zealand when asked, the producer statement.
        /// ForPrint adds the page header.
        /// </summary>
        public List<calsavikCS_DCElement> DesignCertificate(bool ForPrint, bool IncludeNotes)
        {
            bool nz = ProjectCountry == calsavikEnumCountry.NewZealand;
            // DCF counts as commercial here as well, so both systems read the "_COMMERCIAL"
            // variants of the intro and standards texts.
            bool commercial = WhichSystem == calsavikEnumSystem.COMMERCIAL || WhichSystem == calsavikEnumSystem.DCF;
            var list = new List<calsavikCS_DCElement>();
            if (ForPrint)
            {
                list.Add(new calsavikCS_DCElementHeader(ProjectCountry));
            }
            // S turns an empty lookup into null, which is what lets the ?? fallback title apply.
            list.Add(new calsavikCS_DCElementHeader1(S("HEADER") ?? "Design Certificate"));
            Pair(list, "Project:", ProjectName);
            Pair(list, "Address:", FullProjectAddress());
            Pair(list, "For:", ProjectFor);
            Pair(list, "Reference:", ProjectReference);
            if (nz)
            {
                Pair(list, "Building authority:", BuildingAuthority);
            }
            Pair(list, "Wind:", ProjectWindClass?.Id);
            if (ProjectSnowClass != null && ProjectSnowClass.HasSnow)
            {
                Pair(list, "Snow:", ProjectSnowClass.ToStringPretty());
            }
            // Blank specifier parts are dropped before joining, so only the filled ones appear,
            // separated by ", ". When all four are blank, Pair skips the row.
            Pair(list, "Specifier:", string.Join(", ", new[] { SpecifierName, SpecifierBusiness, SpecifierEmail, SpecifierPhone }.Where(s => !string.IsNullOrWhiteSpace(s))));
            // With no stored certification date, today's date is written with the invariant
            // culture, as day, full month name and four-digit year.
            Pair(list, S("CERTIFICATEDATE") ?? "Certificate date:", string.IsNullOrEmpty(DIT7CertificationDate) ? DateTime.Now.ToString("d MMMM yyyy", CultureInfo.InvariantCulture) : DIT7CertificationDate);
            // The key is composed from the two flags. For example, New Zealand plus commercial
            // reads "INTRONZ_COMMERCIAL", while neither reads plain "INTRO".
            Para(list, S((nz ? "INTRONZ" : "INTRO") + (commercial ? "_COMMERCIAL" : "")));
            Para(list, S((nz ? "STANDARDSNZ" : "STANDARDS") + (commercial ? "_COMMERCIAL" : "")));
            // Members are numbered from 1 in list order, so reordering Members renumbers the
            // certificate.
            int no = 1;
            foreach (var m in Members ?? new List<calsavikCS_MemberBase>())
            {
                // A line goes before each member's block, and the line added after the loop closes
                // the last one.
                list.Add(new calsavikCS_DCElementLine());
                var elements = m.GenerateMemberOnlyDesignCert(no++, ProjectSnowClass);
                if (!(IncludeNotes && PrintNotesInCertificate))
                {
                    // Member notes arrive as bulleted pairs, so removing every bulleted pair
                    // removes the notes. They stay only when both IncludeNotes and
                    // PrintNotesInCertificate are true.
                    elements = elements.Where(e => !(e is calsavikCS_DCElementTitleValuePair p && p.Indent == calsavikCS_DCElementTitleValuePair.calsavikEnumIndent.bulleted)).ToList();
                }
                list.AddRange(elements);
            }
            list.Add(new calsavikCS_DCElementLine());
            Para(list, S("REFERENCES1"));
            Para(list, S("REFERENCES2"));
            Para(list, S("CERTVOID"));
            if (nz && PrintProducerStatement)
            {
                list.Add(new calsavikCS_DCElementHeader2(S("PS1_1") ?? "Producer statement"));
                Para(list, S("PS1_2"));
                Para(list, S("PS1_3"));
                Pair(list, S("PS1_SIGNED") ?? "Signed:", SpecifierName);
            }
            return list;
        }

        /// <summary>
        /// Empty strings become null, so callers can use ?? defaults and Para skips the text.
        /// </summary>
        private static string S(string key)
        {
            string s = calsavikCS_GlobalProcedures.GetDCertString(key);
            return string.IsNullOrEmpty(s) ? null : s;
        }

        /// <summary>
        /// A blank or whitespace value drops the whole row, title included.
        /// </summary>
        private static void Pair(List<calsavikCS_DCElement> list, string title, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                list.Add(new calsavikCS_DCElementTitleValuePair(title, value));
            }
        }

        /// <summary>
        /// Unlike Pair, this tests only for null or empty, so whitespace-only text still becomes a
        /// paragraph.
        /// </summary>
        private static void Para(List<calsavikCS_DCElement> list, string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                list.Add(new calsavikCS_DCElementParagraph(text));
            }
        }
    }
}
