/*
 * Defines the element kinds a design certificate is made of and how each renders as HTML. Each
 * element reports its kind through ElementType and returns its markup through Html. Headings,
 * pairs and image names are HTML-encoded through Enc, while paragraphs and text cells pass their
 * text through as given. A table holds rows of elements and renders each cell through that
 * element's own Html, so a cell may be any element kind. Image bytes are embedded as PNG data
 * URIs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace solsaFen.Members
{
    /// <summary>
    /// Each element class returns one of these from ElementType, so consumers can switch on the
    /// kind without type tests.
    /// </summary>
    public enum CALSAVIKEnumDCElementType
    {
        Header = 0,
        Header1,
        Header2,
        Paragraph,
        Text,
        TitleValuePair,
        Table,
        Image,
        Base64Image,
        Line
    }

    /// <summary>
    /// Hidden adds the "noborder" class to the rendered table, and Visible adds no class.
    /// </summary>
    public enum CALSAVIKEnumDCBorders
    {
        Visible = 0,
        Hidden
    }

    /// <summary>One element of a design certificate; each kind also gives its HTML.</summary>
    public abstract class calsavikCS_DCElement
    {
        public abstract CALSAVIKEnumDCElementType ElementType { get; }
        public abstract string Html();

        protected static string Enc(string Text)
        {
            // Null text becomes an empty string before encoding. Characters such as < and & are
            // then escaped, so the text cannot open tags.
            return WebUtility.HtmlEncode(Text ?? "");
        }
    }

    /// <summary>The page header with the two logos of the country's certificate.</summary>
    public class calsavikCS_DCElementHeader : calsavikCS_DCElement
    {
        public calsavikCS_DCElementHeader(calsavikEnumCountry Country)
        {
            this.Country = Country;
        }

        public calsavikEnumCountry Country { get; private set; }
        public override CALSAVIKEnumDCElementType ElementType { get { return CALSAVIKEnumDCElementType.Header; } }

        /// <summary>
        /// Renders a two-cell full-width table with the logo on the left and the image
        /// right-aligned.
        /// </summary>
        public string Header(byte[] Logo, byte[] Image)
        {
            var sb = new StringBuilder("<table class=\"w100\"><tr>");
            sb.Append("<td class=\"w50\">").Append(Img(Logo)).Append("</td>");
            sb.Append("<td class=\"w50\" style=\"text-align:right\">").Append(Img(Image)).Append("</td>");
            return sb.Append("</tr></table>").ToString();
        }

        private static string Img(byte[] Bytes)
        {
            // Null or empty bytes give an empty cell rather than an img tag.
            return Bytes == null || Bytes.Length == 0 ? "" : "<img src=\"data:image/png;base64," + Convert.ToBase64String(Bytes) + "\"/>";
        }

        public override string Html()
        {
            // No images are passed here, so this yields the table with both cells empty. Logos
            // appear only through a direct call to Header.
            return Header(null, null);
        }
    }

    public class calsavikCS_DCElementHeader1 : calsavikCS_DCElement
    {
        public calsavikCS_DCElementHeader1(string Text) { this.Text = Text; }
        public string Text { get; private set; }
        public override CALSAVIKEnumDCElementType ElementType { get { return CALSAVIKEnumDCElementType.Header1; } }
        public override string Html() { return "<h1>" + Enc(Text) + "</h1>"; }
    }

    public class calsavikCS_DCElementHeader2 : calsavikCS_DCElement
    {
        public calsavikCS_DCElementHeader2(string Text) { this.Text = Text; }
        public string Text { get; private set; }
        public override CALSAVIKEnumDCElementType ElementType { get { return CALSAVIKEnumDCElementType.Header2; } }
        public override string Html() { return "<h2>" + Enc(Text) + "</h2>"; }
    }

    /// <summary>A paragraph; PDFText is its text as given (it may hold simple markup).</summary>
    public class calsavikCS_DCElementParagraph : calsavikCS_DCElement
    {
        public calsavikCS_DCElementParagraph(string Text) { PDFText = Text; }
        public string PDFText { get; private set; }
        public override CALSAVIKEnumDCElementType ElementType { get { return CALSAVIKEnumDCElementType.Paragraph; } }
        /// <summary>
        /// PDFText is not encoded, so any markup in the text reaches the HTML as written.
        /// </summary>
        public override string Html() { return "<p>" + PDFText + "</p>"; }
    }

    public class calsavikCS_DCElementText : calsavikCS_DCElement
    {
        public calsavikCS_DCElementText(string Text) { PDFText = Text; }
        public string PDFText { get; private set; }
        public override CALSAVIKEnumDCElementType ElementType { get { return CALSAVIKEnumDCElementType.Text; } }
        /// <summary>
        /// The text goes out raw, and null gives an empty string. Table rows built from strings use
        /// this element for their cells.
        /// </summary>
        public override string Html() { return PDFText ?? ""; }
    }

    public class calsavikCS_DCElementTitleValuePair : calsavikCS_DCElement
    {
        /// <summary>
        /// The member name is written as the CSS class of the paragraph, for example
        /// class="left_moreleft". Bulleted is instead rendered as a list item.
        /// </summary>
        public enum calsavikEnumIndent
        {
            left = 0,
            left_moreleft,
            center,
            right,
            bulleted
        }

        public calsavikCS_DCElementTitleValuePair(string Title, string Value, calsavikEnumIndent Indent = calsavikEnumIndent.left)
        {
            this.Title = Title;
            this.Value = Value;
            this.Indent = Indent;
        }

        public string Title { get; private set; }
        public string Value { get; private set; }
        public calsavikEnumIndent Indent { get; private set; }
        public override CALSAVIKEnumDCElementType ElementType { get { return CALSAVIKEnumDCElementType.TitleValuePair; } }

        public override string Html()
        {
            if (Indent == calsavikEnumIndent.bulleted)
            {
                // Each bulleted pair becomes its own one-item list, with the title not bold. An
                // empty title leaves a leading space before the value.
                return "<ul><li>" + Enc(Title) + " " + Enc(Value) + "</li></ul>";
            }
            return "<p class=\"" + Indent + "\"><b>" + Enc(Title) + "</b> " + Enc(Value) + "</p>";
        }
    }

    /// <summary>An image the app looks up by name.</summary>
    public class calsavikCS_DCElementImage : calsavikCS_DCElement
    {
        public enum enumOrientation
        {
            Horizontal = 0,
            Vertical
        }

        public calsavikCS_DCElementImage(string ImageName, enumOrientation Orientation)
        {
            this.ImageName = ImageName;
            this.Orientation = Orientation;
        }

        public string ImageName { get; private set; }
        public enumOrientation Orientation { get; private set; }
        public override CALSAVIKEnumDCElementType ElementType { get { return CALSAVIKEnumDCElementType.Image; } }
        /// <summary>
        /// The name is HTML-encoded into the src attribute, so it must be a path or URL the page
        /// can resolve.
        /// </summary>
        public override string Html() { return "<img src=\"" + Enc(ImageName) + "\"/>"; }
    }

    /// <summary>An image carried in the certificate itself (e.g. a drawing of the member).</summary>
    public class calsavikCS_DCElementBase64Image : calsavikCS_DCElement
    {
        private readonly byte[] mBytes;

        public calsavikCS_DCElementBase64Image(byte[] Bytes)
        {
            // Null bytes become an empty array, so ImageBytes never returns null and the Base64
            // conversion always has input.
            mBytes = Bytes ?? new byte[0];
        }

        public override CALSAVIKEnumDCElementType ElementType { get { return CALSAVIKEnumDCElementType.Base64Image; } }

        public byte[] ImageBytes()
        {
            return mBytes;
        }

        /// <summary>
        /// Width is written as the img width attribute, and Html always uses 600.
        /// </summary>
        public string Base64Image(int Width)
        {
            return "<img width=\"" + Width + "\" src=\"data:image/png;base64," + Convert.ToBase64String(mBytes) + "\"/>";
        }

        public override string Html() { return Base64Image(600); }
    }

    public class calsavikCS_DCElementLine : calsavikCS_DCElement
    {
        public string Line { get { return "<hr/>"; } }
        public override CALSAVIKEnumDCElementType ElementType { get { return CALSAVIKEnumDCElementType.Line; } }
        public override string Html() { return Line; }
    }

    /// <summary>
    /// A table row. AlternateColumnDef gives a cell's own definition (e.g. "colspan=2") and
    /// Alternate_td_or_th makes a single cell a heading ("th").
    /// </summary>
    public class calsavikCS_DCElementTableRow
    {
        private readonly List<calsavikCS_DCElement> mCells;

        /// <summary>
        /// The arrays of cell overrides are sized to the cell count and start with every entry
        /// null. A null entry means no override.
        /// </summary>
        public calsavikCS_DCElementTableRow(bool IsHeader, params calsavikCS_DCElement[] Cells)
        {
            this.IsHeader = IsHeader;
            mCells = Cells.ToList();
            AlternateColumnDef = new string[mCells.Count];
            Alternate_td_or_th = new string[mCells.Count];
        }

        /// <summary>A row of text cells.</summary>
        public calsavikCS_DCElementTableRow(bool IsHeader, params string[] Cells) : this(IsHeader, Cells.Select(c => (calsavikCS_DCElement)new calsavikCS_DCElementText(c)).ToArray())
        {
        }

        public bool IsHeader { get; private set; }
        /// <summary>
        /// Either array can be replaced with one of another length, because TableString checks each
        /// index against the array's own length.
        /// </summary>
        public string[] AlternateColumnDef { get; set; }
        public string[] Alternate_td_or_th { get; set; }
        public int CellCount { get { return mCells.Count; } }

        public calsavikCS_DCElement Cell(int Index)
        {
            // An index out of range returns null, which TableString renders as an empty cell.
            return Index >= 0 && Index < mCells.Count ? mCells[Index] : null;
        }
    }

    /// <summary>A table: TableWidth is a percentage of the page, ColumnClasses width classes such as "w25".</summary>
    public class calsavikCS_DCElementTable : calsavikCS_DCElement
    {
        /// <summary>
        /// A null ColumnClasses array becomes empty, and a null alignment array becomes left for
        /// every column.
        /// </summary>
        public calsavikCS_DCElementTable(int ColumnCount, int TableWidth, string[] ColumnClasses, calsavikEnumAlignment[] ColumnAlignment, CALSAVIKEnumDCBorders Borders)
        {
            this.ColumnCount = ColumnCount;
            this.TableWidth = TableWidth;
            this.ColumnClasses = ColumnClasses ?? new string[0];
            this.ColumnAlignment = ColumnAlignment ?? Enumerable.Repeat(calsavikEnumAlignment.left, ColumnCount).ToArray();
            this.Borders = Borders;
            Rows = new List<calsavikCS_DCElementTableRow>();
        }

        public int ColumnCount { get; private set; }
        public int TableWidth { get; private set; }
        public string[] ColumnClasses { get; private set; }
        public calsavikEnumAlignment[] ColumnAlignment { get; private set; }
        public CALSAVIKEnumDCBorders Borders { get; private set; }
        public List<calsavikCS_DCElementTableRow> Rows { get; private set; }
        public override CALSAVIKEnumDCElementType ElementType { get { return CALSAVIKEnumDCElementType.Table; } }

        public string TableString()
        {
            var sb = new StringBuilder();
            // TableWidth is written as a percentage of the page width.
            sb.Append("<table style=\"width:").Append(TableWidth).Append("%\"").Append(Borders == CALSAVIKEnumDCBorders.Hidden ? " class=\"noborder\"" : "").Append(">");
            foreach (calsavikCS_DCElementTableRow r in Rows)
            {
                sb.Append("<tr>");
                // The loop runs over ColumnCount, not the row's cells. For example, with 3 columns
                // a 2-cell row gets an empty third cell, and cells beyond the third are not
                // written.
                for (int i = 0; i < ColumnCount; i++)
                {
                    calsavikCS_DCElement c = r.Cell(i);
                    // A header row makes every cell a th. Otherwise an entry of "th" in
                    // Alternate_td_or_th, after trimming, makes just that cell a th.
                    string tag = r.IsHeader || (i < r.Alternate_td_or_th.Length && r.Alternate_td_or_th[i]?.Trim() == "th") ? "th" : "td";
                    // A cell's own definition replaces the column class. For example, "colspan=2"
                    // gives `<td colspan=2 align="left">` with no class attribute.
                    string def = i < r.AlternateColumnDef.Length && !string.IsNullOrEmpty(r.AlternateColumnDef[i]) ? " " + r.AlternateColumnDef[i]
                        : (i < ColumnClasses.Length ? " class=\"" + ColumnClasses[i] + "\"" : "");
                    // The alignment enum name is written as the align value, and columns beyond
                    // the alignment array default to left.
                    sb.Append("<").Append(tag).Append(def).Append(" align=\"").Append(i < ColumnAlignment.Length ? ColumnAlignment[i] : calsavikEnumAlignment.left).Append("\">");
                    // Each cell renders through its element's own Html, so a text cell passes raw
                    // and a pair cell is encoded.
                    sb.Append(c == null ? "" : c.Html()).Append("</").Append(tag).Append(">");
                }
                sb.Append("</tr>");
            }
            return sb.Append("</table>").ToString();
        }

        public override string Html() { return TableString(); }
    }
}
