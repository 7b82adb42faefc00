/*
 * Lays out the project's member list on the left. On the right is a calculator search with its
 * results, above a host that shows either the system's quick menu or the full screen menu. Picks
 * from either menu and from the search all go through MenuItemSelected, which pushes a calculator
 * page or a simple screen page. The member list's events open, show and remove members or edit the
 * project, and the list reloads its designs each time the page appears.
 */
using designIT7.CustomControls;
using designIT7.Models;
using designIT7.ViewModels;
using designIT7.Views.MenuPages;
using galriTia;
using solsaFen;
using solsaFen.Members;

namespace designIT7.Views.ProjectPages;

/// <summary>
/// Desktop workspace of the open project: its member list beside the quick or the full menu of the
/// project's system and a search over every calculator screen. A picked screen opens its calculator.
/// </summary>
public class NewDesktopProjectPage : BaseProjectPage
{
	private calsavikEnumSystem mSystem;
	private MemberListView mMemberList;
	private DesktopProjectViewModel mSearchModel;
	private View mFastMenu;
	private ScreenMenuView mFullMenu;
	private ContentView mMenuHost = new ContentView();

	public NewDesktopProjectPage(calsavikEnumSystem system) : base(system, designITNavigationPage.eBackButtonStyle.Back)
	{
		mSystem = system;
		TitleType = eTitleType.ShowProjectFileName;
		// With no current job, the name in the title is left blank.
		Title = "Project: " + Globals.CurrentJobElement.CurrentJob?.ProjectName;

		mMemberList = new MemberListView();
		mMemberList.PerformRefresh += (s, e) => mMemberList.ViewModel.ReloadDesigns();
		mMemberList.OptionsClicked += MemberList_OptionsClicked;
		mMemberList.OpenMember += MemberList_OpenMember;
		mMemberList.OpenDesign += MemberList_OpenMember;
		mMemberList.PopMember += MemberList_PopMember;
		mMemberList.RemoveDesign += MemberList_RemoveDesign;

		View menu;
		// Commercial gets the commercial quick menu and every other system gets the houses one.
		// Both menus are built once here and then swapped in mMenuHost.
		if (system == calsavikEnumSystem.Commercial)
		{
			FastMenuView_Commercial comm = new FastMenuView_Commercial();
			comm.MenuItemSelected += MenuItemSelected;
			menu = comm;
		}
		else
		{
			FastMenuView_Houses houses = new FastMenuView_Houses();
			houses.MenuItemSelected += MenuItemSelected;
			menu = houses;
		}

		mFastMenu = menu;
		mFullMenu = new ScreenMenuView(system);
		mFullMenu.MenuItemSelected += MenuItemSelected;
		// The switch reads UseFastMenu from the list's model when the event fires.
		mMemberList.FastMenuSelected += (s, e) => ShowMenu(mMemberList.ViewModel.UseFastMenu);

		mSearchModel = new DesktopProjectViewModel();
		SearchBar search = new SearchBar { Placeholder = "Search calculators" };
		// Adding a member shows the menu the list asks for and moves focus to the search box.
		mMemberList.AddMember += (s, useFastMenu) =>
		{
			ShowMenu(useFastMenu);
			search.Focus();
		};
		// Each text change reruns the search on the model, whose SearchResults the list below
		// shows.
		search.TextChanged += (s, e) => mSearchModel.RefreshMenuList(e.NewTextValue);
		CollectionView results = new CollectionView { SelectionMode = SelectionMode.Single, ItemsSource = mSearchModel.SearchResults, MaximumHeightRequest = 200 };
		results.ItemTemplate = new DataTemplate(() =>
		{
			Label lbl = new Label { Padding = 3 };
			Globals.SetStyle(lbl, "Label");
			lbl.SetBinding(Label.TextProperty, "Text");
			return lbl;
		});
		results.SelectionChanged += (s, e) =>
		{
			if (results.SelectedItem is calsavikSCR_MenuItem item)
			{
				// Clearing the selection before opening lets the same result be picked again
				// later.
				results.SelectedItem = null;
				MenuItemSelected(results, item);
			}
		};

		// Two columns split 2:3. The member list spans all three rows on the left, while search,
		// results and menu stack on the right, with the menu taking the remaining height.
		Grid grd = new Grid
		{
			ColumnSpacing = 5,
			Padding = 5,
			ColumnDefinitions = { new ColumnDefinition(new GridLength(2, GridUnitType.Star)), new ColumnDefinition(new GridLength(3, GridUnitType.Star)) },
			RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) }
		};
		grd.Add(mMemberList, 0, 0);
		Grid.SetRowSpan(mMemberList, 3);
		grd.Add(search, 1, 0);
		grd.Add(results, 1, 1);
		Label noResults = new Label { Text = "No calculators found", BindingContext = mSearchModel };
		Globals.SetStyle(noResults, "Label");
		noResults.SetBinding(IsVisibleProperty, nameof(DesktopProjectViewModel.NoResults));
		// The no-results label shares the results cell and has the search model as its own
		// BindingContext, so NoResults decides when it shows.
		grd.Add(noResults, 1, 1);
		grd.Add(mMenuHost, 1, 2);
		// The menu shown at start follows the list's current choice.
		ShowMenu(mMemberList.ViewModel.UseFastMenu);
		Content = grd;
	}

	/// <summary>
	/// The quick menu of the project's system, or the full menu of every calculator screen.
	/// </summary>
	private void ShowMenu(bool useFastMenu)
	{
		mMenuHost.Content = useFastMenu ? mFastMenu : mFullMenu;
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		// Reloading here refreshes the list after the user returns from a calculator, member or
		// project page.
		mMemberList.ViewModel.ReloadDesigns();
	}

	/// <summary>
	/// Engineered screens (ENG_*) open the span and load calculator of their member kind; every
	/// other screen opens as a simple calculator screen.
	/// </summary>
	private async void MenuItemSelected(object sender, calsavikSCR_MenuItem item)
	{
		try
		{
			DITMenuItem mi = new DITMenuItem { Screen = item.ScreenID, TopMenu = item.TopMenu, Text = item.Text };
			// With no current job, the supplier preference passes as an empty string.
			string supplier = Globals.CurrentJobElement.CurrentJob?.SupplierPreference ?? "";
			Page page;
			if (item.ScreenID.StartsWith("ENG_"))
			{
				// For example, "ENG_BEARER" gives BEARER, an ENG_ id holding LINTEL gives
				// LINTEL_LOWER, and any other ENG_ id gives FLOOR_JOIST. BEARER is checked first,
				// so an id holding both words counts as a bearer.
				eCalculatorType calcType = item.ScreenID.Contains("BEARER") ? eCalculatorType.BEARER
					: item.ScreenID.Contains("LINTEL") ? eCalculatorType.LINTEL_LOWER : eCalculatorType.FLOOR_JOIST;
				page = new CalculatorContentPage(mSystem, calcType, supplier, mi, designITNavigationPage.eBackButtonStyle.Back, false);
			}
			else
			{
				page = new SimpleContentPage(mSystem, supplier, mi, designITNavigationPage.eBackButtonStyle.Back);
			}
			await Navigation.PushAsync(page);
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "NewDesktopProjectPage.MenuItemSelected");
		}
	}

	/// <summary>
	/// Options shows the project's details, specifier and defaults for editing.
	/// </summary>
	private async void MemberList_OptionsClicked(object sender, EventArgs e)
	{
		calsavikCS_Job job = Globals.CurrentJobElement.CurrentJob;
		ProjectDetailsView details = new ProjectDetailsView();
		details.ProjectDetailsViewInit(job, this);
		SpecifierView specifier = new SpecifierView();
		specifier.SpecifierViewInit(job, false);
		ProjectDefaultsView defaults = new ProjectDefaultsView();
		defaults.ProjectDefaultsViewInit(job, this, false);
		// The defaults can be changed only while the project has no members.
		defaults.SetEnabled(job.Members.Count == 0);
		BaseContentPage page = new BaseContentPage(designITNavigationPage.eBackButtonStyle.Back)
		{
			Title = "Project",
			Content = new ScrollView { Content = new VerticalStackLayout { details, specifier, defaults } }
		};
		await Navigation.PushAsync(page);
	}

	/// <summary>
	/// A calculator member opens again in its calculator, and a simple screen's member on its screen
	/// with its inputs, where it can be recalculated and updated; any other member is shown.
	/// </summary>
	private async void MemberList_OpenMember(object sender, calsavikCS_MemberBase member)
	{
		if (member is calsavikCS_MemberCalculator calc)
		{
			// Bearer and lower-lintel screens map back to their calculator, and any other
			// calculator screen reopens as a floor joist, paired below with the matching ENG_
			// screen name.
			eCalculatorType calcType = calc.ScreenId == calsavikEnumScreenNames.BearerCalc ? eCalculatorType.BEARER
				: calc.ScreenId == calsavikEnumScreenNames.LintelLowerCalc ? eCalculatorType.LINTEL_LOWER : eCalculatorType.FLOOR_JOIST;
			DITMenuItem mi = new DITMenuItem { Screen = calcType == eCalculatorType.BEARER ? "ENG_BEARER" : calcType == eCalculatorType.LINTEL_LOWER ? "ENG_LINTEL" : "ENG_JOIST" };
			CalculatorContentPage page = new CalculatorContentPage(mSystem, calcType, Globals.CurrentJobElement.CurrentJob?.SupplierPreference ?? "", mi, designITNavigationPage.eBackButtonStyle.Back, false, calc);
			// The fields are loaded and the spans and supports finalised before the page is
			// pushed.
			page.LoadScreenFields(calc);
			page.FinaliseSpansAndSupports();
			await Navigation.PushAsync(page);
			return;
		}
		// Plain members whose screen id comes at or after FLOORJOISTNOLOAD in the enum order
		// reopen on their screen; here the page is pushed first and its fields loaded afterwards.
		if (member is calsavikCS_Member && member.ScreenId >= calsavikEnumScreenNames.FLOORJOISTNOLOAD)
		{
			SimpleContentPage page = new SimpleContentPage(mSystem, Globals.CurrentJobElement.CurrentJob.SupplierPreference, new DITMenuItem { Screen = member.ScreenId.ToString() }, designITNavigationPage.eBackButtonStyle.Back, "", member);
			await Navigation.PushAsync(page);
			page.LoadScreenFields(member);
			return;
		}
		// Any other member, including a plain member with an earlier screen id, opens on a
		// MemberPage.
		await Navigation.PushAsync(new MemberPage(member));
	}

	private async void MemberList_PopMember(object sender, calsavikCS_MemberBase member)
	{
		// The popup is sized from this page's current width and height.
		await Application.Current.MainPage.ShowPopupAsync(new Popups.MemberPopView(member, Width, Height));
	}

	private async void MemberList_RemoveDesign(object sender, calsavikCS_MemberBase member)
	{
		// Only a "Yes" answer removes the member and reloads the list; any other answer leaves the
		// project unchanged.
		if (await Globals.AskQuestion("Remove member " + member.MemberCode + " from the project?", "Yes", "No") == "Yes")
		{
			Globals.CurrentJobElement.CurrentJob.Members.Remove(member);
			mMemberList.ViewModel.ReloadDesigns();
		}
	}
}
