/*
 * Shows one member's quantity entry: number and length entries and a treatment picker bound to a
 * MemberDetailItemViewModel. Below them are an Add button, the list of quantities already entered
 * with a Delete button on each, and the total. OpenMember must run before Add or Delete is used,
 * because both pass the member it stores. Each Add and Delete asks the model to change the
 * quantities and then recalculate the total that the bottom label shows.
 */
using designIT7.Models;
using designIT7.ViewModels;
using solsaFen.Members;

namespace designIT7.Views;

/// <summary>
/// The quantities (number, length, treatment) entered for one member of the carbon schedule, with
/// their total lineal metres.
/// </summary>
public class EnvironmentImpactItem : ContentView
{
	private MemberDetailItemViewModel mViewModel;
	private MemberDetail mMember;
	private Label mlblTitle;
	private Picker mpckTreatment;

	public EnvironmentImpactItem()
	{
		mViewModel = new MemberDetailItemViewModel();
		BindingContext = mViewModel;
		mlblTitle = new Label();
		Globals.SetStyle(mlblTitle, "LabelHeading2");
		Entry txtNum = NewEntry(nameof(MemberDetailItemViewModel.EntryNum), "Number");
		Entry txtLength = NewEntry(nameof(MemberDetailItemViewModel.EntryLength), "Length (m)");
		mpckTreatment = new Picker { Title = "Treatment", WidthRequest = 150 };
		Globals.SetStyle(mpckTreatment, "Picker");
		mpckTreatment.SetBinding(Picker.SelectedItemProperty, nameof(MemberDetailItemViewModel.Treatment));
		Button btnAdd = new Button { Text = "Add" };
		Globals.SetStyle(btnAdd, "calsavikButton");
		btnAdd.Clicked += BtnAdd_Clicked;

		CollectionView list = new CollectionView();
		list.SetBinding(ItemsView.ItemsSourceProperty, nameof(MemberDetailItemViewModel.Quantities));
		// Each row shows the number, length, treatment and lineal metres of one quantity; every
		// label is 90 wide, so the columns line up across rows.
		list.ItemTemplate = new DataTemplate(() =>
		{
			HorizontalStackLayout row = new HorizontalStackLayout { Spacing = 5, Padding = 2 };
			foreach (string path in new[] { "NumberOff", "Length", "Treatment", "LinealMeters" })
			{
				Label lbl = new Label { WidthRequest = 90 };
				Globals.SetStyle(lbl, "Label");
				lbl.SetBinding(Label.TextProperty, path);
				row.Add(lbl);
			}
			Button btnDelete = new Button { Text = "Delete" };
			Globals.SetStyle(btnDelete, "calsavikButton");
			btnDelete.Clicked += BtnDelete_Clicked;
			row.Add(btnDelete);
			return row;
		});
		Label lblTotal = new Label();
		Globals.SetStyle(lblTotal, "LabelHeading2");
		lblTotal.SetBinding(Label.TextProperty, nameof(MemberDetailItemViewModel.Total));

		Content = new VerticalStackLayout
		{
			Spacing = 5,
			Padding = 5,
			Children = { mlblTitle, new HorizontalStackLayout { Spacing = 5, Children = { txtNum, txtLength, mpckTreatment, btnAdd } }, list, lblTotal }
		};
	}

	/// <summary>
	/// Shows the member's treatments and the quantities already entered for it.
	/// </summary>
	public void OpenMember(MemberDetail member)
	{
		mMember = member;
		mlblTitle.Text = member.MemberCode + " " + member.Description;
		// The second argument is true only when the member has no reference member.
		mViewModel.GetTreatments(member, member.ReferenceMember == null);
		// The items are set after GetTreatments, so the picker lists this member's treatments.
		mpckTreatment.ItemsSource = mViewModel.Treatments;
		double total = 0;
		mViewModel.RefreshQuantities(member, ref total);
	}

	private static Entry NewEntry(string path, string placeholder)
	{
		Entry ent = new Entry { Placeholder = placeholder, Keyboard = Keyboard.Numeric, WidthRequest = 90 };
		Globals.SetStyle(ent, "Entry");
		ent.SetBinding(Entry.TextProperty, path);
		return ent;
	}

	private void BtnAdd_Clicked(object sender, EventArgs e)
	{
		mViewModel.AddMemberQuantity(mMember);
		mViewModel.CalculateTotal();
	}

	private void BtnDelete_Clicked(object sender, EventArgs e)
	{
		// The Delete button's BindingContext is the quantity of its row, so the cast picks out the
		// entry to remove.
		mViewModel.RemoveQuantity((calsavikCS_MemberQuantity)((Button)sender).BindingContext, mMember);
		mViewModel.CalculateTotal();
	}
}
