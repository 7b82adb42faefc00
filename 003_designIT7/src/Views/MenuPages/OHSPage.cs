using designIT7.Views.PDFViews;

namespace designIT7.Views.MenuPages; 

/// <summary>
/// Safety data page; all behaviour comes from BaseContentPage.
/// </summary>
public class OHSPage : BaseContentPage
{
    
}
