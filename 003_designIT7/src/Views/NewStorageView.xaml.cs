/*
 * Builds a storage and handling view holding one button, which opens the storage and handling PDF
 * on a viewer page pushed onto the app's main navigation stack.
 */
using calsavikScreen_MAUI;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using designIT7.Views.PDFViews;
using Syncfusion.Maui.PdfViewer;
using Newtonsoft.Json;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using System.Net.Mail;
using SmtpClient = System.Net.Mail.SmtpClient;

namespace designIT7.Views;

public partial class NewStorageView : ContentView
{
    public NewStorageView()
    {
        InitializeComponent();
        lblTitle.Text = "Storage And Handling";
        // Background is set after BackgroundColor and uses the PrimaryBtnStyle resource. If that
        // resource is not a Brush, the as-cast yields null.
        var NewSupport = new Button
        {
            Text = "Storage And Handling View",
            TextColor = Color.FromArgb("#FF004D76"),
            BackgroundColor = Color.FromArgb("#FF91BFDB"),
            Background = Application.Current.Resources["PrimaryBtnStyle"] as Brush,
            FontSize = 18,
            CornerRadius = 10,
            Margin = 5
        };
        NewSupport.Clicked += (s, e) => {

            Application.Current.MainPage.Navigation.PushAsync(new SyncPDFNavPage(Globals.GetResourceString("DOCUMENTSURI") + "meyspan_storage_handling.pdf"));
        };
        mGrid.Children.Add(NewSupport);
        // Row 0 and column 0 place the button in the top-left cell of mGrid.
        Grid.SetRow(NewSupport, 0);
        Grid.SetColumn(NewSupport, 0);
    }
}
