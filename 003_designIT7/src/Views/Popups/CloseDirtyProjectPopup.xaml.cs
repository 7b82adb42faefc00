/*
 * Popup whose whole content and layout come from its paired XAML.
 */
using CommunityToolkit.Maui.Views;

namespace designIT7.Views.Popups;
public partial class CloseDirtyProjectPopup : Popup
{

    public CloseDirtyProjectPopup()
	{
		// Loads the XAML-declared elements; the popup adds no other logic.
		InitializeComponent();
	}



}
