/*
 * Builds in code a desktop results table bound to a ResultsSummaryViewModel that the view creates
 * itself. The table has a depth picker, a header row, a single-selection list, a selection label
 * and an Add button. Selecting a row stores the result in the view model and turns Add on. The
 * magnifier in a row selects that row, then raises DetailedResultsSelected and PopMember with a
 * member made from the result. Add opens a new project if none is open and adds or replaces the
 * member through Globals. It then raises MemberAdded and turns itself off again, unless an
 * exception was caught.
 */
using CommunityToolkit.Maui.Views;
using designIT7.ViewModels;
using solsaFen;
using solsaFen.Engineering_Simple;
using solsaFen.Members;

namespace designIT7.Views;

/// <summary>
/// Desktop list of the simple-design results (product and section with its ratios), filtered by
/// depth. View opens the member's details; Add puts the selected result in the project, replacing
/// the member given when there is one.
/// </summary>
public class ResultsSummaryDesktopView : ContentView
{
	public EventHandler MemberAdded;
	public EventHandler DetailedResultsSelected;
	public EventHandler<calsavikCS_MemberBase> PopMember;
	public ResultsSummaryViewModel viewModel;

	/// <summary>
	/// Null means Add puts in a new member and the button reads "Add to project". Otherwise this
	/// member goes to AddMemberToProject as the one to replace and the button reads "Update
	/// member".
	/// </summary>
	private calsavikCS_MemberBase mMemberToReplace;
	private CollectionView mResultsList;
	private Button mbtnAdd;

	public ResultsSummaryDesktopView(calsavikCS_MemberBase memberToReplace)
	{
		mMemberToReplace = memberToReplace;
		viewModel = new ResultsSummaryViewModel();
		BindingContext = viewModel;

		Picker pckDepth = new Picker { Title = "Depth" };
		Globals.SetStyle(pckDepth, "Picker");
		pckDepth.SetBinding(Picker.ItemsSourceProperty, nameof(ResultsSummaryViewModel.DepthOptions));
		pckDepth.SetBinding(Picker.SelectedItemProperty, nameof(ResultsSummaryViewModel.SelectedDepthOption));

		// The header and every item row come from ResultRow, so their columns line up at 6:2:2
		// star widths. The auto fourth column holds the magnifier only in item rows.
		Grid hdr = ResultRow();
		AddCell(hdr, new Label { Text = "Product and section" }, 0);
		AddCell(hdr, ExplainedLabel("Rigidity ratio", "RREXPLAINED"), 1);
		AddCell(hdr, ExplainedLabel("Capacity ratio", "CREXPLAINED"), 2);

		mResultsList = new CollectionView { SelectionMode = SelectionMode.Single };
		mResultsList.SetBinding(ItemsView.ItemsSourceProperty, nameof(ResultsSummaryViewModel.ResultsItems));
		mResultsList.SelectionChanged += ResultsList_SelectionChanged;
		mResultsList.ItemTemplate = new DataTemplate(() =>
		{
			Grid row = ResultRow();
			AddCell(row, BoundLabel("ProductAndSectionPretty"), 0);
			AddCell(row, BoundLabel("RigidityRatioSpansAndOHDisplay"), 1);
			AddCell(row, BoundLabel("CapacityRatioVeryPretty"), 2);
			// The button inherits the row's result as its BindingContext, which is how
			// BtnView_Clicked finds the result it belongs to.
			ImageButton btnView = new ImageButton { Source = "notemagnify.png", HeightRequest = 28, WidthRequest = 28 };
			btnView.Clicked += BtnView_Clicked;
			row.Add(btnView, 3, 0);
			return row;
		});

		Label lblSelected = BoundLabel(nameof(ResultsSummaryViewModel.SelectedMemberText));
		mbtnAdd = new Button { Text = mMemberToReplace == null ? "Add to project" : "Update member", IsEnabled = false };
		Globals.SetStyle(mbtnAdd, "calsavikButton");
		mbtnAdd.Clicked += BtnAdd_Clicked;

		// Rows from top to bottom: picker, header, the list taking whatever height is left,
		// selection text, Add button.
		Grid grd = new Grid
		{
			RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) }
		};
		grd.Add(pckDepth, 0, 0);
		grd.Add(hdr, 0, 1);
		grd.Add(mResultsList, 0, 2);
		grd.Add(lblSelected, 0, 3);
		grd.Add(mbtnAdd, 0, 4);
		Content = grd;
	}

	/// <summary>
	/// Add stays off until a result is selected.
	/// </summary>
	public void DisableAdd()
	{
		mbtnAdd.IsEnabled = false;
	}

	private static Grid ResultRow()
	{
		return new Grid
		{
			Padding = 2,
			ColumnDefinitions = { new ColumnDefinition(new GridLength(6, GridUnitType.Star)), new ColumnDefinition(new GridLength(2, GridUnitType.Star)), new ColumnDefinition(new GridLength(2, GridUnitType.Star)), new ColumnDefinition(GridLength.Auto) }
		};
	}

	private static void AddCell(Grid row, Label lbl, int col)
	{
		Globals.SetStyle(lbl, "Label");
		row.Add(lbl, col, 0);
	}

	/// <summary>
	/// A column heading whose tap explains the ratio (the engine's text under key).
	/// </summary>
	private static Label ExplainedLabel(string text, string key)
	{
		Label lbl = new Label { Text = text, TextDecorations = TextDecorations.Underline };
		TapGestureRecognizer tap = new TapGestureRecognizer();
		tap.Tapped += async (s, e) => await Application.Current.MainPage.ShowPopupAsync(new Popups.htmlPopup(CALSAVIKExternal.GetStringForAll(key), text + " Explained"));
		lbl.GestureRecognizers.Add(tap);
		return lbl;
	}

	private static Label BoundLabel(string path)
	{
		Label lbl = new Label();
		Globals.SetStyle(lbl, "Label");
		lbl.SetBinding(Label.TextProperty, path);
		return lbl;
	}

	private void ResultsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		// A cleared selection gives a null SelectedItem, which fails the pattern, so the view
		// model and Add keep their previous state.
		if (mResultsList.SelectedItem is calsavikCS_SimpleCalcResults result)
		{
			viewModel.SelectedResult = result;
			viewModel.SelectedMemberText = "Selected member: " + result.ProductAndSection.ToString();
			mbtnAdd.IsEnabled = true;
		}
	}

	private void BtnView_Clicked(object sender, EventArgs e)
	{
		try
		{
			// Setting SelectedItem raises SelectionChanged when the item differs, so the result is
			// stored in the view model and Add is enabled before DetailedResultsSelected and
			// PopMember fire.
			calsavikCS_SimpleCalcResults result = (calsavikCS_SimpleCalcResults)((ImageButton)sender).BindingContext;
			mResultsList.SelectedItem = result;
			DetailedResultsSelected?.Invoke(this, new EventArgs());
			PopMember?.Invoke(this, Globals.CurrentJobElement.CurrentAnalysis.SimpleDesign.CreateMember(result));
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "BtnView_Clicked");
		}
	}

	private async void BtnAdd_Clicked(object sender, EventArgs e)
	{
		try
		{
			bool isNew = false;
			// With no current job a project is created first, and isNew tells AddToProjectMessage
			// that it was.
			if (Globals.CurrentJobElement.CurrentJob == null)
			{
				isNew = true;
				Globals.CurrentJobElement.CurrentJob = await Globals.CreateNewProject();
			}
			calsavikCS_Member member = Globals.CurrentJobElement.CurrentAnalysis.SimpleDesign.CreateMember((calsavikCS_SimpleCalcResults)mResultsList.SelectedItem);
			if (await Globals.AddMemberToProject(member, mMemberToReplace))
			{
				MemberAdded?.Invoke(this, new EventArgs());
				if (await Globals.AddToProjectMessage(isNew, member.MemberCode, "results"))
				{
					await Application.Current.MainPage.Navigation.PopAsync();
				}
			}
			// Reached whether or not the member was added, so Add stays off until SelectionChanged
			// finds a result again.
			mbtnAdd.IsEnabled = false;
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "BtnAdd_Clicked");
		}
	}
}
