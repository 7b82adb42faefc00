// Stands in for Syncfusion.Pdf.Grid: a table laid out row by row over the document's pages (a new page when a row does not fit).
using Syncfusion.Pdf.Graphics;
using RectangleF = Syncfusion.Drawing.RectangleF;

namespace Syncfusion.Pdf.Grid
{
    public class PdfGridColumn
    {
        public float Width { get; set; }
    }

    public class PdfGridColumnCollection
    {
        readonly List<PdfGridColumn> mColumns = new List<PdfGridColumn>();

        public int Count => mColumns.Count;

        public PdfGridColumn this[int index] => mColumns[index];

        public void Add(int count)
        {
            for (int i = 0; i < count; i++)
            {
                mColumns.Add(new PdfGridColumn());
            }
        }
    }

    public class PdfBorders
    {
        public PdfPen Left { get; set; } = PdfPens.Black;

        public PdfPen Right { get; set; } = PdfPens.Black;

        public PdfPen Top { get; set; } = PdfPens.Black;

        public PdfPen Bottom { get; set; } = PdfPens.Black;

        public PdfPen All
        {
            set
            {
                Left = value;
                Right = value;
                Top = value;
                Bottom = value;
            }
        }
    }

    public class PdfGridCellStyle
    {
        public PdfBorders Borders { get; set; } = new PdfBorders();

        public PdfStringFormat StringFormat { get; set; }

        public PdfBrush BackgroundBrush { get; set; }

        public PdfFont Font { get; set; }

        public PdfBrush TextBrush { get; set; }
    }

    public class PdfGridRowStyle
    {
        public PdfBrush BackgroundBrush { get; set; }
    }

    public class PdfGridCell
    {
        public object Value { get; set; }

        public PdfGridCellStyle Style { get; set; } = new PdfGridCellStyle();

        public int ColumnSpan { get; set; } = 1;
    }

    public class PdfGridCellCollection
    {
        readonly List<PdfGridCell> mCells = new List<PdfGridCell>();

        internal PdfGridCellCollection(int count)
        {
            for (int i = 0; i < count; i++)
            {
                mCells.Add(new PdfGridCell());
            }
        }

        public int Count => mCells.Count;

        public PdfGridCell this[int index] => mCells[index];
    }

    public class PdfGridRow
    {
        internal PdfGridRow(int columns)
        {
            Cells = new PdfGridCellCollection(columns);
        }

        public PdfGridCellCollection Cells { get; }

        public PdfGridRowStyle Style { get; } = new PdfGridRowStyle();
    }

    public class PdfGridRowCollection
    {
        readonly PdfGrid mGrid;
        readonly List<PdfGridRow> mRows = new List<PdfGridRow>();

        internal PdfGridRowCollection(PdfGrid grid)
        {
            mGrid = grid;
        }

        public int Count => mRows.Count;

        public PdfGridRow this[int index] => mRows[index];

        public PdfGridRow Add()
        {
            PdfGridRow row = new PdfGridRow(mGrid.Columns.Count);
            mRows.Add(row);
            return row;
        }
    }

    public class PdfGridLayoutFormat
    {
        public PdfLayoutType Layout { get; set; }
    }

    public class PdfGridLayoutResult
    {
        internal PdfGridLayoutResult(PdfPage page, RectangleF bounds)
        {
            Page = page;
            Bounds = bounds;
        }

        public PdfPage Page { get; }

        public RectangleF Bounds { get; }
    }

    public class PdfGrid
    {
        const float Padding = 2;
        static readonly PdfFont sDefaultFont = new PdfStandardFont(PdfFontFamily.Helvetica, 8);

        public PdfGrid()
        {
            Rows = new PdfGridRowCollection(this);
        }

        public PdfGridColumnCollection Columns { get; } = new PdfGridColumnCollection();

        public PdfGridRowCollection Rows { get; }

        public bool AllowRowBreakAcrossPages { get; set; }

        /// <summary>
        /// The format argument is never read, so a grid always runs on over new pages, where
        /// Syncfusion stops at the first page when its Layout is PdfLayoutType.OnePage;
        /// AllowRowBreakAcrossPages is never read either, so rows are kept whole instead of being
        /// split across pages.
        /// </summary>
        public PdfGridLayoutResult Draw(PdfPage page, PointF location, PdfGridLayoutFormat format)
        {
            float[] widths = ColumnWidths(page.GetClientSize().Width - location.X);
            float y = location.Y;
            float top = y;
            for (int r = 0; r < Rows.Count; r++)
            {
                PdfGridRow row = Rows[r];
                float height = 0;
                for (int c = 0; c < widths.Length; c += Span(row, c, widths.Length))
                {
                    height = Math.Max(height, CellHeight(row.Cells[c], SpanWidth(widths, c, Span(row, c, widths.Length))));
                }
                // A row moves to a new page only when something already sits above it (y > 0), so
                // a row taller than a whole page is drawn past the bottom edge, never split or
                // shrunk.
                if (y + height > page.GetClientSize().Height && y > 0)
                {
                    page = page.Document.Pages.Add();
                    y = 0;
                    top = 0;
                }
                float x = location.X;
                for (int c = 0; c < widths.Length; c += Span(row, c, widths.Length))
                {
                    float w = SpanWidth(widths, c, Span(row, c, widths.Length));
                    DrawCell(page.Graphics, row, row.Cells[c], new RectangleF(x, y, w, height));
                    x += w;
                }
                y += height;
            }
            return new PdfGridLayoutResult(page, new RectangleF(location.X, top, widths.Sum(), y - top));
        }

        float[] ColumnWidths(float available)
        {
            float set = 0;
            int unset = 0;
            for (int i = 0; i < Columns.Count; i++)
            {
                set += Columns[i].Width;
                unset += Columns[i].Width > 0 ? 0 : 1;
            }
            float share = unset == 0 ? 0 : Math.Max(0, available - set) / unset;
            return Enumerable.Range(0, Columns.Count).Select(i => Columns[i].Width > 0 ? Columns[i].Width : share).ToArray();
        }

        static int Span(PdfGridRow row, int column, int columns)
        {
            return Math.Clamp(row.Cells[column].ColumnSpan, 1, columns - column);
        }

        static float SpanWidth(float[] widths, int column, int span)
        {
            return widths.Skip(column).Take(span).Sum();
        }

        static float CellHeight(PdfGridCell cell, float width)
        {
            if (cell.Value is PdfImage image)
            {
                float scale = Math.Min(1, (width - 2 * Padding) / Math.Max(1, image.Width));
                return image.Height * scale + 2 * Padding;
            }
            PdfFont font = cell.Style?.Font ?? sDefaultFont;
            int lines = PdfFonts.Wrap(cell.Value as string ?? "", font.Font, width - 2 * Padding).Count;
            return (float)(lines * font.Font.GetHeight()) + 2 * Padding;
        }

        static void DrawCell(PdfGraphics g, PdfGridRow row, PdfGridCell cell, RectangleF rect)
        {
            PdfGridCellStyle style = cell.Style ?? new PdfGridCellStyle();
            PdfBrush background = style.BackgroundBrush ?? row.Style.BackgroundBrush;
            if (background != null)
            {
                g.Fill(background, rect);
            }
            RectangleF inner = new RectangleF(rect.X + Padding, rect.Y + Padding, rect.Width - 2 * Padding, rect.Height - 2 * Padding);
            if (cell.Value is PdfImage image)
            {
                float scale = Math.Min(1, inner.Width / Math.Max(1, image.Width));
                g.DrawImage(image, inner.X, inner.Y, image.Width * scale, image.Height * scale);
            }
            else if (cell.Value is string text)
            {
                g.DrawText(text, style.Font ?? sDefaultFont, style.TextBrush, inner, style.StringFormat?.Alignment ?? PdfTextAlignment.Left);
            }
            PdfBorders borders = style.Borders ?? new PdfBorders();
            float right = rect.X + rect.Width;
            float bottom = rect.Y + rect.Height;
            g.DrawLine(borders.Left ?? PdfPens.Black, rect.X, rect.Y, rect.X, bottom);
            g.DrawLine(borders.Right ?? PdfPens.Black, right, rect.Y, right, bottom);
            g.DrawLine(borders.Top ?? PdfPens.Black, rect.X, rect.Y, right, rect.Y);
            g.DrawLine(borders.Bottom ?? PdfPens.Black, rect.X, bottom, right, bottom);
        }
    }
}
