/*
 * Shows a question with two buttons in a popup that can't be dismissed by tapping outside it.
 * Pressing a button closes the popup and returns that button's caption as the result.
 */
using CommunityToolkit.Maui.Views;
using designIT7.CustomControls;

namespace designIT7.Views;

public partial class YesNoPopup : Popup
{
	private calsavikButton btn1,btn2;

	public YesNoPopup()
	{
		InitializeComponent();
		CanBeDismissedByTappingOutsideOfPopup = false;
	}

	/// <summary>
	/// The question with two buttons; a third caption, when given, is not a button.
	/// </summary>
	public YesNoPopup(string question, string button1, string button2, string button3 = "") : this()
	{
		// Each button is kept in a field so its click handler can return its Text.
		btn1 = new calsavikButton() { Text = button1 };
		btn1.Clicked += btn1_clicked;
		btn2 = new calsavikButton() { Text = button2 };
		btn2.Clicked += btn2_clicked;
		// Row 0 stretches to hold the wrapped question; row 1 fits the right-aligned buttons.
		mGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
		mGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		mGrid.Add(new Label() { Text = question, Margin = 10, LineBreakMode = LineBreakMode.WordWrap }, 0, 0);
		mGrid.Add(new HorizontalStackLayout() { Spacing = 10, Margin = 10, HorizontalOptions = LayoutOptions.End, Children = { btn1, btn2 } }, 0, 1);
	}

	private async void btn1_clicked(object sender, EventArgs e)
	{
		// The caption is the result, so two identical captions can't be told apart by the caller.
		await CloseAsync(btn1.Text);
	}

	private async void btn2_clicked(object sender, EventArgs e)
	{
        await CloseAsync(btn2.Text);
	}
}
