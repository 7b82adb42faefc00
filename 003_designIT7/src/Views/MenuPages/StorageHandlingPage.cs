/*
 * Page titled Storage and handling whose content is a NewStorageView, with the back-button style
 * passed on to the base page.
 */
using designIT7.Views.PDFViews;

namespace designIT7.Views.MenuPages; 

public class StorageHandlingPage : BaseContentPage
{
    public StorageHandlingPage(CustomControls.designITNavigationPage.eBackButtonStyle backbuttonstyle) : base(backbuttonstyle)
    {
        Title = "Storage and handling";
        Content = new NewStorageView();
    }

}
