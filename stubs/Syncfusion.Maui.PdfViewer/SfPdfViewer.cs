// Stands in for Syncfusion.Maui.PdfViewer's SfPdfViewer: reads the document with PdfPig for its page count and errors.
using UglyToad.PdfPig;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Exceptions;

namespace Syncfusion.Maui.PdfViewer
{
    public class DocumentLoadFailedEventArgs : EventArgs
    {
        public DocumentLoadFailedEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public class AnnotationSettings
    {
        public bool IsLocked { get; set; }
    }

    public class SfPdfViewer : ContentView
    {
        public static readonly BindableProperty DocumentSourceProperty = BindableProperty.Create(nameof(DocumentSource), typeof(object), typeof(SfPdfViewer), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfPdfViewer)bindable).Load(newValue as Stream));

        public bool IsOutlineViewVisible { get; set; } = true;

        public AnnotationSettings AnnotationSettings { get; } = new AnnotationSettings();

        public event EventHandler<DocumentLoadFailedEventArgs> DocumentLoadFailed;

        public int PageCount { get; private set; }

        public int PageNumber { get; private set; }

        public object DocumentSource
        {
            get => GetValue(DocumentSourceProperty);
            set => SetValue(DocumentSourceProperty, value);
        }

        public void LoadDocument(byte[] bytes)
        {
            DocumentSource = new MemoryStream(bytes);
        }

        /// <summary>
        /// Only records the number and silently ignores one outside 1 to PageCount; nothing
        /// scrolls, since this stub draws no pages.
        /// </summary>
        public void GoToPage(int pageNumber)
        {
            if (pageNumber >= 1 && pageNumber <= PageCount)
            {
                PageNumber = pageNumber;
            }
        }

        void Load(Stream stream)
        {
            PageCount = 0;
            PageNumber = 0;
            if (stream == null)
            {
                return;
            }
            string error;
            try
            {
                MemoryStream copy = new MemoryStream();
                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }
                stream.CopyTo(copy);
                using (PdfDocument doc = PdfDocument.Open(copy.ToArray()))
                {
                    PageCount = doc.NumberOfPages;
                    PageNumber = PageCount > 0 ? 1 : 0;
                }
                return;
            }
            catch (PdfDocumentEncryptedException)
            {
                error = "Can't open an encrypted document. The password is invalid.";
            }
            catch (PdfDocumentFormatException)
            {
                error = "Invalid cross reference table.";
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            DocumentLoadFailed?.Invoke(this, new DocumentLoadFailedEventArgs(error));
        }
    }
}
