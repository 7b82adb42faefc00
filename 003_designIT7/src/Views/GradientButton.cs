/*
 * Builds a rounded border over a three-column grid of icon, wrapping caption and action icons,
 * shaded from the CALSAVIK20 to the CALSAVIK60 resource colour. Both colours must be in the
 * application resources when the button is created. The Text, ImageSource and CornerRadius
 * properties read and write the inner controls directly, and setting ButtonActions rebuilds the
 * icon row.
 */
using Microsoft.Maui.Controls.Shapes;

namespace designIT7.Views;

/// <summary>
/// A document button: icon and caption on a shaded background, with a row of action icons on the
/// right. A tap on the button raises Commond; a tap on an action icon raises ButtonActionCommand.
/// </summary>
public class GradientButton : ContentView
{
	/// <summary>
	/// Raised by a tap anywhere on the border.
	/// </summary>
	public EventHandler Commond;
	public EventHandler ButtonActionCommand;

	private Border mBorder;
	private Image mImage;
	private Label mLabel;
	private HorizontalStackLayout mActions;
	private List<ButtonAction> mButtonActions = new List<ButtonAction>();

	public GradientButton()
	{
		mImage = new Image { WidthRequest = 40, Aspect = Aspect.AspectFit };
		mLabel = new Label { VerticalOptions = LayoutOptions.Center, LineBreakMode = LineBreakMode.WordWrap };
		Globals.SetStyle(mLabel, "LabelHeading3");
		mActions = new HorizontalStackLayout { Spacing = 5, VerticalOptions = LayoutOptions.Center };
		Grid grd = new Grid
		{
			Padding = 5,
			ColumnSpacing = 10,
			ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) }
		};
		grd.Add(mImage, 0, 0);
		grd.Add(mLabel, 1, 0);
		grd.Add(mActions, 2, 0);
		mBorder = new Border
		{
			Content = grd,
			Background = new LinearGradientBrush(new GradientStopCollection
			{
				new GradientStop((Color)Application.Current.Resources["CALSAVIK20"], 0),
				new GradientStop((Color)Application.Current.Resources["CALSAVIK60"], 1)
			}),
			StrokeShape = new RoundRectangle { CornerRadius = 10 }
		};
		TapGestureRecognizer tap = new TapGestureRecognizer();
		tap.Tapped += (s, e) => Commond?.Invoke(this, new EventArgs());
		mBorder.GestureRecognizers.Add(tap);
		Content = mBorder;
	}

	public string Text
	{
		get => mLabel.Text;
		set => mLabel.Text = value;
	}

	public string ImageSource
	{
		// Gives back the file name only when the source is a file image; any other source gives
		// null.
		get => (mImage.Source as FileImageSource)?.File;
		set => mImage.Source = value;
	}

	public int CornerRadius
	{
		get => (int)((RoundRectangle)mBorder.StrokeShape).CornerRadius.TopLeft;
		// Setting a radius replaces the whole shape, and the getter reads its top-left corner, so
		// setting 10 reads back as 10.
		set => mBorder.StrokeShape = new RoundRectangle { CornerRadius = value };
	}

	public List<ButtonAction> ButtonActions
	{
		get => mButtonActions;
		set
		{
			// A null list becomes an empty one. The old icons are cleared first, so repeated sets
			// don't stack. Each action gets a 32 by 32 icon with its Name as the CommandParameter.
			mButtonActions = value ?? new List<ButtonAction>();
			mActions.Clear();
			foreach (ButtonAction action in mButtonActions)
			{
				ImageButton btn = new ImageButton { Source = action.Icon, WidthRequest = 32, HeightRequest = 32, CommandParameter = action.Name };
				btn.Clicked += (s, e) => ButtonActionCommand?.Invoke(this, new EventArgs());
				mActions.Add(btn);
			}
		}
	}
}

/// <summary>
/// One action icon of a GradientButton.
/// </summary>
public class ButtonAction
{
	public string Name { get; set; }
	public string Icon { get; set; }
}
