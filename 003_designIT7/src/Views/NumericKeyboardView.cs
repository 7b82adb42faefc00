/*
 * Lays out twelve keys in a three-by-four grid of equal cells and forwards each click as that
 * key's text.
 */
namespace designIT7.Views;

/// <summary>
/// On-screen number pad. Each key raises OnKeyPresses with its text; the backspace key sends "x".
/// </summary>
public class NumericKeyboardView : ContentView
{
	public event EventHandler<EventArgs<string>> OnKeyPresses;

	public NumericKeyboardView()
	{
		string[] keys = { "7", "8", "9", "4", "5", "6", "1", "2", "3", "0", ".", "x" };
		Grid grd = new Grid { RowSpacing = 3, ColumnSpacing = 3 };
		for (int i = 0; i < 3; i++)
		{
			grd.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
		}
		for (int i = 0; i < 4; i++)
		{
			grd.RowDefinitions.Add(new RowDefinition(GridLength.Star));
		}
		for (int i = 0; i < keys.Length; i++)
		{
			// The backspace key shows ⌫, but its CommandParameter, and so the event, carries "x".
			Button key = new Button { Text = keys[i] == "x" ? "⌫" : keys[i], CommandParameter = keys[i] };
			Globals.SetStyle(key, "calsavikButton");
			key.Clicked += (s, e) => OnKeyPresses?.Invoke(this, new EventArgs<string>((string)((Button)s).CommandParameter));
			// Index i sits at column i % 3 and row i / 3, so "." at index 10 lands in column 1 of
			// the last row.
			grd.Add(key, i % 3, i / 3);
		}
		Content = grd;
	}
}
