/*
 * Declares the contracts that platform code fills in for saving, first-run checks, printing and
 * uploading, plus a SkiaSharp service that works on raw image bytes. GetImageMetric reads the
 * bytes from the app's imagery by name and country number, and ResizeImage takes any encoded image
 * and returns PNG bytes.
 */
namespace designIT7.Services
{
    public interface IDITStorage
    {
        string GetFileSaveAs(string projectName);
        Task<string> GetAsyncFileSaveAs(string projectName);
    }

    public interface iFTUE
    {
        bool DoFTUE();
    }

    public interface IPrintService
    {
        void PrintToPrinter(string html);
    }

    public interface IFtpWebRequest
    {
        void upload(string server, string file, string user, string password, string remoteDir);
    }

    /// <summary>
    /// Keeps a PDF the user saves; the certificate popup holds one.
    /// </summary>
    public class SaveService
    {
    }
}

namespace designIT7.Helpers
{
    public interface IImageMetrics
    {
        Size GetImageMetric(string imageName, int countryNumber);
    }

    public interface IImageResize
    {
        byte[] ResizeImage(byte[] image, float width, float height);
    }

    /// <summary>
    /// Image size and resizing with SkiaSharp, for every platform.
    /// </summary>
    public class SkiaImageService : IImageMetrics, IImageResize
    {
        /// <summary>
        /// Returns Size.Zero both when there are no bytes for the name and country and when
        /// SkiaSharp cannot decode them, so callers cannot tell these two cases apart.
        /// </summary>
        public Size GetImageMetric(string imageName, int countryNumber)
        {
            byte[] bytes = CALSAVIKImagery.GetImageBytes(imageName, countryNumber);
            if (bytes == null)
            {
                return Size.Zero;
            }
            using SkiaSharp.SKBitmap bitmap = SkiaSharp.SKBitmap.Decode(bytes);
            return bitmap == null ? Size.Zero : new Size(bitmap.Width, bitmap.Height);
        }

        /// <summary>
        /// Each target size is cut to an int and raised to at least 1, so 0.6 by 40.9 becomes 1 by
        /// 40; the output is PNG whatever the input format.
        /// </summary>
        public byte[] ResizeImage(byte[] image, float width, float height)
        {
            using SkiaSharp.SKBitmap bitmap = SkiaSharp.SKBitmap.Decode(image);
            using SkiaSharp.SKBitmap resized = bitmap.Resize(new SkiaSharp.SKImageInfo(Math.Max(1, (int)width), Math.Max(1, (int)height)), SkiaSharp.SKFilterQuality.Medium);
            using SkiaSharp.SKImage img = SkiaSharp.SKImage.FromBitmap(resized);
            using SkiaSharp.SKData data = img.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100);
            return data.ToArray();
        }
    }
}
