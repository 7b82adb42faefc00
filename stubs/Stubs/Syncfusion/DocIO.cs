// Stands in for Syncfusion.DocIO (+ .DLS): an in-memory Word document model, saved as a text-only .docx; DocIORenderer.cs turns it into PDF.
using System.IO.Compression;
using System.Net;
using System.Security;
using System.Text.RegularExpressions;
using Color = Syncfusion.Drawing.Color;

namespace Syncfusion.DocIO
{
    public enum FormatType
    {
        Docx,
        Word2010
    }

    public enum FieldType
    {
        FieldPage,
        FieldNumPages
    }
}

namespace Syncfusion.DocIO.DLS
{
    public enum HorizontalAlignment { Left, Center, Right }

    public enum VerticalAlignment { Top, Middle }

    public enum BorderStyle { None, Single, Cleared }

    public enum TableRowHeightType { AtLeast }

    public enum AutoShapeType { Line, HorizontalLine }

    public enum ShapeVerticalAlignment { Bottom }

    public enum ListType { Numbered }

    public enum FollowCharacterType { Space }

    public enum ListNumberAlignment { Left }

    public class WCharacterFormat
    {
        internal string mFontName;
        internal float? mFontSize;
        internal Color? mTextColor;
        internal bool? mBold;

        public string FontName { get => mFontName; set => mFontName = value; }

        public float FontSize { get => mFontSize ?? 10; set => mFontSize = value; }

        public string FontNameBidi { get; set; }

        public float FontSizeBidi { get; set; }

        public Color TextColor { get => mTextColor ?? Color.Black; set => mTextColor = value; }

        public bool Bold { get => mBold ?? false; set => mBold = value; }

        public bool BoldBidi { get; set; }
    }

    public interface IWParagraphStyle
    {
        WCharacterFormat CharacterFormat { get; }
    }

    public interface IWTextRange
    {
        WCharacterFormat CharacterFormat { get; }
    }

    public interface IWPicture
    {
        float HeightScale { get; set; }

        float WidthScale { get; set; }

        ShapeVerticalAlignment VerticalAlignment { get; set; }
    }

    public class WParagraphFormat
    {
        public HorizontalAlignment HorizontalAlignment { get; set; }

        public float AfterSpacing { get; set; }

        public float BeforeSpacing { get; set; }
    }

    public class WListLevel
    {
        public FollowCharacterType FollowCharacter { get; set; }

        public int StartAt { get; set; } = 1;

        public float TabSpaceAfter { get; set; }

        public ListNumberAlignment NumberAlignment { get; set; }

        public float TextPosition { get; set; } = 36;

        public WParagraphFormat ParagraphFormat { get; } = new WParagraphFormat();
    }

    public class ListStyle
    {
        public List<WListLevel> Levels { get; } = new List<WListLevel> { new WListLevel() };
    }

    public class WListFormat
    {
        readonly WordDocument mDocument;

        internal WListFormat(WordDocument document)
        {
            mDocument = document;
        }

        internal string StyleName { get; private set; }

        public bool RestartNumbering { get; set; }

        public void ApplyDefNumberedStyle()
        {
            ApplyStyle("");
        }

        public void ApplyStyle(string styleName)
        {
            StyleName = styleName;
            mDocument.mLastListStyle = styleName;
        }

        public void ContinueListNumbering()
        {
            StyleName ??= mDocument.mLastListStyle;
            RestartNumbering = false;
        }
    }

    // One piece of a paragraph: text, a picture, a line shape, a page field or a line break.
    internal sealed class WRun : IWTextRange, IWPicture
    {
        public string Text;
        public byte[] Picture;
        public bool Line;
        public bool LineBreak;
        public bool Subscript;
        public bool Superscript;
        public Syncfusion.DocIO.FieldType? Field;

        public WCharacterFormat CharacterFormat { get; } = new WCharacterFormat();

        public float HeightScale { get; set; } = 100;

        public float WidthScale { get; set; } = 100;

        public ShapeVerticalAlignment VerticalAlignment { get; set; }
    }

    public interface IWParagraph
    {
        WParagraphFormat ParagraphFormat { get; }

        WCharacterFormat BreakCharacterFormat { get; }

        WListFormat ListFormat { get; }

        IWTextRange AppendText(string text);

        IWPicture AppendPicture(byte[] imageBytes);

        void AppendShape(AutoShapeType type, float width, float height);

        void AppendField(string fieldName, Syncfusion.DocIO.FieldType fieldType);

        void AppendHTML(string html);

        void ApplyStyle(string styleName);
    }

    internal sealed class WParagraph : IWParagraph
    {
        internal readonly List<WRun> mRuns = new List<WRun>();

        public WParagraph(WordDocument document)
        {
            ListFormat = new WListFormat(document);
        }

        public string StyleName { get; private set; }

        public WParagraphFormat ParagraphFormat { get; } = new WParagraphFormat();

        public WCharacterFormat BreakCharacterFormat { get; } = new WCharacterFormat();

        public WListFormat ListFormat { get; }

        public IWTextRange AppendText(string text)
        {
            return Add(new WRun { Text = text });
        }

        /// <summary>
        /// The bytes are stored as given and are not read as an image here, so no size or format is
        /// taken from them.
        /// </summary>
        public IWPicture AppendPicture(byte[] imageBytes)
        {
            return Add(new WRun { Picture = imageBytes });
        }

        /// <summary>
        /// The type, width and height are ignored and every shape becomes the same line run, with
        /// nothing returned; Syncfusion adds a shape of the given type and size and returns it.
        /// </summary>
        public void AppendShape(AutoShapeType type, float width, float height)
        {
            Add(new WRun { Line = true });
        }

        /// <summary>
        /// The field name is ignored and nothing is returned; only the field type is kept on the
        /// run, whereas Syncfusion adds and returns a field object.
        /// </summary>
        public void AppendField(string fieldName, Syncfusion.DocIO.FieldType fieldType)
        {
            Add(new WRun { Field = fieldType });
        }

        // The HTML the app hands over: text with <sub>, <sup> and <br/>.
        public void AppendHTML(string html)
        {
            bool sub = false;
            bool sup = false;
            foreach (string part in Regex.Split(html ?? "", "(<[^>]+>)"))
            {
                string tag = part.ToLowerInvariant().Replace(" ", "");
                if (tag.StartsWith("<br"))
                {
                    Add(new WRun { LineBreak = true });
                }
                else if (tag == "<sub>" || tag == "</sub>")
                {
                    sub = tag == "<sub>";
                }
                else if (tag == "<sup>" || tag == "</sup>")
                {
                    sup = tag == "<sup>";
                }
                else if (part.Length > 0 && !part.StartsWith("<"))
                {
                    Add(new WRun { Text = WebUtility.HtmlDecode(part), Subscript = sub, Superscript = sup });
                }
            }
        }

        public void ApplyStyle(string styleName)
        {
            StyleName = styleName;
        }

        WRun Add(WRun run)
        {
            mRuns.Add(run);
            return run;
        }
    }

    public class WBorder
    {
        internal BorderStyle? mType;
        internal Color? mColor;

        public BorderStyle BorderType { get => mType ?? BorderStyle.Single; set => mType = value; }

        public Color Color { get => mColor ?? Color.Black; set => mColor = value; }
    }

    public class WBorders : WBorder
    {
        public WBorder Left { get; } = new WBorder();

        public WBorder Right { get; } = new WBorder();

        public WBorder Top { get; } = new WBorder();

        public WBorder Bottom { get; } = new WBorder();
    }

    public class RowFormat
    {
        public WBorders Borders { get; } = new WBorders();

        public bool IsBreakAcrossPages { get; set; } = true;

        internal Color? mBackColor;

        public Color BackColor { get => mBackColor ?? Color.White; set => mBackColor = value; }
    }

    public class CellFormat
    {
        public WBorder Borders { get; } = new WBorder();

        public VerticalAlignment VerticalAlignment { get; set; }
    }

    // Paragraphs and tables in order: a section's body, a header, a table cell.
    public class WTextBody
    {
        internal readonly WordDocument mDocument;
        internal readonly List<object> mBlocks = new List<object>();
        internal readonly Func<float> mWidth;

        internal WTextBody(WordDocument document, Func<float> width)
        {
            mDocument = document;
            mWidth = width;
        }

        public IWParagraph AddParagraph()
        {
            WParagraph p = new WParagraph(mDocument);
            mBlocks.Add(p);
            return p;
        }

        public IWTable AddTable()
        {
            WTable t = new WTable(mDocument, mWidth());
            mBlocks.Add(t);
            return t;
        }
    }

    public class WParagraphCollection
    {
        readonly WTextBody mBody;

        internal WParagraphCollection(WTextBody body)
        {
            mBody = body;
        }

        // Adding a paragraph the cell already holds leaves it where it is.
        public void Add(IWParagraph paragraph)
        {
            if (!mBody.mBlocks.Contains(paragraph))
            {
                mBody.mBlocks.Add(paragraph);
            }
        }
    }

    public class WTableCell : WTextBody
    {
        internal WTableCell(WordDocument document, float width) : base(document, () => width)
        {
            Width = width;
            Paragraphs = new WParagraphCollection(this);
        }

        public float Width { get; set; }

        public CellFormat CellFormat { get; } = new CellFormat();

        public WParagraphCollection Paragraphs { get; }
    }

    public class WTableRow
    {
        public List<WTableCell> Cells { get; } = new List<WTableCell>();

        public float Height { get; set; }

        public TableRowHeightType HeightType { get; set; }

        public RowFormat RowFormat { get; } = new RowFormat();
    }

    public interface IWTable
    {
        RowFormat TableFormat { get; }

        List<WTableRow> Rows { get; }

        float Width { get; }

        string Title { get; set; }

        void ResetCells(int rows, int columns);
    }

    internal sealed class WTable : IWTable
    {
        readonly WordDocument mDocument;

        public WTable(WordDocument document, float width)
        {
            mDocument = document;
            Width = width;
        }

        public RowFormat TableFormat { get; } = new RowFormat();

        public List<WTableRow> Rows { get; } = new List<WTableRow>();

        public float Width { get; }

        public string Title { get; set; }

        public void ResetCells(int rows, int columns)
        {
            Rows.Clear();
            for (int r = 0; r < rows; r++)
            {
                WTableRow row = new WTableRow();
                for (int c = 0; c < columns; c++)
                {
                    row.Cells.Add(new WTableCell(mDocument, Width / columns));
                }
                Rows.Add(row);
            }
        }
    }

    public class WPageMargins
    {
        public float Top { get; set; } = 72;

        public float Bottom { get; set; } = 72;

        public float Left { get; set; } = 72;

        public float Right { get; set; } = 72;
    }

    public class WPageSetup
    {
        internal const float PageWidth = 595;
        internal const float PageHeight = 842;

        public WPageMargins Margins { get; } = new WPageMargins();

        public float ClientWidth => PageWidth - Margins.Left - Margins.Right;
    }

    public class WHeadersFooters
    {
        internal WHeadersFooters(WTextBody header)
        {
            Header = header;
        }

        public WTextBody Header { get; }
    }

    public interface IWSection
    {
        WPageSetup PageSetup { get; }

        WHeadersFooters HeadersFooters { get; }

        IWParagraph AddParagraph();

        IWTable AddTable();
    }

    public class WSection : WTextBody, IWSection
    {
        internal WSection(WordDocument document) : this(document, new WPageSetup())
        {
        }

        WSection(WordDocument document, WPageSetup setup) : base(document, () => setup.ClientWidth)
        {
            PageSetup = setup;
            HeadersFooters = new WHeadersFooters(new WTextBody(document, () => setup.ClientWidth));
        }

        public WPageSetup PageSetup { get; }

        public WHeadersFooters HeadersFooters { get; }
    }

    internal sealed class WParagraphStyle : IWParagraphStyle
    {
        public WCharacterFormat CharacterFormat { get; } = new WCharacterFormat();
    }

    public class WordDocument : IDisposable
    {
        internal readonly Dictionary<string, WParagraphStyle> mStyles = new Dictionary<string, WParagraphStyle>();
        internal readonly Dictionary<string, ListStyle> mListStyles = new Dictionary<string, ListStyle> { [""] = new ListStyle() };
        internal string mLastListStyle;

        public List<WSection> Sections { get; } = new List<WSection>();

        public IWSection AddSection()
        {
            WSection section = new WSection(this);
            Sections.Add(section);
            return section;
        }

        public IWParagraphStyle AddParagraphStyle(string name)
        {
            WParagraphStyle style = new WParagraphStyle();
            mStyles[name] = style;
            return style;
        }

        /// <summary>
        /// The list type is ignored, so every list style built here is the same default one-level
        /// style.
        /// </summary>
        public ListStyle AddListStyle(ListType listType, string name)
        {
            ListStyle style = new ListStyle();
            mListStyles[name] = style;
            return style;
        }

        // Writes a .docx holding the text of the paragraphs (pictures, tables' layout and styles are not kept).
        public void Save(Stream stream, Syncfusion.DocIO.FormatType formatType)
        {
            // The format type is ignored: every call writes the same three-part package holding
            // only paragraph text, with no formatting, pictures or table layout, whatever format
            // is asked for.
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                Entry(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>");
                Entry(zip, "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>");
                string body = string.Concat(Sections.SelectMany(s => Paragraphs(s)).Select(p =>
                    "<w:p><w:r><w:t xml:space=\"preserve\">" + SecurityElement.Escape(string.Concat(p.mRuns.Select(r => r.Text))) + "</w:t></w:r></w:p>"));
                Entry(zip, "word/document.xml", "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body>" + body + "</w:body></w:document>");
            }
        }

        /// <summary>
        /// Does nothing in this stub; Syncfusion's Close releases the document's contents.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Empty here as well, so disposing leaves the sections, styles and runs in memory.
        /// </summary>
        public void Dispose()
        {
        }

        static IEnumerable<WParagraph> Paragraphs(WTextBody body)
        {
            foreach (object block in body.mBlocks)
            {
                IEnumerable<WParagraph> inner = block is WTable t ? t.Rows.SelectMany(r => r.Cells).SelectMany(Paragraphs) : new[] { (WParagraph)block };
                foreach (WParagraph p in inner)
                {
                    yield return p;
                }
            }
        }

        static void Entry(ZipArchive zip, string name, string xml)
        {
            using (StreamWriter w = new StreamWriter(zip.CreateEntry(name).Open()))
            {
                w.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml);
            }
        }
    }
}
