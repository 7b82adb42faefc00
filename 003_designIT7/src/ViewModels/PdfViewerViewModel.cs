/*
 * Loads the PDF a viewer shows into memory, from an http or https address or from a local file,
 * and publishes it through a notifying stream property.
 */
namespace designIT7.ViewModels
{
    /// <summary>
    /// The PDF a viewer shows, from a file or fetched from an address; null when it cannot be had.
    /// </summary>
    public class PdfViewerViewModel : BaseViewModel
    {
        Stream mPdfDocumentStream;

        public PdfViewerViewModel(string pdf)
        {
            // Only absolute http and https addresses are fetched; anything else is treated as a
            // file path, and a path that does not exist leaves the stream null.
            if (Uri.TryCreate(pdf, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                // The fetch is not awaited, so the constructor returns at once and the stream
                // arrives later through PropertyChanged.
                _ = LoadFromWeb(uri);
            }
            else if (File.Exists(pdf))
            {
                PdfDocumentStream = new MemoryStream(File.ReadAllBytes(pdf));
            }
        }

        public Stream PdfDocumentStream
        {
            get => mPdfDocumentStream;
            set => SetProperty(ref mPdfDocumentStream, value);
        }

        async Task LoadFromWeb(Uri uri)
        {
            try
            {
                using HttpClient client = new HttpClient();
                PdfDocumentStream = new MemoryStream(await client.GetByteArrayAsync(uri));
            }
            catch (Exception ex)
            {
                PdfDocumentStream = null;
                Globals.HandleException(ex, "PdfViewerViewModel");
            }
        }
    }
}
