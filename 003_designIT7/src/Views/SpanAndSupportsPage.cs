/*
 * Stacks, in a scroll view, a beam drawing, a span and support editor built on the same
 * ScreenViewModel, and an Accept button. The editor's view model drives the page: RedrawBeam gives
 * the drawing its collection to repaint, and SpansAreValid switches Accept on or off. Accept
 * raises UpdateMainPage with the collection and the drawing's bytes, then pops the page.
 */
using designIT7.CustomControls;
using designIT7.ViewModels;
using designIT7.Views.Calculators;

namespace designIT7.Views;

/// <summary>
/// Phone page for the spans and supports: the beam drawing over the entry fields. Accept hands the
/// entered collection and the drawing back through UpdateMainPage; leaving otherwise discards it.
/// </summary>
public class SpanAndSupportsPage : BaseContentPage
{
	public EventHandler<SpanSupportEventArgs> UpdateMainPage;

	private SpanSupportView mSpanSupportView;
	private TwoDImageView mBeamImage;
	private Button mbtnAccept;

	public SpanAndSupportsPage(ScreenViewModel vm, designITNavigationPage.eBackButtonStyle style) : base(style)
	{
		Title = "Spans and supports";
		mBeamImage = new TwoDImageView(vm, 40) { HeightRequest = 150, Context = TwoDImageView.eContext.SpansAndSupports };
		mSpanSupportView = new SpanSupportView(vm);
		mSpanSupportView.TheViewModel.RedrawBeam += RedrawBeam;
		mSpanSupportView.TheViewModel.SpansAreValid += (s, valid) => mbtnAccept.IsEnabled = valid;
		mbtnAccept = new Button { Text = "Accept", IsEnabled = false, Margin = 5 };
		Globals.SetStyle(mbtnAccept, "calsavikButton");
		mbtnAccept.Clicked += BtnAccept_Clicked;
		Content = new ScrollView { Content = new VerticalStackLayout { mBeamImage, mSpanSupportView, mbtnAccept } };
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		// Runs on every appearance: the view model's own appearing step, then a redraw so the
		// drawing matches the fields.
		mSpanSupportView.TheViewModel.OnAppearing();
		mSpanSupportView.TheViewModel.DoRedrawBeam();
	}

	private void RedrawBeam(object sender, SpanSupportEventArgs e)
	{
		// The drawing takes the event's collection before Rebuild, and InvalidateSurface then asks
		// the canvas to paint again.
		mBeamImage.mAltSpanSuppColl = e.SpanSuppColl;
		mBeamImage.Rebuild();
		mBeamImage.canvasView.InvalidateSurface();
	}

	private async void BtnAccept_Clicked(object sender, EventArgs e)
	{
		SpanSupportEventArgs args = new SpanSupportEventArgs(mSpanSupportView.TheViewModel.SpanSupportColl);
		args.SpanSupportImage = mBeamImage.GetImageBytes();
		UpdateMainPage?.Invoke(this, args);
		await Navigation.PopAsync();
	}
}
