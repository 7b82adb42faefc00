// Stands in for Syncfusion.DocIORenderer: lays the DocIO model out with MigraDocCore and renders it to PDF.
using MigraDocCore.Rendering;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;
using Syncfusion.DocIO.DLS;
using Syncfusion.Pdf.Graphics;
using HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment;
using ImageSource = MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource;
using Md = MigraDocCore.DocumentObjectModel;
using MdT = MigraDocCore.DocumentObjectModel.Tables;

namespace Syncfusion.DocIORenderer
{
    public class DocIORenderer : IDisposable
    {
        WordDocument mDocument;
        Dictionary<string, int> mNumbers;

        public Syncfusion.Pdf.PdfDocument ConvertToPDF(WordDocument document)
        {
            PdfFonts.Ensure();
            ImageSource.ImageSourceImpl ??= new ImageSharpImageSource<Rgba32>();
            mDocument = document;
            Md.Document doc = new Md.Document();
            doc.Styles[Md.StyleNames.Normal].Font.Name = "Times New Roman";
            doc.Styles[Md.StyleNames.Normal].Font.Size = 12;
            // Only the primary header of each section is laid out; footers are never rendered in
            // this stub, whereas Syncfusion's renderer also draws section footers.
            foreach (WSection section in document.Sections)
            {
                Md.Section s = doc.AddSection();
                SetPage(s, section, section.PageSetup.Margins.Top + HeaderHeight(section));
                s.PageSetup.HeaderDistance = Md.Unit.FromPoint(section.PageSetup.Margins.Top);
                mNumbers = new Dictionary<string, int>();
                AddBlocks(section.HeadersFooters.Header, s.Headers.Primary.AddParagraph, s.Headers.Primary.AddTable);
                mNumbers = new Dictionary<string, int>();
                AddBlocks(section, s.AddParagraph, s.AddTable);
            }
            PdfDocumentRenderer renderer = new PdfDocumentRenderer(true) { Document = doc };
            renderer.RenderDocument();
            return new Syncfusion.Pdf.PdfDocument(renderer.PdfDocument);
        }

        public void Dispose()
        {
        }

        // Word puts the body below the header; MigraDoc does not, so the header is laid out alone first.
        float HeaderHeight(WSection section)
        {
            Md.Document probe = new Md.Document();
            Md.Section s = probe.AddSection();
            SetPage(s, section, section.PageSetup.Margins.Top);
            mNumbers = new Dictionary<string, int>();
            AddBlocks(section.HeadersFooters.Header, s.AddParagraph, s.AddTable);
            DocumentRenderer renderer = new DocumentRenderer(probe);
            renderer.PrepareDocument();
            RenderInfo[] infos = renderer.GetRenderInfoFromPage(1);
            double bottom = infos.Length == 0 ? section.PageSetup.Margins.Top : infos.Max(i => i.LayoutInfo.ContentArea.Y.Point + i.LayoutInfo.ContentArea.Height.Point);
            return (float)bottom - section.PageSetup.Margins.Top;
        }

        static void SetPage(Md.Section s, WSection section, float top)
        {
            s.PageSetup.PageWidth = Md.Unit.FromPoint(WPageSetup.PageWidth);
            s.PageSetup.PageHeight = Md.Unit.FromPoint(WPageSetup.PageHeight);
            s.PageSetup.TopMargin = Md.Unit.FromPoint(top);
            s.PageSetup.BottomMargin = Md.Unit.FromPoint(section.PageSetup.Margins.Bottom);
            s.PageSetup.LeftMargin = Md.Unit.FromPoint(section.PageSetup.Margins.Left);
            s.PageSetup.RightMargin = Md.Unit.FromPoint(section.PageSetup.Margins.Right);
        }

        void AddBlocks(WTextBody body, Func<Md.Paragraph> addParagraph, Func<MdT.Table> addTable)
        {
            foreach (object block in body.mBlocks)
            {
                if (block is WParagraph p)
                {
                    AddParagraph(p, addParagraph());
                }
                else
                {
                    AddTable((IWTable)block, addTable());
                }
            }
        }

        void AddParagraph(WParagraph p, Md.Paragraph target)
        {
            // Justified paragraphs fall to the default left alignment here, while Syncfusion's
            // renderer lays them out justified.
            target.Format.Alignment = p.ParagraphFormat.HorizontalAlignment switch
            {
                HorizontalAlignment.Center => Md.ParagraphAlignment.Center,
                HorizontalAlignment.Right => Md.ParagraphAlignment.Right,
                _ => Md.ParagraphAlignment.Left
            };
            target.Format.SpaceBefore = Md.Unit.FromPoint(p.ParagraphFormat.BeforeSpacing);
            target.Format.SpaceAfter = Md.Unit.FromPoint(p.ParagraphFormat.AfterSpacing);
            WCharacterFormat style = p.StyleName != null && mDocument.mStyles.TryGetValue(p.StyleName, out WParagraphStyle s) ? s.CharacterFormat : null;
            string list = p.ListFormat.StyleName;
            if (list != null && mDocument.mListStyles.TryGetValue(list, out ListStyle listStyle))
            {
                // Only the first list level is read, and the marker is always the number followed
                // by a period, so bulleted and other patterns print as 1., 2., and so on;
                // Syncfusion follows each level's own pattern and indent.
                WListLevel level = listStyle.Levels[0];
                int number = p.ListFormat.RestartNumbering || !mNumbers.TryGetValue(list, out int last) ? level.StartAt : last + 1;
                mNumbers[list] = number;
                target.Format.LeftIndent = Md.Unit.FromPoint(level.TextPosition);
                target.Format.FirstLineIndent = Md.Unit.FromPoint(-level.TextPosition);
                Format(target.AddFormattedText(number + ". "), style, new WCharacterFormat());
            }
            foreach (WRun run in p.mRuns)
            {
                if (run.Text != null)
                {
                    Md.FormattedText text = target.AddFormattedText(run.Text);
                    Format(text, style, run.CharacterFormat);
                    text.Subscript = run.Subscript;
                    text.Superscript = run.Superscript;
                }
                else if (run.Picture != null)
                {
                    byte[] bytes = run.Picture;
                    Md.Shapes.Image image = target.AddImage(ImageSource.FromBinary(Guid.NewGuid().ToString("N"), () => bytes, 100));
                    image.ScaleWidth = run.WidthScale / 100;
                    image.ScaleHeight = run.HeightScale / 100;
                }
                else if (run.Line)
                {
                    target.Format.Borders.Bottom.Width = 1;
                    target.Format.Borders.Bottom.Color = Md.Colors.Black;
                }
                else if (run.LineBreak)
                {
                    target.AddLineBreak();
                }
                else if (run.Field == Syncfusion.DocIO.FieldType.FieldPage)
                {
                    Format(target.AddFormattedText(), style, run.CharacterFormat).AddPageField();
                }
                else if (run.Field == Syncfusion.DocIO.FieldType.FieldNumPages)
                {
                    Format(target.AddFormattedText(), style, run.CharacterFormat).AddNumPagesField();
                }
            }
        }

        static Md.FormattedText Format(Md.FormattedText text, WCharacterFormat style, WCharacterFormat own)
        {
            // Only font name, size, bold and color are carried over; italic, underline and other
            // character formatting are dropped, unlike Syncfusion's renderer, which draws them.
            text.Font.Name = own.mFontName ?? style?.mFontName ?? "Times New Roman";
            text.Font.Size = own.mFontSize ?? style?.mFontSize ?? 12;
            text.Font.Bold = own.mBold ?? style?.mBold ?? false;
            Syncfusion.Drawing.Color c = own.mTextColor ?? style?.mTextColor ?? Syncfusion.Drawing.Color.Black;
            text.Font.Color = new Md.Color(c.A, c.R, c.G, c.B);
            return text;
        }

        void AddTable(IWTable table, MdT.Table target)
        {
            if (table.Rows.Count == 0)
            {
                return;
            }
            int columns = table.Rows.Max(r => r.Cells.Count);
            for (int c = 0; c < columns; c++)
            {
                target.AddColumn(Md.Unit.FromPoint(c < table.Rows[0].Cells.Count ? table.Rows[0].Cells[c].Width : table.Width / columns));
            }
            for (int r = 0; r < table.Rows.Count; r++)
            {
                WTableRow row = table.Rows[r];
                MdT.Row targetRow = target.AddRow();
                if (row.Height > 0)
                {
                    targetRow.Height = Md.Unit.FromPoint(row.Height);
                    targetRow.HeightRule = MdT.RowHeightRule.AtLeast;
                }
                if (row.RowFormat.mBackColor is Syncfusion.Drawing.Color back)
                {
                    targetRow.Shading.Color = new Md.Color(back.A, back.R, back.G, back.B);
                }
                for (int c = 0; c < row.Cells.Count; c++)
                {
                    WTableCell cell = row.Cells[c];
                    MdT.Cell targetCell = targetRow.Cells[c];
                    targetCell.VerticalAlignment = cell.CellFormat.VerticalAlignment == Syncfusion.DocIO.DLS.VerticalAlignment.Middle ? MdT.VerticalAlignment.Center : MdT.VerticalAlignment.Top;
                    WBorders outer = table.TableFormat.Borders;
                    SetBorder(targetCell.Borders.Left, c == 0 ? outer.Left : null, outer, cell);
                    SetBorder(targetCell.Borders.Right, c == row.Cells.Count - 1 ? outer.Right : null, outer, cell);
                    SetBorder(targetCell.Borders.Top, r == 0 ? outer.Top : null, outer, cell);
                    SetBorder(targetCell.Borders.Bottom, r == table.Rows.Count - 1 ? outer.Bottom : null, outer, cell);
                    // A table nested inside a cell throws NotSupportedException here, while
                    // Syncfusion renders nested tables.
                    AddBlocks(cell, targetCell.AddParagraph, () => throw new NotSupportedException("A table inside a table cell."));
                }
            }
        }

        // An outer edge takes the table's side; an inner one the cell's own border type, else the table's.
        static void SetBorder(Md.Border border, WBorder side, WBorders table, WTableCell cell)
        {
            BorderStyle type = side != null ? side.mType ?? table.BorderType : cell.CellFormat.Borders.mType ?? table.BorderType;
            Syncfusion.Drawing.Color color = side?.mColor ?? table.Color;
            // Every border style except Single is hidden, and single lines get a fixed 0.75 pt
            // width; Syncfusion draws double, dotted and other styles at their set widths.
            if (type == BorderStyle.Single)
            {
                border.Width = 0.75;
                border.Color = new Md.Color(color.A, color.R, color.G, color.B);
            }
            else
            {
                border.Visible = false;
            }
        }
    }
}
