/*
 * Lists a calculator's members with their lowest strength and rigidity ratios and a row of buttons
 * for each. Events let the host show a member or run a follow-up check on it. Add either hands the
 * selected member back in post-process mode or puts it into the project, creating a project first
 * when none is open. The row buttons select their member before they act, so Add uses the last
 * member the user touched.
 */
using CommunityToolkit.Maui.Views;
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
	/// <summary>
	/// PopMember fires for View. UpdatePop fires for the other checks and passes on updates from
	/// the openings popup. AcceptSpecialMember fires for Add in post-process mode.
	/// </summary>
	public EventHandler<calsavikCS_MemberCalculator> PopMember;
	public EventHandler<calsavikCS_MemberCalculator> UpdatePop;
	public EventHandler<calsavikCS_MemberCalculator> AcceptSpecialMember;

	private CalculatorViewModel mViewModel;
	private DataEntryContentView mEntryView;
	/// <summary>
	/// Passed to the project together with the chosen member on Add; it is null when the short
	/// constructor is used.
	/// </summary>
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
		// Web holes, concentrated loads and special loads are offered only for joists, and special
		// loads are not offered in post-process mode.
		bool isJoist = vm.CalculatorType == eCalculatorType.JoistCalculator;

		mMembersList = new CollectionView { SelectionMode = SelectionMode.Single, ItemsSource = vm.CalculatorMembers };
		mMembersList.SelectionChanged += (s, e) => mbtnAdd.IsEnabled = mMembersList.SelectedItem != null;
		mMembersList.ItemTemplate = new DataTemplate(() =>
		{
			FlexLayout row = new FlexLayout { Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap, Padding = 2 };
			Label lbl = new Label { WidthRequest = 300 };
			Globals.SetStyle(lbl, "Label");
			lbl.SetBinding(Label.TextProperty, nameof(calsavikCS_MemberCalculator.ProductAndSectionPretty));
			Label lblRatios = new Label { WidthRequest = 300 };
			Globals.SetStyle(lblRatios, "Label");
			// The ratio label is filled when its row is bound to a member, because its text and
			// colour are worked out in code rather than bound.
			lblRatios.BindingContextChanged += (s, e) => ShowRatios(lblRatios);
			row.Add(lbl);
			row.Add(lblRatios);
			row.Add(RowButton("View", "", true));
			row.Add(PostButton("Web holes", "WebHoles", isJoist));
			row.Add(PostButton("Concentrated loads", "Concentrated", isJoist));
			row.Add(PostButton("Special loads", "Special", isJoist && !vm.IsPostProcess));
			row.Add(PostButton("Openings and brackets", "PostProcess", vm.PostProcessLabelVisible));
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
		// Clearing the source first makes the list rebuild even when the view model returns the
		// same collection object.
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

	/// <summary>
	/// A follow-up check, shown while the member offers them (not in the sub-member list).
	/// </summary>
	private calsavikButton PostButton(string text, string tag, bool offered)
	{
		calsavikButton btn = RowButton(text, tag, offered);
		// A button that is offered still shows only while the member's PostProcessVisible is true;
		// a button that is not offered stays hidden.
		if (offered)
		{
			btn.SetBinding(VisualElement.IsVisibleProperty, nameof(calsavikCS_MemberCalculator.PostProcessVisible));
		}
		return btn;
	}

	/// <summary>
	/// The lowest strength and rigidity ratios of the member; a ratio under 1 fails.
	/// </summary>
	private static void ShowRatios(Label lbl)
	{
		if (lbl.BindingContext is calsavikCS_MemberCalculator member && member.ResultsBase() is calsavikCS_Results res)
		{
			double strength = res.LowestStrengthRatio;
			double rigidity = (double)res.LowestRigidityRatio;
			// Each cantilever longer than zero adds its own ratios, and the lowest value counts: a
			// span strength of 1.20 with a cantilever A strength of 0.95 shows 0.95, marked as
			// failing in red.
			if (member.ScenarioDesign.CantileverALength() > 0)
			{
				strength = Math.Min(strength, res.LowestOH1StrengthRatio);
				rigidity = Math.Min(rigidity, (double)res.LowestOH1RigRatio);
			}
			if (member.ScenarioDesign.CantileverBLength() > 0)
			{
				strength = Math.Min(strength, res.LowestOH2StrengthRatio);
				rigidity = Math.Min(rigidity, (double)res.LowestOH2RigRatio);
			}
			bool fails = strength < 1 || rigidity < 1;
			lbl.Text = $"Strength ratio {strength:0.00}, rigidity ratio {rigidity:0.00}" + (fails ? " - fails" : " - passes");
			lbl.TextColor = fails ? Colors.Red : Colors.Black;
		}
	}

	private async void RowButton_Clicked(object sender, EventArgs e)
	{
		calsavikButton btn = (calsavikButton)sender;
		// The button's binding context is the row's member, and it is also selected so Add can use
		// it.
		calsavikCS_MemberCalculator member = (calsavikCS_MemberCalculator)btn.BindingContext;
		mMembersList.SelectedItem = member;
		if (btn.Text == "View")
		{
			PopMember?.Invoke(this, member);
		}
		else if (btn.Tag == "PostProcess")
		{
			Popups.CalcPostProcessPopup popup = new Popups.CalcPostProcessPopup(member, mViewModel, 300, 0, btn);
			popup.UpdatePop += (s, m) => UpdatePop?.Invoke(s, m);
			await Application.Current.MainPage.ShowPopupAsync(popup);
		}
		else
		{
			// The other checks go straight to the host, with the button as sender so the host can
			// tell which check was asked for.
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
			// Read before a project is created here, so the message is told whether this add
			// started the project.
			bool isNew = Globals.CurrentJobElement.CurrentJob == null;
			if (isNew)
			{
				Globals.CurrentJobElement.CurrentJob = await Globals.CreateNewProject();
			}
			if (await Globals.AddMemberToProject(member, mMemberToReplace))
			{
				// Add stays off after a successful add until the user selects a member again.
				mbtnAdd.IsEnabled = false;
				if (await Globals.AddToProjectMessage(isNew, member.MemberCode, "calculator"))
				{
					// The page is left only when the message returns true.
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
