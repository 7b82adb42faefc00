/*
 * Shows a literature list in the left column and the selected item's PDF in a white stack on the
 * right. Each selection replaces the stack's content with a new PDF view, so at most one viewer is
 * shown at a time. Cancel pops two pages off the main navigation stack.
 */
using designIT7.Models;
using designIT7.Views.PDFViews;

namespace designIT7.Views.Literature;

public partial class NewLiteraturePage : BaseContentPage {
    SyncPDFNavView? mView;
    Microsoft.Maui.Controls.StackLayout? mStack;
    public NewLiteraturePage() {
        this.TitleType = eTitleType.ShowTitleImg;
        this.InitializeComponent();

        LiteratureMasterView litMaster = new() {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };
        litMaster.LiteratureItemSelected += OnLiteratureSelected;

        mStack = new Microsoft.Maui.Controls.StackLayout {
            VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand,
            HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand,
            BackgroundColor = Colors.White,
        };

        mGrid.Add(litMaster, 0, 0);
        mGrid.Add(mStack, 1, 0);
        // The viewer stack spans two grid rows.
        Grid.SetRowSpan(mStack, 2);
    }


    private void OnLiteratureSelected(object sender, EventArgs<LiteratureItem> e) {
        try {
            LiteratureItem itemSelected = e.Value;
            // Clearing first removes the previous viewer before the new one is added.
            mStack?.Children.Clear();
            mView = new SyncPDFNavView(System.IO.Path.Combine(itemSelected.PDFPath, itemSelected.PDF)) {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Colors.White,
            };
            mStack?.Children.Add(mView);
        } catch (Exception ex) {
            Globals.HandleException(ex, "OnLiteratureSelected");
        }
    }

    async void btnCancel_Clicked(object sender, EventArgs e) {

        // Two pops remove this page and the page beneath it.
        await Application.Current!.MainPage!.Navigation.PopAsync();
        await Application.Current!.MainPage!.Navigation.PopAsync();
    }

}               // End Public Class NewLiteraturePage : BaseContentPage
