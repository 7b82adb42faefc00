/*
 * Lays out a two-column grid of numeric fields, one row per overhang, support and span, followed
 * by the supports-count buttons and an error line. Everything binds to a SpanSupportViewModel made
 * from the screen's model. A text change in any field calls back into the model. Fields that have
 * an action id also raise GotFocus, so the host can show a matching picture. Later spans and
 * supports show or hide through the model's visibility properties.
 */
using designIT7.ViewModels;

namespace designIT7.Views.Calculators;

/// <summary>
/// Entry of the overhangs, supports and spans of a beam (two to five supports). Each keystroke
/// rebuilds the span definition in the view model, which redraws the beam.
/// </summary>
public class SpanSupportView : ContentView
{
	public SpanSupportViewModel TheViewModel;
	public EventHandler<ContextImageEventArgs> GotFocus;

	private Grid mGrid;

	public SpanSupportView(ScreenViewModel vm)
	{
		TheViewModel = new SpanSupportViewModel(vm);
		BindingContext = TheViewModel;
		// The second column is fixed at 100, so the entries line up whatever the length of the
		// captions.
		mGrid = new Grid { ColumnSpacing = 5, RowSpacing = 3, ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(100) } };
		Globals.SetStyle(mGrid, "DataEntryGrid");
		Label lbl = new Label { Text = "Spans and supports" };
		Globals.SetStyle(lbl, "LabelHeading2");
		AddRow(lbl, null);
		AddField("Left overhang (mm)", "OH1", null, "");
		// Only the first support gets an unfocus hook into the model; the other supports react
		// only through text changes.
		Entry sup1 = AddField("Support 1 (mm)", "Support1", null, "BEARING");
		sup1.Unfocused += (s, e) => TheViewModel.Support1_Unfocused();
		AddField("Span 1 (mm)", "Span1", null, "");
		AddField("Support 2 (mm)", "Support2", null, "BEARING");
		AddField("Span 2 (mm)", "Span2", "Span2Visible", "");
		AddField("Support 3 (mm)", "Support3", "Support3Visible", "BEARING");
		AddField("Span 3 (mm)", "Span3", "Span3Visible", "");
		AddField("Support 4 (mm)", "Support4", "Support4Visible", "BEARING");
		AddField("Span 4 (mm)", "Span4", "Span4Visible", "");
		AddField("Support 5 (mm)", "Support5", "Support5Visible", "BEARING");
		AddField("Right overhang (mm)", "OH2", null, "");

		// Both buttons take their image, command and enabled state from the model, so the model
		// decides when the count can go up or down.
		ImageButton btnUp = new ImageButton { WidthRequest = 30, HeightRequest = 30 };
		btnUp.SetBinding(ImageButton.SourceProperty, "UpImageSource");
		btnUp.SetBinding(ImageButton.CommandProperty, "UpSupports");
		btnUp.SetBinding(VisualElement.IsEnabledProperty, "UpEnabled");
		ImageButton btnDown = new ImageButton { WidthRequest = 30, HeightRequest = 30 };
		btnDown.SetBinding(ImageButton.SourceProperty, "DownImageSource");
		btnDown.SetBinding(ImageButton.CommandProperty, "DownSupports");
		btnDown.SetBinding(VisualElement.IsEnabledProperty, "DownEnabled");
		Label lblSupports = new Label { Text = "Number of supports" };
		Globals.SetStyle(lblSupports, "Label");
		AddRow(lblSupports, new HorizontalStackLayout { btnUp, btnDown });

		Label lblError = new Label { TextColor = Colors.Red };
		Globals.SetStyle(lblError, "Label");
		lblError.SetBinding(Label.TextProperty, "ErrorText");
		lblError.SetBinding(VisualElement.IsVisibleProperty, "ErrorVisible");
		AddRow(lblError, null);
		Content = mGrid;
	}

	public void EnableControl(bool enable)
	{
		mGrid.IsEnabled = enable;
	}

	public void ResetSpans()
	{
		TheViewModel.ResetSpans();
	}

	/// <summary>
	/// Rows are appended in call order, so the order of the AddRow and AddField calls is the order
	/// on screen. A row with no right view lets its left view span both columns, as the heading and
	/// error label do.
	/// </summary>
	private void AddRow(View left, View right)
	{
		int row = mGrid.RowDefinitions.Count;
		mGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		mGrid.Add(left, 0, row);
		if (right == null)
		{
			Grid.SetColumnSpan(left, 2);
		}
		else
		{
			mGrid.Add(right, 1, row);
		}
	}

	private Entry AddField(string caption, string path, string visiblePath, string actionId)
	{
		Label lbl = new Label { Text = caption };
		Globals.SetStyle(lbl, "Label");
		Entry ent = new Entry { Keyboard = Keyboard.Numeric };
		Globals.SetStyle(ent, "Entry");
		ent.SetBinding(Entry.TextProperty, path);
		// Fires on every keystroke in every field, so the model rebuilds the spans while the user
		// types.
		ent.TextChanged += (s, e) => TheViewModel.Txt_TextChanged();
		if (!string.IsNullOrEmpty(actionId))
		{
			// Fields with an empty action id raise no GotFocus, as the overhangs and spans show.
			ent.Focused += (s, e) => GotFocus?.Invoke(this, new ContextImageEventArgs(actionId));
		}
		// A null visiblePath keeps the row always shown; otherwise the caption and the entry hide
		// together through the same property.
		if (visiblePath != null)
		{
			lbl.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
			ent.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
		}
		AddRow(lbl, ent);
		return ent;
	}
}
