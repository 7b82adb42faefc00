using CommunityToolkit.Maui.Views;
using designIT7.CustomControls;

namespace designIT7.Views;

public partial class YesNoPopup : Popup
{
	/// <summary>
	/// The popup closes with the tapped button's text as its result, so callers compare against
	/// those captions.
	/// </summary>
	private calsavikButton btn1,btn2;

	public YesNoPopup()
	{
		InitializeComponent();
		CanBeDismissedByTappingOutsideOfPopup = false;
	}

	private async void btn1_clicked(object sender, EventArgs e)
	{
		await CloseAsync(btn1.Text);
	}

	private async void btn2_clicked(object sender, EventArgs e)
	{
        await CloseAsync(btn2.Text);
	}
}
