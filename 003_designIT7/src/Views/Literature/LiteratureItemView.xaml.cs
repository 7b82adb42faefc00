/*
 * Opens a literature item's PDF on its own page. The view binds itself to a new detail view model.
 * DisplayLiterature wraps a PDF navigation view in a fresh page and pushes it onto the main page's
 * navigation stack. Any failure goes to the global exception handler.
 */
using Microsoft.Maui.Controls;
using System;

namespace designIT7.Views.Literature;

public partial class LiteratureItemView : ContentView {
    ViewModels.DetailItemViewModel ViewModel;
    WebView? wv;
    string? pdfurl;
    public LiteratureItemView() {
        InitializeComponent();

        Microsoft.Maui.Controls.NavigationPage.SetBackButtonTitle(this, designIT7.Models.Constants.Back);

        ViewModel = new ViewModels.DetailItemViewModel();
        BindingContext = ViewModel;
    }

    public async void DisplayLiterature(designIT7.Models.LiteratureItem LitItm) {
        try {
            BaseContentPage nlitPg = new();

            // The PDF location is the item's folder path joined with its file name.
            PDFViews.SyncPDFNavView nav = new(System.IO.Path.Combine(LitItm.PDFPath, LitItm.PDF));
            nlitPg.Content = nav;
            await Application.Current!.MainPage!.Navigation.PushAsync(nlitPg);
        } catch (Exception ex) {
            Globals.HandleException(ex, "DisplayLiterature");
        }
    }           // End DisplayLiterature

}               // End public partial class LiteratureItemView : ContentView
