namespace designIT7.Views;

/// <summary>
/// A view laid over the page it is shown on; when dimmed, the page behind shows through a grey
/// veil so only the overlay's content takes input.
/// </summary>
public class OverlayContentView : ContentView
{
	public OverlayContentView(bool dimmed)
	{
		HorizontalOptions = LayoutOptions.Fill;
		VerticalOptions = LayoutOptions.Fill;
		if (dimmed)
		{
			BackgroundColor = Color.FromRgba(0, 0, 0, 0.5);
		}
	}
}
