/*
 * A page that sets its title style, then places an OSH view and a storage view into the mGrid
 * defined in XAML. Its Cancel handler pops the page from the main navigation stack.
 */
using calsavikScreen_MAUI;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using designIT7.CustomControls;
using System.Runtime.CompilerServices;
using CommunityToolkit.Maui;
namespace designIT7.Views;

public partial class NewInformationView : BaseContentPage
{
    NewOSHPage mOSHPage;
    NewStorageView mStorageView;
    public NewInformationView()
    {

        // Set before InitializeComponent, so the title style is in place when the base page builds
        // its title.
        TitleType = eTitleType.ShowTitleImg;
        this.InitializeComponent();
        // We add in the Views for OSH and Storage that appear
        // Left and Rights of this (an inherited) page type
        NewOSHPage OSHPage = new NewOSHPage()
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = 3
        };
        NewStorageView StorageView = new NewStorageView()
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = 3
        };

        // The OSH view goes in column 0 and the storage view in column 2 of row 0, to the left and
        // right of the page's own content.
        mGrid.Add(OSHPage, 0, 0);
        mGrid.Add(StorageView, 2, 0);
    }
    private async  void btnCancel_Clicked(object sender, EventArgs e)
    {
        // Uses the main page's navigation stack, so this page must have been pushed with
        // PushAsync.
        await Application.Current.MainPage.Navigation.PopAsync();
    }
}
