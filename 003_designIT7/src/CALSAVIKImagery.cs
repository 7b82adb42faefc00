/*
 * Finds images embedded in this assembly by file name and returns their bytes, rendering SVGs to
 * PNG with SkiaSharp. FindResource picks the first resource whose name ends with a dot plus the
 * name, ignoring case. GetResourceId first tries the name as given, and only then the SVG name
 * that SvgVersionName builds. GetImageBytes returns what that lookup finds, either as shipped or
 * rendered.
 */
using SkiaSharp;
using SkiaSharp.Extended.Svg;

namespace designIT7
{
    /// <summary>
    /// The images the app ships as embedded resources: found by file name, with a country
    /// variant ("name_nz.svg", "name_aus.svg") preferred where one exists.
    /// </summary>
    public static class CALSAVIKImagery
    {
        static readonly System.Reflection.Assembly mAssembly = typeof(CALSAVIKImagery).Assembly;

        static string FindResource(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return mAssembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + name, StringComparison.OrdinalIgnoreCase));
        }

        public static bool ImageExists(string name)
        {
            return FindResource(name) != null;
        }

        /// <summary>
        /// Country 0 picks the "_aus" suffix and any other value picks "_nz". For example,
        /// "roof.png" with country 1 gives "roof_nz.svg" when that resource exists, else
        /// "roof.svg".
        /// </summary>
        public static string SvgVersionName(string name, int country)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "";
            }
            string basename = Path.GetFileNameWithoutExtension(name);
            string countryname = basename + (country == 0 ? "_aus" : "_nz") + ".svg";
            return ImageExists(countryname) ? countryname : basename + ".svg";
        }

        /// <summary>
        /// An exact match on the name wins, so the country variant is reached only when the name
        /// itself is not embedded.
        /// </summary>
        public static string GetResourceId(string name, int country)
        {
            return FindResource(name) ?? FindResource(SvgVersionName(name, country));
        }

        public static byte[] GetFileBytes(string name)
        {
            return ReadResource(FindResource(name));
        }

        static byte[] ReadResource(string resource)
        {
            // A null resource name, which comes from a failed lookup, gives null rather than an
            // exception.
            if (resource == null)
            {
                return null;
            }
            using Stream stream = mAssembly.GetManifestResourceStream(resource);
            using MemoryStream memory = new MemoryStream();
            stream.CopyTo(memory);
            return memory.ToArray();
        }

        /// <summary>
        /// The image as PNG (or as shipped when not an SVG); an SVG is drawn at the width asked
        /// for, else at its own size times scale.
        /// </summary>
        public static byte[] GetImageBytes(string name, int country, bool b = false, float width = -1, int height = -1, int scale = 1)
        {
            string resource = GetResourceId(name, country);
            if (resource == null)
            {
                return null;
            }
            if (!resource.EndsWith(".svg", StringComparison.OrdinalIgnoreCase))
            {
                return ReadResource(resource);
            }
            SKSvg svg = new SKSvg();
            using (Stream stream = mAssembly.GetManifestResourceStream(resource))
            {
                svg.Load(stream);
            }
            // An SVG that loads no picture, or whose canvas has no area, gives null. This check
            // also keeps the division below away from zero.
            if (svg.Picture == null || svg.CanvasSize.Width <= 0 || svg.CanvasSize.Height <= 0)
            {
                return null;
            }
            // A positive width sets the factor and overrides scale. A positive height is used as
            // given and not scaled, so the picture may not fill it. Example: a 200×100 canvas with
            // width 50 gives factor 0.25 and a 50×25 bitmap; adding height 40 gives a 50×40 bitmap
            // with the picture in the top 25 rows.
            float factor = width > 0 ? width / svg.CanvasSize.Width : scale;
            int w = Math.Max(1, (int)(svg.CanvasSize.Width * factor));
            int h = height > 0 ? height : Math.Max(1, (int)(svg.CanvasSize.Height * factor));
            using SKBitmap bitmap = new SKBitmap(w, h);
            using SKCanvas canvas = new SKCanvas(bitmap);
            // The bitmap is cleared to white before drawing, so transparent parts of the SVG come
            // out white in the PNG.
            canvas.Clear(SKColors.White);
            canvas.Scale(factor);
            canvas.DrawPicture(svg.Picture);
            using SKImage image = SKImage.FromBitmap(bitmap);
            using SKData data = image.Encode(SKEncodedImageFormat.Png, 100);
            return data.ToArray();
        }
    }
}
