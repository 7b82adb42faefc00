using designIT7.ViewModels;

namespace designIT7.Views;

/// <summary>
/// Carbon figures (volume and global warming potential) of a product, size, treatment and length.
/// </summary>
public partial class CarbonView : ContentView
{
	public EventHandler CloseCarbon;

	public CarbonView()
	{
		InitializeComponent();
		BindingContext = new CarbonViewModel();
	}

	private void btnClose_Clicked(object sender, EventArgs e)
	{
		CloseCarbon?.Invoke(this, new EventArgs());
	}
}
