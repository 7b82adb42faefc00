using System.ComponentModel;
using Microsoft.Maui.Handlers;
namespace designIT7.Views.PDFViews;

public partial class SyncPDFNavView : ContentView
{
    /// <summary>
    /// view model for pdfs
    /// </summary>
    private ViewModels.PdfViewerViewModel mViewModel;
    /// <summary>
    /// gets linked to the pageNumberEntry to know which page to show 
    /// </summary>
    private int targetPageNumber;
    /// <summary>
    /// gets linked to the pageNumberEntry to know if the pagenumber has changed
    /// </summary>
    private bool pageNumberChanged;
    /// <summary>
    /// manual reset for event
    /// </summary>
    private ManualResetEvent manualResetEvent = new ManualResetEvent(false);
    /// <summary>
    /// sets up the view model for the given pdf
    /// </summary>
    public SyncPDFNavView(String pdfstring)
    {
        mViewModel = new ViewModels.PdfViewerViewModel(pdfstring);
        BindingContext = mViewModel;
        InitializeComponent();
    }

   
    /// <summary>
    /// # pagenumber entry setup
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PageNumberEntry_HandlerChanged(object sender, EventArgs e)
    {
        if (PageNumberEntry.Handler is not null)
        {
#if WINDOWS
            var nativeHandler = (EntryHandler)PageNumberEntry.Handler;
            // Selecting everything on focus makes the typed number replace the shown one.
            nativeHandler.PlatformView.GotFocus += (s, b) =>
            {
                nativeHandler.PlatformView.SelectAll();
            };
#endif
        }
    }
    /// <summary>
    /// # pagenumber entry setup - textchanged
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PageNumberEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Text set while the entry is not focused, such as the reset on unfocus, does not count as
        // user input.
        if (PageNumberEntry is not null && PageNumberEntry.IsFocused && !string.IsNullOrEmpty(PageNumberEntry.Text))
        {
            // On failure TryParse sets targetPageNumber to 0. Restoring the old text below
            // re-enters this handler and parses it again. If the old text was empty, 0 remains and
            // the range check rejects it.
            if (int.TryParse(PageNumberEntry.Text, out targetPageNumber))
            {
                pageNumberChanged = true;
                // Writing back normalises the input, e.g. "007" or " 7" become "7". The resulting
                // TextChanged parses to the same text, so it stops there.
                PageNumberEntry.Text = targetPageNumber.ToString();
            }
            else
            {
                PageNumberEntry.Text = e.OldTextValue;
            }
        }
    }
    /// <summary>
    /// # pagenumber entry setup
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PageNumberEntry_Unfocused(object sender, FocusEventArgs e)
    {
        // A null viewer leaves the entry empty.
        PageNumberEntry.Text = PdfViewer?.PageNumber.ToString();
    }
    /// <summary>
    /// # pagenumber entry setup - goto page number
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PageNumberEntry_Completed(object sender, EventArgs e)
    {
        // The flag is cleared only after a successful jump, so a rejected number can be corrected
        // and submitted again.
        if (pageNumberChanged && targetPageNumber != PdfViewer.PageNumber)
        {
            // page numbers shown in the ui start at one
            if (targetPageNumber > 0 && targetPageNumber <= PdfViewer.PageCount)
            {
                PdfViewer.GoToPage(targetPageNumber);
                pageNumberChanged = false;
            }
            else
            {
                // The dialog is queued, so the text reset and unfocus below run before it is
                // closed.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Globals.MessageBox("Error", "Invalid Page Number");
                });
                PageNumberEntry.Text = (PdfViewer.PageNumber).ToString();
            }
            PageNumberEntry.Unfocus();
        }
    }
    /// <summary>
    /// # unfocused back down
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Button_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (sender is Button button && e.PropertyName == nameof(Button.IsEnabled))
        {
            if (!button.IsEnabled)
            {
                button.Unfocus();
            }
            else
            {
                // Deferred to a later dispatch so the Normal state is applied after the enable
                // change has been handled.
                Dispatcher.DispatchDelayed(TimeSpan.FromMilliseconds(1), () =>
                {
                    VisualStateManager.GoToState(button, VisualStateManager.CommonStates.Normal);
                });
            }
        }
    }
    /// <summary>
    /// pdf handler
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PdfViewer_DocumentLoadFailed(object sender, Syncfusion.Maui.PdfViewer.DocumentLoadFailedEventArgs e)
    {
        // Only these two exact message texts are handled; any other load failure shows no message.
        if (e.Message == "Can't open an encrypted document. The password is invalid.")
        {
            // The document source is cleared so that the OK handler can assign the stream again
            // and retry the load.
            PdfViewer.DocumentSource = null;
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Globals.MessageBox("Incorrect Password", "The password you entered is incorrect. Please try again.");
            });
        }
        else if (e.Message == "Invalid cross reference table.")
        {
            // Display file corrupted error
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Globals.MessageBox("Error", "Failed to load the PDF document.");
            });
            if (this.BindingContext is ViewModels.PdfViewerViewModel viewModel)
            {
                // A null stream means the OK handler will not try to reload a damaged file.
                viewModel.PdfDocumentStream = null;
            }
        }
    }


    /// <summary>
    /// pdf handler for password
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MessageBox_OKClicked(object sender, EventArgs e)
    {
        if (this.BindingContext is ViewModels.PdfViewerViewModel viewModel)
        {
            // Ensure the Stream is loaded
            if (viewModel.PdfDocumentStream != null)
            {
                PdfViewer.DocumentSource = viewModel.PdfDocumentStream;
            }
        }
    }


    /// <summary>
    /// toggles the page layout picker
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void pageLayoutClicked(object sender, EventArgs e)
    {
        PageLayout.IsVisible = !PageLayout.IsVisible;
    }
    /// <summary>
    /// hides the page layout picker once a layout is chosen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PageLayoutModeChanged(object sender, ItemTappedEventArgs e)
    {
        if (this.BindingContext is ViewModels.PdfViewerViewModel viewModel)
        {
            PageLayout.IsVisible = false;
        }
    }

}
