using SkiaSharp;

namespace designIT7.Views;

/// <summary>
/// A text placed on the beam drawing at the top-left of its bounds.
/// </summary>
public class DisplayLabel
{
	public string mText;
	public SKRect mBounds;
}
