using System.Text.RegularExpressions;
using solsaFen.Members;

namespace designIT7.Services
{
    /// <summary>
    /// Writes an HTML report as a PDF of its text, one paragraph per block of the page, through
    /// the app's report writer; PDFComplete gives the file when done.
    /// </summary>
    public class IhtmlToPdfService
    {
        public event EventHandler<string> PDFComplete;

        public async void HtmlToPdf(string html, string pdfFileName)
        {
            try
            {
                // The conversion finishes after the call returns, as a platform's does.
                await Task.Yield();
                string body = Regex.Replace(html ?? "", "<(style|script)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                body = Regex.Replace(body, "<(br|/p|/h[1-6]|/tr|hr)[^>]*>", "\n", RegexOptions.IgnoreCase);
                body = Regex.Replace(body, "</t[dh]>", "  ", RegexOptions.IgnoreCase);
                body = System.Net.WebUtility.HtmlDecode(Regex.Replace(body, "<[^>]+>", ""));
                List<calsavikCS_DCElement> elements = body.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0)
                    .Select(l => (calsavikCS_DCElement)new calsavikCS_DCElementParagraph(l)).ToList();
                if (await new PrintReport(elements, pdfFileName).WritePDF())
                {
                    PDFComplete?.Invoke(this, pdfFileName);
                }
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, "HtmlToPdf");
            }
        }
    }
}
