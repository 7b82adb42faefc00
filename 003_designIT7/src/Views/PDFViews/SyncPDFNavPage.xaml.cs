/*
 * Builds a page whose constructor creates a SyncPDFNavView for the given PDF name and stretches it
 * across the absMain absolute layout.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Syncfusion.Maui.PdfViewer;
using designIT7.Services;

namespace designIT7.Views.PDFViews
{
    public partial class SyncPDFNavPage : ContentPage
    {
        public SyncPDFNavPage(string pdfname)
        {
            InitializeComponent();

            SyncPDFNavView SyncPDFNav = new SyncPDFNavView(pdfname)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,

            };
            // All flags make the bounds proportional, so the Rect (0, 0, 1, 1) fills the whole
            // layout.
            AbsoluteLayout.SetLayoutFlags(SyncPDFNav, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(SyncPDFNav, new Rect(0, 0, 1, 1));

            absMain.Children.Add(SyncPDFNav);
        }


    }
}
