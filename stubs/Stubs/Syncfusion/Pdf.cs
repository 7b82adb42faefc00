// Stands in for Syncfusion.Pdf (+ .Graphics, .Graphics.Fonts) and Syncfusion.Drawing: drawing recorded per page, written as PDF by PdfSharpCore on Save.
using PdfSharpCore.Drawing;
using Syncfusion.Pdf.Graphics;
using Color = Syncfusion.Drawing.Color;
using RectangleF = Syncfusion.Drawing.RectangleF;
using Sharp = PdfSharpCore.Pdf;

namespace Syncfusion.Drawing
{
    public struct Color
    {
        public Color(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public static Color Black => new Color(255, 0, 0, 0);

        public static Color White => new Color(255, 255, 255, 255);

        public static Color LightGray => new Color(255, 211, 211, 211);

        public static Color LightSteelBlue => new Color(255, 176, 196, 222);

        internal static Color Transparent => new Color(0, 0, 0, 0);

        internal XColor ToX()
        {
            return XColor.FromArgb(A, R, G, B);
        }
    }

    public struct RectangleF
    {
        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public float Bottom => Y + Height;
    }
}

namespace Syncfusion.Pdf
{
    public enum PdfAlignmentStyle
    {
        MiddleCenter
    }

    public enum PdfLayoutType
    {
        Paginate
    }

    public static class PdfPageSize
    {
        public static SizeF A4 => new SizeF(595, 842);
    }

    public class PdfMargins
    {
        public float Top { get; set; } = 40;

        public float Bottom { get; set; } = 40;

        public float Left { get; set; } = 40;

        public float Right { get; set; } = 40;
    }

    public class PdfPageSettings
    {
        public PdfMargins Margins { get; } = new PdfMargins();

        public SizeF Size { get; set; } = PdfPageSize.A4;
    }

    public class PdfPageTemplateElement
    {
        public PdfPageTemplateElement(RectangleF bounds)
        {
            Bounds = bounds;
        }

        public RectangleF Bounds { get; }

        public PdfGraphics Graphics { get; } = new PdfGraphics();
    }

    public class PdfDocumentTemplate
    {
        public PdfPageTemplateElement Top { get; set; }
    }

    public class PdfPage
    {
        internal PdfPage(PdfDocument document)
        {
            Document = document;
            Size = document.PageSettings.Size;
            Margins = document.PageSettings.Margins;
            TopOffset = document.Template.Top?.Bounds.Height ?? 0;
        }

        internal PdfDocument Document { get; }

        internal PdfMargins Margins { get; }

        // Pages added after the top template is set start below it.
        internal float TopOffset { get; }

        public SizeF Size { get; }

        public PdfGraphics Graphics { get; } = new PdfGraphics();

        public SizeF GetClientSize()
        {
            return new SizeF(Size.Width - Margins.Left - Margins.Right, Size.Height - Margins.Top - Margins.Bottom - TopOffset);
        }
    }

    public class PdfPageCollection
    {
        readonly PdfDocument mDocument;
        readonly List<PdfPage> mPages = new List<PdfPage>();

        internal PdfPageCollection(PdfDocument document)
        {
            mDocument = document;
        }

        public int Count => mPages.Count;

        public PdfPage this[int index] => mPages[index];

        public PdfPage Add()
        {
            PdfPage page = new PdfPage(mDocument);
            mPages.Add(page);
            return page;
        }
    }

    public class PdfDocument
    {
        readonly Sharp.PdfDocument mRendered;

        public PdfDocument()
        {
            Pages = new PdfPageCollection(this);
        }

        // A document already laid out elsewhere (the DocIO renderer's result).
        internal PdfDocument(Sharp.PdfDocument rendered) : this()
        {
            mRendered = rendered;
        }

        public PdfPageSettings PageSettings { get; } = new PdfPageSettings();

        public PdfPageCollection Pages { get; }

        public PdfDocumentTemplate Template { get; } = new PdfDocumentTemplate();

        public void Save(Stream stream)
        {
            if (mRendered != null)
            {
                mRendered.Save(stream, false);
                return;
            }
            PdfFonts.Ensure();
            Sharp.PdfDocument doc = new Sharp.PdfDocument();
            for (int i = 0; i < Pages.Count; i++)
            {
                PdfPage page = Pages[i];
                Sharp.PdfPage target = doc.AddPage();
                target.Width = XUnit.FromPoint(page.Size.Width);
                target.Height = XUnit.FromPoint(page.Size.Height);
                using (XGraphics g = XGraphics.FromPdfPage(target))
                {
                    if (Template.Top != null)
                    {
                        Template.Top.Graphics.Render(g, page.Margins.Left, page.Margins.Top, i + 1, Pages.Count);
                    }
                    page.Graphics.Render(g, page.Margins.Left, page.Margins.Top + page.TopOffset, i + 1, Pages.Count);
                }
            }
            doc.Save(stream, false);
        }

        public void Close(bool completely)
        {
            // Only a document produced by the DocIO renderer is disposed, and the completely flag
            // is ignored; in Syncfusion, Close(true) also releases the document's pages and
            // resources.
            mRendered?.Dispose();
        }

        public void Close()
        {
            Close(false);
        }
    }

    public abstract class PdfAutomaticField
    {
        internal abstract int Value(int pageNumber, int pageCount);
    }

    public class PdfPageNumberField : PdfAutomaticField
    {
        /// <summary>
        /// Font and brush are ignored in this stub: the number is drawn only through a composite
        /// field, using that field's font and brush, whereas Syncfusion's page number field keeps
        /// its own and can be drawn by itself.
        /// </summary>
        public PdfPageNumberField(PdfFont font, PdfBrush brush)
        {
        }

        internal override int Value(int pageNumber, int pageCount)
        {
            return pageNumber;
        }
    }

    public class PdfPageCountField : PdfAutomaticField
    {
        /// <summary>
        /// As with the page number field, the font and brush given here are dropped.
        /// </summary>
        public PdfPageCountField(PdfFont font, PdfBrush brush)
        {
        }

        internal override int Value(int pageNumber, int pageCount)
        {
            return pageCount;
        }
    }

    public class PdfCompositeField
    {
        readonly PdfFont mFont;
        readonly PdfBrush mBrush;
        readonly string mText;
        readonly PdfAutomaticField[] mFields;

        public PdfCompositeField(PdfFont font, PdfBrush brush, string text) : this(font, brush, text, new PdfAutomaticField[0])
        {
        }

        public PdfCompositeField(PdfFont font, PdfBrush brush, string text, params PdfAutomaticField[] list)
        {
            mFont = font;
            mBrush = brush;
            mText = text;
            mFields = list;
        }

        public RectangleF Bounds { get; set; }

        public PdfStringFormat StringFormat { get; set; }

        // The text is composed when the page is written, so page number and count are known.
        public void Draw(PdfGraphics graphics, PointF location)
        {
            PdfTextAlignment alignment = StringFormat?.Alignment ?? PdfTextAlignment.Left;
            float width = alignment == PdfTextAlignment.Left || Bounds.Width <= 0 ? 0 : Bounds.Width;
            graphics.Add((g, page, count) =>
            {
                string text = mFields.Length == 0 ? mText : string.Format(mText, mFields.Select(f => (object)f.Value(page, count)).ToArray());
                PdfGraphics.DrawLine(g, text, mFont, mBrush, location.X, location.Y, width, alignment);
            });
        }
    }
}

namespace Syncfusion.Pdf.Graphics.Fonts
{
    public class PdfFontSettings
    {
        /// <summary>
        /// The embed, subset and unicode flags are ignored, and fonts are always created with
        /// Unicode encoding, while Syncfusion honors each flag.
        /// </summary>
        public PdfFontSettings(float fontSize, PdfFontStyle style, bool embed, bool subset, bool unicode)
        {
            Size = fontSize;
            Style = style;
        }

        internal float Size { get; }

        internal PdfFontStyle Style { get; }
    }
}

namespace Syncfusion.Pdf.Graphics
{
    public enum PdfFontFamily
    {
        Helvetica
    }

    public enum PdfFontStyle
    {
        Regular,
        Bold
    }

    public enum PdfTextAlignment
    {
        Left,
        Center,
        Right
    }

    public abstract class PdfFont
    {
        internal XFont Font { get; init; }

        public SizeF MeasureString(string text)
        {
            XSize size = PdfFonts.Measure(text, Font);
            return new SizeF((float)size.Width, (float)size.Height);
        }
    }

    public class PdfStandardFont : PdfFont
    {
        public PdfStandardFont(PdfFontFamily fontFamily, float size, PdfFontStyle style = PdfFontStyle.Regular)
        {
            // Syncfusion draws standard fonts as the PDF base fonts; here the family name goes
            // through PdfFonts and resolves to a sans font file found under /usr/share/fonts,
            // Liberation Sans or DejaVu Sans.
            Font = PdfFonts.Create(fontFamily.ToString(), size, style == PdfFontStyle.Bold);
        }
    }

    public class PdfTrueTypeFont : PdfFont
    {
        public PdfTrueTypeFont(Stream fontStream, Fonts.PdfFontSettings fontSettings)
        {
            MemoryStream bytes = new MemoryStream();
            fontStream.CopyTo(bytes);
            Font = PdfFonts.Create(PdfFonts.Register(bytes.ToArray()), fontSettings.Size, fontSettings.Style == PdfFontStyle.Bold);
        }
    }

    public class PdfPen
    {
        public PdfPen(Color color, float width)
        {
            Color = color;
            Width = width;
        }

        internal Color Color { get; }

        internal float Width { get; }

        internal XPen Pen => Color.A == 0 ? null : new XPen(Color.ToX(), Width);
    }

    public static class PdfPens
    {
        public static PdfPen Black => new PdfPen(Color.Black, 1);

        public static PdfPen White => new PdfPen(Color.White, 1);

        public static PdfPen Transparent => new PdfPen(Color.Transparent, 1);
    }

    public struct PdfColor
    {
        public PdfColor(byte red, byte green, byte blue)
        {
            Color = new Color(255, red, green, blue);
        }

        internal Color Color { get; }
    }

    public abstract class PdfBrush
    {
        internal abstract XBrush Brush { get; }
    }

    public class PdfSolidBrush : PdfBrush
    {
        readonly Color mColor;

        public PdfSolidBrush(Color color)
        {
            mColor = color;
        }

        public PdfSolidBrush(PdfColor color) : this(color.Color)
        {
        }

        internal override XBrush Brush => new XSolidBrush(mColor.ToX());
    }

    public static class PdfBrushes
    {
        public static PdfBrush Black => new PdfSolidBrush(Color.Black);

        public static PdfBrush White => new PdfSolidBrush(Color.White);

        public static PdfBrush AliceBlue => new PdfSolidBrush(new Color(255, 240, 248, 255));
    }

    public abstract class PdfImage
    {
        internal XImage Image { get; init; }

        public int Width => Image.PixelWidth;

        public int Height => Image.PixelHeight;
    }

    public class PdfBitmap : PdfImage
    {
        public PdfBitmap(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            byte[] bytes = copy.ToArray();
            Image = XImage.FromStream(() => new MemoryStream(bytes));
        }
    }

    public class PdfStringFormat
    {
        public PdfStringFormat()
        {
        }

        public PdfStringFormat(PdfTextAlignment alignment)
        {
            Alignment = alignment;
        }

        public PdfTextAlignment Alignment { get; set; }
    }

    // Records what is drawn, in client coordinates with the origin top-left, to be written on Save.
    public class PdfGraphics
    {
        readonly List<Action<XGraphics, int, int>> mOps = new List<Action<XGraphics, int, int>>();

        public void DrawLine(PdfPen pen, float x1, float y1, float x2, float y2)
        {
            Add((g, p, c) =>
            {
                if (pen.Pen != null)
                {
                    g.DrawLine(pen.Pen, x1, y1, x2, y2);
                }
            });
        }

        public void DrawLine(PdfPen pen, PointF point1, PointF point2)
        {
            DrawLine(pen, point1.X, point1.Y, point2.X, point2.Y);
        }

        public void DrawImage(PdfImage image, PointF point, SizeF size)
        {
            DrawImage(image, point.X, point.Y, size.Width, size.Height);
        }

        public void DrawImage(PdfImage image, float x, float y, float width, float height)
        {
            Add((g, p, c) => g.DrawImage(image.Image, x, y, width, height));
        }

        public void DrawString(string s, PdfFont font, PdfBrush brush, PointF point)
        {
            Add((g, p, c) => DrawLine(g, s, font, brush, point.X, point.Y, 0, PdfTextAlignment.Left));
        }

        public void DrawString(string s, PdfFont font, PdfBrush brush, RectangleF layoutRectangle)
        {
            DrawText(s, font, brush, layoutRectangle, PdfTextAlignment.Left);
        }

        internal void DrawText(string s, PdfFont font, PdfBrush brush, RectangleF rect, PdfTextAlignment alignment)
        {
            Add((g, p, c) =>
            {
                double y = rect.Y;
                foreach (string line in PdfFonts.Wrap(s, font.Font, rect.Width))
                {
                    DrawLine(g, line, font, brush, rect.X, y, rect.Width, alignment);
                    y += font.Font.GetHeight();
                }
            });
        }

        internal void Fill(PdfBrush brush, RectangleF rect)
        {
            Add((g, p, c) => g.DrawRectangle(brush.Brush, rect.X, rect.Y, rect.Width, rect.Height));
        }

        internal void Add(Action<XGraphics, int, int> op)
        {
            mOps.Add(op);
        }

        internal void Render(XGraphics g, double x, double y, int pageNumber, int pageCount)
        {
            XGraphicsState state = g.Save();
            g.TranslateTransform(x, y);
            foreach (Action<XGraphics, int, int> op in mOps)
            {
                op(g, pageNumber, pageCount);
            }
            g.Restore(state);
        }

        internal static void DrawLine(XGraphics g, string text, PdfFont font, PdfBrush brush, double x, double y, double width, PdfTextAlignment alignment)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            double free = width - PdfFonts.Measure(text, font.Font).Width;
            if (width > 0 && alignment != PdfTextAlignment.Left)
            {
                x += alignment == PdfTextAlignment.Right ? free : free / 2;
            }
            g.DrawString(text, font.Font, (brush ?? PdfBrushes.Black).Brush, x, y, XStringFormats.TopLeft);
        }
    }
}
