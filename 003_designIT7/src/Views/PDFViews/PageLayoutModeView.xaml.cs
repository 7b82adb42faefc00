/*
 * Shows a list with two page layout choices, preselects the first, and passes taps on it to
 * subscribers of ItemTapped; DisappearHighlight clears the selected entry.
 */
using System.Collections.Generic;
using Syncfusion.Maui.ListView;

namespace designIT7.Views.PDFViews;

public partial class PageLayoutModeView : ContentView
{
    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="PageLayoutModeView"/> class.
    /// </summary>
    public PageLayoutModeView()
    {
        Initialize();
    }
    #endregion

    public event EventHandler<ItemTappedEventArgs>? ItemTapped;

    internal void Initialize()
    {
        InitializeComponent();

        List<AnnotationButtonItem> layoutCollection = new List<AnnotationButtonItem>()
        {
            new AnnotationButtonItem() {Icon = "\ue796",IconName = "Continuous page"},
            new AnnotationButtonItem() {Icon = "\ue797",IconName = "Page by page"},
        };

        listView.ItemsSource = layoutCollection;
        // Set after ItemsSource so the selected item is one of the listed entries; index 0 makes
        // "Continuous page" the initial highlight.
        listView.SelectedItem = layoutCollection[0];
    }

    void SfListView_ItemTapped(object? sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        var _listView = sender as SfListView;
        if (_listView != null)
        {
            // The new args wrap the list view, not the original tap args, and this view is the
            // sender; nothing is raised if the sender is not an SfListView.
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(_listView));
        }
    }
    internal void DisappearHighlight()
    {
        // Clears only the selection; the items stay in the list.
        listView.SelectedItem = null;
    }
}
