/*
 * Shows a project's members in a list bound to a view model built from that project, and shows a
 * centred message label instead when the project has none. The view model raises
 * ItemDetailSelected, which this view answers by pushing a details page. Deletes from the context
 * menu ask for confirmation, go through the view model, and then call RefreshList to reload and
 * check again for the empty case.
 */
namespace designIT7.Views.ProjectPages;

public partial class ProjectMembersView : ContentView
{
	bool isRowEven = false;
	ViewModels.ProjectMembersViewModel ViewModel;
	Microsoft.Maui.Controls.Label mlblNoMembers;
	/// <summary>
	/// Kept so RefreshList can test the project's member count after each reload.
	/// </summary>
	solsaFen.Members.calsavikCS_Job mProject;

	public ProjectMembersView(solsaFen.Members.calsavikCS_Job inProject)
	{
		mProject = inProject;
		InitializeComponent();
		ViewModel = new ViewModels.ProjectMembersViewModel(inProject);
		this.BindingContext = ViewModel;
		ViewModel.ItemDetailSelected += OnDetailsSelected;
		// Built once and reused whenever the list turns out to be empty.
		mlblNoMembers = new Microsoft.Maui.Controls.Label()
		{
			Text = "There are no members in this project.",
			TextColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["CALSAVIK80"],
			FontSize = 22,
			HorizontalOptions= LayoutOptions.FillAndExpand,
			VerticalOptions= LayoutOptions.FillAndExpand,
			HorizontalTextAlignment=Microsoft.Maui.TextAlignment.Center,
			VerticalTextAlignment= Microsoft.Maui.TextAlignment.Center

        };
	}

    public void RefreshList()
    {
        this.ViewModel.LoadItems();
		// Content goes back to the list first, so an earlier empty-state label is replaced once
		// members exist. It switches to the label only when Members is null or empty and
		// ItemsListView is a visual child of scrlItems.
		this.Content = ItemsListView;
		if (mProject.Members == null || mProject.Members.Count == 0)
			if (((IVisualTreeElement)this.scrlItems).GetVisualChildren().Contains(ItemsListView))
                this.Content = this.mlblNoMembers;
    }

    /// <summary>
    /// One flag serves the whole list and flips on every row that appears, so the first row keeps
    /// the default colour and every second row gets CALSAVIK10.
    /// </summary>
    void LV_ItemAppearing(object sender, EventArgs e)
    {
        if (isRowEven)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                viewCell.View.BackgroundColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["CALSAVIK10"];
            }
        }
        // The flag flips even when the cell has no View, so the alternation stays in step with the
        // rows that appear.
        isRowEven = !isRowEven;
    }
    private async void OnDetailsSelected(object sender, EventArgs<solsaFen.Members.calsavikCS_MemberBase> e)
    {
        var page = new Views.ResultDetails.ResultDetailsPhonePage(e.Value, true);
        await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PushAsync(page);
    }
    async void OnDelete(object sender, EventArgs e)
    {
        string swhat = await Globals.AskQuestion("Are you sure", "Yes", "No", "");
        // Only the exact reply "Yes" deletes; any other answer leaves the list unchanged.
        if (swhat == "Yes")
        {
            // The menu item's CommandParameter carries the member of the row it belongs to.
            MenuItem mi = (MenuItem)sender;
            this.ViewModel.DeleteMember((solsaFen.Members.calsavikCS_MemberBase)mi.CommandParameter);
            RefreshList();
        }
    }
    void Handle_ItemSelected(object sender, Microsoft.Maui.Controls.SelectedItemChangedEventArgs e)
    {
    }
    private void ItemsListView_ItemTapped(object? sender, ItemTappedEventArgs e)
    {
    }
    void MenuViewItem_Clicked(object sender, EventArgs e)
    {
    }
}
