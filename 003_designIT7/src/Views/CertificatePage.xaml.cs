/*
 * Shows a PDF certificate in a popup sized to 97 percent of its parent, and lets the user save a
 * copy, email it or close the popup. The constructor loads the PDF path into a WebView in mGrid's
 * first cell. It also keeps the path, file name and design flag for the button handlers. Saving
 * reads the whole PDF into memory and passes it to the platform file saver, while sending passes
 * the path and flag to Globals.
 */
using CommunityToolkit.Maui.ApplicationModel;
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Graphics.Platform;
using designIT7.Services;

namespace designIT7.Views;

public partial class CertificatePage : Popup
{
    public eCloseJob PopupResult;
    public SaveService saveService;
    public string PDFPath;
    private WebView wv;
    private string mFilename;
    private bool mIsDesignCerti;

    public CertificatePage(string filname,bool Isdesign,string pdfPath, double parentwidth, double parentheight)
    {
        InitializeComponent();

        // For a 1000 by 800 parent this gives 970 by 776.
        this.Size = new Size(parentwidth * 0.97, parentheight * 0.97);
        this.wv = new WebView
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = Colors.AliceBlue
        };
        this.wv.Source = pdfPath;
        mGrid.Add(this.wv, 0, 0);
        this.PDFPath = pdfPath;
        this.mFilename = filname;
        this.mIsDesignCerti = Isdesign;

        // Hiding the send button keeps users from starting an email on devices that cannot compose
        // one.
        if (Email.Default.IsComposeSupported == false)
        {
            this.btnSend.IsVisible=false;
        }
    }

    #region INotifyPropertyChanged
    protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

    }
    #endregion

    #region Private methods
    private async Task<string> SavePDF()
    {
        string filename = this.mFilename + ".pdf";
        if (string.IsNullOrEmpty(filename))
        {
            filename = "Tempfilename.dit";
        }
        // This is only the folder the save dialog starts in, and the project folder is used when
        // it is blank.
        string tmpPath = FileSystem.Current.AppDataDirectory;
        if (string.IsNullOrWhiteSpace(tmpPath))
        {
            tmpPath = Globals.GetProjectFolder().FullName;
        }
        using var pdfStream = new FileStream(this.PDFPath, FileMode.Open, FileAccess.Read);

        // Ensure the pdfStream's position is at the beginning
        pdfStream.Seek(0, SeekOrigin.Begin);

        // Read the pdfStream into a byte array
        using BinaryReader br = new BinaryReader(pdfStream);
        // The whole file is buffered, so its length must fit in an int for the cast below.
        byte[] bytes = new byte[pdfStream.Length];
        br.Read(bytes, 0, (int)pdfStream.Length);
        // Create a MemoryStream from the byte array
        using MemoryStream ms = new MemoryStream(bytes);
        // Save the pdf stream to the device
        var result = await FileSaver.Default.SaveAsync(tmpPath, filename, ms);

        return filename;
    }

    #endregion

    #region EventHandlers
    private void btnSend_Clicked(object sender, EventArgs e)
    {
        Globals.EmailDesignCertificate(this.PDFPath, this.mIsDesignCerti);
    }

    private async void btnSave_Clicked(object sender, EventArgs e)
    {
        string filepath=await this.SavePDF();
    }

    private void btnClose_Clicked(object sender, EventArgs e)
    {
        // Cancel is recorded before closing so that code reading PopupResult after the popup
        // closes sees it.
        this.PopupResult = eCloseJob.Cancel;
        this.Close();
    }
    #endregion

    protected override Task OnClosed(object result, bool wasDismissedByTappingOutsideOfPopup, CancellationToken token = default)
    {
        return base.OnClosed(result, wasDismissedByTappingOutsideOfPopup, token);
    }
}
