/*
 * Page titled Health and safety whose content is a NewOSHPage, with the back-button style passed
 * to the base page.
 */
using designIT7.Views.PDFViews;

namespace designIT7.Views.MenuPages; 

public class OHSPage : BaseContentPage
{
    public OHSPage(CustomControls.designITNavigationPage.eBackButtonStyle backbuttonstyle) : base(backbuttonstyle)
    {
        Title = "Health and safety";
        Content = new NewOSHPage();
    }

}
