using designIT7.CustomControls;
using designIT7.ViewModels;
using solsaFen;
using solsaFen.Members;

namespace designIT7.Views.Calculators;

/// <summary>
/// The members a matrix calculator found, one row each with View and the follow-up checks the
/// calculator offers (web holes, concentrated loads, openings, special loads). Add puts the
/// selected member in the project, or hands it to the common member in post-process mode.
/// </summary>
public class DesktopCalculatorResultsView : ContentView
{
	public EventHandler<calsavikCS_MemberCalculator> PopMember;
	public EventHandler<calsavikCS_MemberCalculator> UpdatePop;
	public EventHandler<calsavikCS_MemberCalculator> AcceptSpecialMember;

	private CalculatorViewModel mViewModel;
	private DataEntryContentView mEntryView;
	private calsavikCS_MemberCalculator mMemberToReplace;
	private CollectionView mMembersList;
	private Button mbtnAdd;

	public DesktopCalculatorResultsView(CalculatorViewModel vm) : this(vm, null, null)
	{
	}

	public DesktopCalculatorResultsView(CalculatorViewModel vm, DataEntryContentView entry, calsavikCS_MemberCalculator memberToReplace)
	{
		mViewModel = vm;
		mEntryView = entry;
		mMemberToReplace = memberToReplace;
		bool isJoist = vm.CalculatorType == eCalculatorType.JoistCalculator;

		mMembersList = new CollectionView { SelectionMode = SelectionMode.Single, ItemsSource = vm.CalculatorMembers };
		mMembersList.SelectionChanged += (s, e) => mbtnAdd.IsEnabled = mMembersList.SelectedItem != null;
		mMembersList.ItemTemplate = new DataTemplate(() =>
		{
			FlexLayout row = new FlexLayout { Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap, Padding = 2 };
			Label lbl = new Label { WidthRequest = 300 };
			Globals.SetStyle(lbl, "Label");
			lbl.SetBinding(Label.TextProperty, "MemberDescription");
			row.Add(lbl);
			row.Add(RowButton("View", "", true));
			row.Add(RowButton("Web holes", "WebHoles", isJoist));
			row.Add(RowButton("Concentrated loads", "Concentrated", isJoist));
			row.Add(RowButton("Openings", "", !isJoist));
			calsavikButton btnSpecial = RowButton("Special loads", "Special", true);
			btnSpecial.SetBinding(VisualElement.IsVisibleProperty, "PostProcessVisible");
			row.Add(btnSpecial);
			return row;
		});

		mbtnAdd = new Button { IsEnabled = false };
		Globals.SetStyle(mbtnAdd, "calsavikButton");
		mbtnAdd.SetBinding(Button.TextProperty, nameof(CalculatorViewModel.AddText));
		mbtnAdd.SetBinding(VisualElement.IsVisibleProperty, nameof(CalculatorViewModel.AddToCertVisible));
		mbtnAdd.Clicked += BtnAdd_Clicked;

		Grid grd = new Grid { RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto) } };
		grd.Add(mMembersList, 0, 0);
		grd.Add(mbtnAdd, 0, 1);
		Content = grd;
	}

	/// <summary>
	/// Shows the view model's current member list again, after a calculation or a change to a
	/// member.
	/// </summary>
	public void DoRefresh()
	{
		mMembersList.ItemsSource = null;
		mMembersList.ItemsSource = mViewModel.CalculatorMembers;
	}

	/// <summary>
	/// Add stays off until a member is selected.
	/// </summary>
	public void DisableAdd()
	{
		mMembersList.SelectedItem = null;
		mbtnAdd.IsEnabled = false;
	}

	private calsavikButton RowButton(string text, string tag, bool visible)
	{
		calsavikButton btn = new calsavikButton { Text = text, Tag = tag, IsVisible = visible, Margin = 1 };
		Globals.SetStyle(btn, "calsavikButton");
		btn.Clicked += RowButton_Clicked;
		return btn;
	}

	private void RowButton_Clicked(object sender, EventArgs e)
	{
		calsavikButton btn = (calsavikButton)sender;
		calsavikCS_MemberCalculator member = (calsavikCS_MemberCalculator)btn.BindingContext;
		mMembersList.SelectedItem = member;
		if (btn.Text == "View")
		{
			PopMember?.Invoke(this, member);
		}
		else
		{
			UpdatePop?.Invoke(btn, member);
		}
	}

	private async void BtnAdd_Clicked(object sender, EventArgs e)
	{
		try
		{
			calsavikCS_MemberCalculator member = (calsavikCS_MemberCalculator)mMembersList.SelectedItem;
			if (member == null)
			{
				return;
			}
			if (mViewModel.IsPostProcess)
			{
				AcceptSpecialMember?.Invoke(this, member);
				return;
			}
			bool isNew = Globals.CurrentJobElement.CurrentJob == null;
			if (isNew)
			{
				Globals.CurrentJobElement.CurrentJob = await Globals.CreateNewProject();
			}
			if (await Globals.AddMemberToProject(member, mMemberToReplace))
			{
				mbtnAdd.IsEnabled = false;
				if (await Globals.AddToProjectMessage(isNew, member.MemberCode, "calculator"))
				{
					await Application.Current.MainPage.Navigation.PopAsync();
				}
			}
		}
		catch (Exception ex)
		{
			Globals.HandleException(ex, "DesktopCalculatorResultsView.Add");
		}
	}
}
