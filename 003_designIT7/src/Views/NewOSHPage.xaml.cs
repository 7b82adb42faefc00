/*
 * Builds a health and safety view whose buttons each open a safety data sheet or specification PDF
 * on a new viewer page pushed onto the navigation stack. The constructor loads the XAML, sets the
 * title, and then adds four gradient buttons to the SLBtn container. Every document path is the
 * DOCUMENTSURI resource string with a file name appended. Each button sets Commond,
 * ButtonActionCommand, or both, and each handler pushes a SyncPDFNavPage for its document.
 */
using calsavikScreen_MAUI;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using designIT7.Views.PDFViews;
using Syncfusion.Maui.PdfViewer;
using System.Collections.Generic;
using System.IO;

namespace designIT7.Views;

public partial class NewOSHPage : ContentView
{
    public NewOSHPage()
    {
        // InitializeComponent has to run first because lblTitle and SLBtn come from the XAML it
        // loads, so they are null before this call.
        InitializeComponent();

        lblTitle.Text = "Health and Safety";


        // The paths are built once here and captured by the handler lambdas below. Nothing is
        // inserted between the prefix and the file name, so any separator has to be part of the
        // DOCUMENTSURI resource value.
        var pdfName = Globals.GetResourceString("DOCUMENTSURI") + "Quadato-Timber-LVL-H2-Treated-SDS-CW-5292-76.pdf";
        var pdfName1 = Globals.GetResourceString("DOCUMENTSURI") + "Lorsatec_5308024221_SDS_PT-76.pdf";
        var pdfName2 = Globals.GetResourceString("DOCUMENTSURI") + "Lorsatec-Plytie-Live-PT-LVL_88-kg-m3_-17-12-2018.pdf";
        var button4 = new GradientButton
        {
            Text = "CALSAVIK (Quadato Timber) LVL H2 Glue-line Treated SDS",
            ImageSource = "1964041_329_rgb.png", // Path to your PNG
            CornerRadius = 10,
            Margin = 10,
            HeightRequest = 60,
            Commond = (s, e) => {

                // This pushes through the view's own Navigation property, and the returned task is
                // not awaited, so the handler returns before the page appears.
                Navigation.PushAsync(new SyncPDFNavPage(pdfName));
            },
            ButtonActions = new System.Collections.Generic.List<ButtonAction>
        {
            new ButtonAction { Name = "PDF", Icon = "pdf_icon_round.png" } // PNG Icon
        },
            ButtonActionCommand = (s, e) =>
            {

                Application.Current.MainPage.Navigation.PushAsync(new SyncPDFNavPage(Globals.GetResourceString("DOCUMENTSURI") + "Quadato-Timber-LVL-H2-Treated-SDS-CW-5292-76.pdf")); // Opens the URL
            }
        };
        SLBtn.Add(button4);
        // Buttons appear in SLBtn in the order of the Add calls, so this one sits below the first.
        var button1 = new GradientButton
        {
            Text = "CALSAVIK (Quadato Timber) PT76 SDS",
            ImageSource = "1964041_329_rgb.png", // Path to your PNG
            CornerRadius = 10,
            Margin = 10,
            HeightRequest = 60,
            Commond = (s, e) => {

                Navigation.PushAsync(new SyncPDFNavPage(pdfName1));
            },
            ButtonActions = new System.Collections.Generic.List<ButtonAction>
        {
            new ButtonAction { Name = "PDF", Icon = "pdf_icon_round.png" } // PNG Icon
        }
        };
        SLBtn.Add(button1);
        var button2 = new GradientButton
        {
            Text = "LORSATEC PLYTIE LIVE LVL SDS",
            ImageSource = "pdf_icon_round.png", // Path to your PNG
            CornerRadius = 10,
            Margin = 10,
            HeightRequest = 60,
            Commond = (s, e) => {

                Navigation.PushAsync(new SyncPDFNavPage(pdfName2));
            },
            ButtonActions = new System.Collections.Generic.List<ButtonAction>
        {
            new ButtonAction { Name = "PDF", Icon = "pdf_icon_round.png" } // PNG Icon
        }
        };
        SLBtn.Add(button2);
        var button3 = new GradientButton
        {
            Text = "LORSATEC SPECIFICATION",
            ImageSource = "pdf_icon_round.png", // Path to your PNG
            CornerRadius = 10,
            Margin = 10,
            HeightRequest = 60,
            ButtonActions = new System.Collections.Generic.List<ButtonAction>
        {
            new ButtonAction { Name = "PDF", Icon = "pdf_icon_round.png" } // PNG Icon
        },
            ButtonActionCommand = (s, e) =>
            {

                // This is the same storage and handling document that NewStorageView opens.
                Navigation.PushAsync(new SyncPDFNavPage(Globals.GetResourceString("DOCUMENTSURI") + "meyspan_storage_handling.pdf")); // Opens the URL
            }
        };
        SLBtn.Add(button3);
    }
}
