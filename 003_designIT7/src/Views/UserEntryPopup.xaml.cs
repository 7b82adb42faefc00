using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics.Platform;

using Syncfusion.Maui.Core;

using CommunityToolkit.Maui.Views;

using designIT7.CustomControls;

using galriTia;

namespace designIT7.Views;
public partial class UserEntryPopup : Popup
{
    calsavikPicker mPicker;
    calsavikSCR_InputFieldCombo mInpFld;
	//This is a simple way to let the popup access the specific details of the combobox that called it.
	//Specifically, the min/max values of the combobox.

	public UserEntryPopup(calsavikPicker pckr)
	{
        mPicker = pckr;
        // The cast assumes the picker's input field is a combo field; any other field type throws
        // here.
        mInpFld = (calsavikSCR_InputFieldCombo)pckr.calsavikInputFld;
		InitializeComponent();
		lbltxtEntry.MinimumValue = (float)mInpFld.MinValue;
		lbltxtEntry.MaximumValue = (float) mInpFld.MaxValue;
		lbltxtEntry.LabelText = pckr.calsavikInputFld.Caption;
		Size = new Microsoft.Maui.Graphics.Size(450, 130);
        lbltxtEntry.Focus();
    }

    async void btnClose_Clicked(System.Object sender, System.EventArgs e)
    {
        // The text is returned as typed, so an empty field closes with an empty string.
        await CloseAsync(lbltxtEntry.Text);
    }

    /// <summary>
    /// An empty entry keeps the button enabled, so a blank value can be confirmed even though range
    /// checking only applies to typed text.
    /// </summary>
    void lbltxtEntry_TextChanged(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
    {
        //If the field isn't empty, enable the button only when the entry has no errors;
        //an empty field leaves the button enabled
		if (!string.IsNullOrEmpty(lbltxtEntry.Text))
			btnClose.IsEnabled = !lbltxtEntry.HasError();
		else btnClose.IsEnabled = true;
    }
}
