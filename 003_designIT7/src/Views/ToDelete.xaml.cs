/*
 * Page that, on construction, makes sure a Staging folder exists in app data. It then starts
 * building a certificate PDF and shows it in a CertificatePage popup without waiting for the
 * result. When its entry gains focus, it opens a NumericKeyboardPopup. A key-press handler also
 * edits the same entry directly from string key values.
 */
using CommunityToolkit.Maui.Views;
using Syncfusion.DocIO.DLS;

namespace designIT7.Views;

public partial class ToDelete : ContentPage
{
    NumericKeyboardView numKey;
    WordDocument mDocument;
    IWParagraphStyle? style = null;
    public ToDelete()
    {
        InitializeComponent();
        numKey = new NumericKeyboardView();
        numKey.VerticalOptions = LayoutOptions.FillAndExpand;
        numKey.HorizontalOptions = LayoutOptions.FillAndExpand;
        string filePath = Path.Combine(FileSystem.Current.AppDataDirectory, "Staging");
        if (!Directory.Exists(filePath))
        {
            Directory.CreateDirectory(filePath);
        }
        DirectoryInfo d = new DirectoryInfo(filePath);
        mDocument = new WordDocument();
        show();
    }

    /// <summary>
    /// Declared async void, so the constructor returns at once and any error raised here does not
    /// reach the caller.
    /// </summary>
    public static async void show()
    {
        string pdfname = await Create();
        double FPageWidth = 600.0;
        double FPageHeight = 800.0;
        var Jobname = Globals.CurrentJobElement.CurrentJob.ProjectName;
        var popup = new CertificatePage(Jobname, true, @pdfname, FPageWidth, FPageHeight);

        var akk = await Application.Current.MainPage.ShowPopupAsync<CertificatePage>(popup);

    }

    public static async Task<string> Create()
    {
        string pdfname = "";
        pdfname = Globals.GetTempPDFName();
        Environmental_PDF pdf = new Environmental_PDF(pdfname);
        //This Calls the Generation of the PDF Document for certification of the Documents
        //Once the PDF is Created then it wws the File to Display in the Certificate Page
        var done = await pdf.WriteWordFile();
        // When WriteWordFile reports false, the generated name is dropped and an empty string is
        // returned instead.
        if (done)
        {
            return pdfname;
        }
        return "";
    }
    private void NumKey_OnKeyPresses(object sender, EventArgs<string> e)
    {

        string Value = e.Value;
        // Any key value containing "x" acts as backspace and removes one character; every other
        // value is appended, so "12" followed by "3" gives "123".
        if (Value.Contains("x"))
        {
            if (!string.IsNullOrEmpty(entry.Text))
            {
                entry.Text = entry.Text.Substring(0, entry.Text.Length - 1);
            }
        }
        else
        {
            entry.Text = entry.Text + Value;
        }
    }

    private async void Entry_Focused(object sender, FocusEventArgs e)
    {
        var vis = sender as View;
        // The true argument disables the decimal key; the focused view becomes both the keypad's
        // target and the popup's anchor.
        var v = new NumericKeyboardPopup((sender as View), true);
        v.Anchor = vis;
        await Application.Current.MainPage.ShowPopupAsync<NumericKeyboardPopup>(v);
    }

    private void entry_Unfocused(object sender, FocusEventArgs e)
    {
    }

    
}
