/*
 * Hosts carbonview in a fixed 400 by 800 popup that closes when carbonview raises CloseCarbon.
 */
using CommunityToolkit.Maui.Views;

namespace designIT7.Views;

public partial class CarbonPopup : Popup
{
	public CarbonPopup()
	{
		InitializeComponent();
		this.Size = new Size(400, 800);
		carbonview.CloseCarbon+= CloseCarbon;
	}
	private void CloseCarbon(object sender, EventArgs e)
	{
		Close();
	}
}
