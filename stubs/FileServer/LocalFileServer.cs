// Stands in for the software's web servers (home page, literature, documents, adverts, registration form):
// serves the files shipped in FileServerFiles from this machine; a "name.pdf.txt" is served as "name.pdf",
// a PDF of its text drawn through PdfSharpCore when the server starts.
using System.Net;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace FileServer
{
    public static class LocalFileServer
    {
        static readonly object sLock = new object();
        static readonly Dictionary<string, byte[]> sPdfs = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        static HttpListener sListener;

        public static string Root { get; } = Path.Combine(AppContext.BaseDirectory, "FileServerFiles");

        public static string Address { get; private set; }

        // Serves the files at the address (e.g. http://127.0.0.1:8089/); false when the port is taken.
        public static bool Start(string address)
        {
            lock (sLock)
            {
                if (sListener != null && Address == address)
                {
                    return true;
                }
                Stop();
                if (sPdfs.Count == 0)
                {
                    foreach (string text in Directory.EnumerateFiles(Root, "*.pdf.txt", SearchOption.AllDirectories))
                    {
                        sPdfs[text.Substring(0, text.Length - 4)] = MakePdf(File.ReadAllLines(text));
                    }
                }
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add(address);
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException ex)
                {
                    Console.WriteLine("File server: " + address + ": " + ex.Message);
                    return false;
                }
                sListener = listener;
                Address = address;
                new Thread(() => Listen(listener)) { IsBackground = true, Name = "LocalFileServer" }.Start();
                return true;
            }
        }

        public static void Stop()
        {
            lock (sLock)
            {
                sListener?.Close();
                sListener = null;
                Address = null;
            }
        }

        static void Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        static void Serve(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
                string file = Path.GetFullPath(Path.Combine(Root, path.EndsWith('/') || path.Length == 0 ? path + "index.html" : path));
                byte[] body = null;
                if (file.StartsWith(Root + Path.DirectorySeparatorChar))
                {
                    body = sPdfs.TryGetValue(file, out byte[] pdf) ? pdf : File.Exists(file) ? File.ReadAllBytes(file) : null;
                }
                if (body == null)
                {
                    response.StatusCode = 404;
                    body = System.Text.Encoding.UTF8.GetBytes("Not found: /" + path);
                }
                else
                {
                    response.ContentType = Path.GetExtension(file).ToLowerInvariant() switch
                    {
                        ".html" => "text/html; charset=utf-8",
                        ".pdf" => "application/pdf",
                        ".svg" => "image/svg+xml",
                        _ => "text/plain; charset=utf-8",
                    };
                }
                response.ContentLength64 = body.Length;
                if (context.Request.HttpMethod != "HEAD")
                {
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("File server: " + ex.Message);
            }
            finally
            {
                response.Close();
            }
        }

        // The first line is the title; each further line a paragraph, wrapped to the page.
        static byte[] MakePdf(string[] lines)
        {
            Syncfusion.Pdf.Graphics.PdfFonts.Ensure();
            using PdfDocument document = new PdfDocument();
            document.Info.Title = lines.FirstOrDefault() ?? "";
            XFont title = new XFont("Arial", 16, XFontStyle.Bold);
            XFont body = new XFont("Arial", 11, XFontStyle.Regular);
            PdfPage page = document.AddPage();
            XGraphics graphics = XGraphics.FromPdfPage(page);
            double y = 60;
            for (int i = 0; i < lines.Length; i++)
            {
                XFont font = i == 0 ? title : body;
                foreach (string line in Syncfusion.Pdf.Graphics.PdfFonts.Wrap(lines[i], font, page.Width - 120))
                {
                    if (y > page.Height - 60)
                    {
                        graphics.Dispose();
                        page = document.AddPage();
                        graphics = XGraphics.FromPdfPage(page);
                        y = 60;
                    }
                    graphics.DrawString(line, font, XBrushes.Black, 60, y);
                    y += font.GetHeight() * 1.3;
                }
                y += 6;
            }
            graphics.Dispose();
            using MemoryStream stream = new MemoryStream();
            document.Save(stream, false);
            return stream.ToArray();
        }
    }
}
