// Stands in for the font handling of Syncfusion.Pdf/DocIORenderer: a PdfSharpCore font resolver finding sans fonts under /usr/share/fonts.
using System.Security.Cryptography;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using PdfSharpCore.Pdf;

namespace Syncfusion.Pdf.Graphics
{
    sealed class PdfFonts : IFontResolver
    {
        static readonly Dictionary<string, byte[]> sPrivate = new Dictionary<string, byte[]>();
        static readonly string[][] sFaces =
        {
            new[] { "LiberationSans-Regular.ttf", "LiberationSans-Bold.ttf", "LiberationSans-Italic.ttf", "LiberationSans-BoldItalic.ttf" },
            new[] { "DejaVuSans.ttf", "DejaVuSans-Bold.ttf", "DejaVuSans-Oblique.ttf", "DejaVuSans-BoldOblique.ttf" }
        };
        static readonly XGraphics sMeasure;

        static PdfFonts()
        {
            GlobalFontSettings.FontResolver = new PdfFonts();
            sMeasure = XGraphics.CreateMeasureContext(new XSize(10000, 10000), XGraphicsUnit.Point, XPageDirection.Downwards);
        }

        public string DefaultFontName => "Arial";

        // Makes sure the resolver is in place before PdfSharpCore or MigraDocCore first uses a font.
        public static void Ensure()
        {
        }

        public static string Register(byte[] font)
        {
            // PdfSharpCore holds one font per name: a font named as a system face is that face.
            if (new[] { "Liberation Sans", "DejaVu Sans" }.Any(f => font.AsSpan().IndexOf(System.Text.Encoding.BigEndianUnicode.GetBytes(f)) >= 0))
            {
                return "Arial";
            }
            string name = "Embedded" + Convert.ToHexString(SHA256.HashData(font), 0, 8);
            lock (sPrivate)
            {
                sPrivate[name] = font;
            }
            return name;
        }

        public static XFont Create(string family, double size, bool bold, bool italic = false)
        {
            XFontStyle style = (bold ? XFontStyle.Bold : XFontStyle.Regular) | (italic ? XFontStyle.Italic : XFontStyle.Regular);
            return new XFont(family, size, style, new XPdfFontOptions(PdfFontEncoding.Unicode));
        }

        public static XSize Measure(string text, XFont font)
        {
            lock (sMeasure)
            {
                return string.IsNullOrEmpty(text) ? new XSize(0, font.GetHeight()) : sMeasure.MeasureString(text, font);
            }
        }

        // Breaks text into lines no wider than width, at spaces and at line breaks.
        public static List<string> Wrap(string text, XFont font, double width)
        {
            List<string> lines = new List<string>();
            foreach (string paragraph in (text ?? "").Replace("\r", "").Split('\n'))
            {
                string line = "";
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && Measure(candidate, font).Width > width)
                    {
                        lines.Add(line);
                        line = word;
                    }
                    else
                    {
                        line = candidate;
                    }
                }
                lines.Add(line);
            }
            return lines;
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            lock (sPrivate)
            {
                if (sPrivate.ContainsKey(familyName))
                {
                    return new FontResolverInfo(familyName, isBold, isItalic);
                }
            }
            // Every family not registered through Register resolves to the same sans face, so
            // Times New Roman, Helvetica and any other name print as Liberation Sans or DejaVu
            // Sans, where Syncfusion uses the requested font.
            int style = (isBold ? 1 : 0) + (isItalic ? 2 : 0);
            foreach (string[] faces in sFaces)
            {
                string styled = Find(faces[style]);
                if (styled != null)
                {
                    return new FontResolverInfo(styled);
                }
                string regular = Find(faces[0]);
                if (regular != null)
                {
                    return new FontResolverInfo(regular, isBold, isItalic);
                }
            }
            throw new FileNotFoundException("No sans font (Liberation Sans or DejaVu Sans) under /usr/share/fonts.");
        }

        public byte[] GetFont(string faceName)
        {
            lock (sPrivate)
            {
                if (sPrivate.TryGetValue(faceName, out byte[] font))
                {
                    return font;
                }
            }
            return File.ReadAllBytes(faceName);
        }

        static string Find(string file)
        {
            return Directory.Exists("/usr/share/fonts")
                ? Directory.EnumerateFiles("/usr/share/fonts", file, SearchOption.AllDirectories).FirstOrDefault()
                : null;
        }
    }
}
