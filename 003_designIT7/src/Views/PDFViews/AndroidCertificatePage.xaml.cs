/*
 * Shows a PDF read from a file path in a viewer, lets the user email it or save a copy through the
 * file saver, and deletes the file when the page disappears. The path kept by the constructor is
 * shared by send, save and cleanup, so those actions depend on the file still existing while the
 * page is shown.
 */
using CommunityToolkit.Maui.Storage;

namespace designIT7.Views.PDFViews;

public partial class AndroidCertificatePage : ContentPage
{
    private string mPDFStream;

    public AndroidCertificatePage(string title,string pdfstream)
    {
        InitializeComponent();
        this.Title = title;

        // The pdfstream argument is a file path, and the whole file is read into one byte array
        // sized from the stream length before being handed to the viewer.
        FileStream sourceStream = new FileStream(pdfstream, FileMode.Open,
                                FileAccess.Read);
        sourceStream.Seek(0, SeekOrigin.Begin);

        // Read source stream
        BinaryReader br = new BinaryReader(sourceStream);
        byte[] ImageBuffer = new byte[sourceStream.Length];
        br.Read(ImageBuffer, 0, (int)sourceStream.Length);
        PDFViewer.LoadDocument(ImageBuffer);
        sourceStream.Flush();
        sourceStream.Close();

        // Keeping the path lets the send, save and delete steps reopen the same file later.
        mPDFStream = pdfstream;

        // On Mac the send button is hidden, so emailing is offered only on other devices.
        if (Globals.DeviceDisplayDetail == eDeviceDetail.Mac)
        {
            this.btnSend.IsVisible = false;
        }

        this.PDFViewer.IsOutlineViewVisible = false;
        this.PDFViewer.AnnotationSettings.IsLocked = true;
    }

    private async void btnSend_Clicked(object sender, EventArgs e)
    {
        Globals.EmailDesignCertificate(mPDFStream, true);
    }

    private async void SavePDF()
    {
        // The current job's project name is used when it is present, otherwise the page title, so
        // a project named "Hall" gives "Hall.pdf".
        string thefilename = (Globals.CurrentJobElement.CurrentJob?.ProjectName ?? Title) + ".pdf";

        if (string.IsNullOrEmpty(thefilename))
        {
            thefilename = "Tempfilename.dit";   
        }

        // The app data directory is passed as the initial folder, and the project folder is used
        // when that comes back blank.
        string targetedFolder
            = Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory;

        if (string.IsNullOrWhiteSpace(targetedFolder))
        {
            targetedFolder = Globals.GetProjectFolder().FullName;
        }


        FileStream sourceStream = new FileStream(mPDFStream, FileMode.Open,
                                 FileAccess.Read);
        sourceStream.Seek(0, SeekOrigin.Begin);

        // Read source stream
        BinaryReader br = new BinaryReader(sourceStream);
        byte[] ImageBuffer = new byte[sourceStream.Length];
        br.Read(ImageBuffer, 0, (int)sourceStream.Length);
        sourceStream.Close();

        // The saver gets an in-memory copy, so the source file is already closed before the save
        // runs.
        Stream target = new MemoryStream(ImageBuffer);

        //Save file in the target location using IFileSaver
        await FileSaver.Default.SaveAsync(targetedFolder, thefilename, target);
    }

    private async void btnSave_Clicked(object sender, EventArgs e)
    {
        SavePDF();
    }

    private void btnClose_Clicked(object sender, EventArgs e)
    {
        this.Navigation.PopAsync();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        try
        {
            // A failure here, such as the file already being gone, is ignored so that it does not
            // stop the page from being left.
            File.Delete(mPDFStream);
        }
        catch (Exception ex)
        {
            
        }
    }
}//class
