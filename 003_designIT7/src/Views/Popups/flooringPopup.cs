/*
 * Shows a fixed-size popup with the design loads and the product at the top, a list of flooring
 * sections with their rigidity and capacity ratios, and Accept and Cancel buttons. Everything
 * binds to a CommercialFlooringViewModel made from the field and the load and spacing texts.
 * Accept runs the model's AcceptLoad command and is enabled by AcceptEnabled. The model's Accepted
 * event closes the popup with its event args as the result, while Cancel closes it with no result.
 */
using CommunityToolkit.Maui.Views;
using designIT7.Models;
using designIT7.ViewModels;
using galriTia;

namespace designIT7.Views.Popups;

/// <summary>
/// Chooses the commercial flooring for the given loads and joist spacing. Closes with the
/// CommercialFlooringEventArgs of the accepted flooring, or with nothing on Cancel.
/// </summary>
public class flooringPopup : Popup
{
	private CommercialFlooringViewModel mViewModel;

	public flooringPopup(calsavikSCR_InputFieldLabelAndCommand field, string deadLoad, string liveLoad, string spacing)
	{
		Size = new Size(520, 480);
		mViewModel = new CommercialFlooringViewModel(field, deadLoad, liveLoad, spacing);
		// The close is tied to the model's event, so whatever raises Accepted ends the popup with
		// that result.
		mViewModel.Accepted += async (s, e) => await CloseAsync(e);
		BindingContext = mViewModel;

		// Live load sits on the first row and dead load on the second, both in the right column;
		// the product takes the third row.
		Grid hdr = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) }, RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) } };
		hdr.Add(NewLabel("Design loading", null), 0, 0);
		hdr.Add(NewLabel(null, nameof(CommercialFlooringViewModel.LiveLoad)), 1, 0);
		hdr.Add(NewLabel(null, nameof(CommercialFlooringViewModel.DeadLoad)), 1, 1);
		hdr.Add(NewLabel("Product", null), 0, 2);
		hdr.Add(NewLabel(null, nameof(CommercialFlooringViewModel.Product)), 1, 2);

		// Selection is single and two-way bound, so the model's FlooringSelectedItem follows the
		// row the user picks.
		CollectionView list = new CollectionView { SelectionMode = SelectionMode.Single, HeightRequest = 250, BackgroundColor = Colors.White };
		list.SetBinding(ItemsView.ItemsSourceProperty, nameof(CommercialFlooringViewModel.FlooringItems));
		list.SetBinding(SelectableItemsView.SelectedItemProperty, nameof(CommercialFlooringViewModel.FlooringSelectedItem));
		list.ItemTemplate = new DataTemplate(() =>
		{
			Grid row = ListRow();
			row.Add(NewLabel(null, "ProductSection"), 0, 0);
			row.Add(NewLabel(null, "RigidityRatioPretty"), 1, 0);
			row.Add(NewLabel(null, "CapacityRatioPretty"), 2, 0);
			return row;
		});
		Grid cols = ListRow();
		cols.Add(NewLabel("Product", null), 0, 0);
		cols.Add(NewLabel("Rigidity ratio", null), 1, 0);
		cols.Add(NewLabel("Capacity ratio", null), 2, 0);

		Button btnAccept = new Button { Text = "Accept" };
		Globals.SetStyle(btnAccept, "calsavikButton");
		btnAccept.SetBinding(Button.CommandProperty, nameof(CommercialFlooringViewModel.AcceptLoad));
		btnAccept.SetBinding(VisualElement.IsEnabledProperty, nameof(CommercialFlooringViewModel.AcceptEnabled));
		Button btnCancel = new Button { Text = "Cancel" };
		Globals.SetStyle(btnCancel, "calsavikButton");
		btnCancel.Clicked += async (s, e) => await CloseAsync();

		Content = new VerticalStackLayout
		{
			Padding = 10,
			Spacing = 5,
			BackgroundColor = (Color)Application.Current.Resources["CALSAVIK20"],
			Children = { hdr, cols, list, new HorizontalStackLayout { Spacing = 5, HorizontalOptions = LayoutOptions.End, Children = { btnCancel, btnAccept } } }
		};
	}

	/// <summary>
	/// The header and the list rows share this 3:1:1 split, so each caption sits over its column.
	/// </summary>
	private static Grid ListRow()
	{
		return new Grid { ColumnDefinitions = { new ColumnDefinition(new GridLength(3, GridUnitType.Star)), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) } };
	}

	private static Label NewLabel(string text, string path)
	{
		Label lbl = new Label { Text = text };
		Globals.SetStyle(lbl, "Label");
		// With a path, the binding supplies the text; fixed text is passed only for captions.
		if (path != null)
		{
			lbl.SetBinding(Label.TextProperty, path);
		}
		return lbl;
	}
}
