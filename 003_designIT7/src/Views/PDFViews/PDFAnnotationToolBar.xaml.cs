/*
 * Data types for annotation toolbar buttons and for reporting which element was tapped.
 */
namespace designIT7.Views.PDFViews
{
    public class AnnotationButtonItem
    {
        public string Icon { get; set; }
        public string IconName { get; set; }
    }


    public class ItemTappedEventArgs : EventArgs
    {
        public View TappedItem;

        public ItemTappedEventArgs(IView view)
        {
            // The as cast leaves TappedItem null when the given IView is not a View.
            TappedItem = view as View;
        }
    }
}
