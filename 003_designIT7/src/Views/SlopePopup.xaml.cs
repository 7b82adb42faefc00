/*
 * Converts between a length along a slope and its horizontal length for an angle entered in
 * degrees, and shows a diagram for whichever field has focus. The angle is kept in mtheta once it
 * lies strictly between 0 and 90. Typing a length in one box writes the other box, and focusing a
 * box clears the opposite value, so the typed value drives the result. On full-screen tablets,
 * focusing a field replaces the system keyboard with a numeric keyboard popup.
 */
using CommunityToolkit.Maui.Views;
using designIT7.CustomControls;
using Microsoft.Maui.Controls.Xaml;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Platform;
using Microsoft.Maui.Controls.PlatformConfiguration.WindowsSpecific;

namespace designIT7.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
[Microsoft.UI.Xaml.Data.Bindable]
public partial class SlopePopup : CommunityToolkit.Maui.Views.Popup
{
    
    /// <summary>
    /// Stops ping-pong between the two boxes: writing the other box raises its TextChanged, which
    /// sees this flag and skips its own calculation.
    /// </summary>
    bool calculating = false;

    SVGView imageView;

    double mtheta;
    double mL1;
    double mL2;
    
    public SlopePopup()
    {
        InitializeComponent();
        imageView = new SVGView 
        { 
            HorizontalOptions=LayoutOptions.FillAndExpand, 
            VerticalOptions=LayoutOptions.FillAndExpand,
        };

        mGrid.Add(imageView, 1, 1);
        this.Size = new Size(800, 600);       
    }

    private void ThetaFocused(object sender, FocusEventArgs e)
    {
        // Focusing the angle clears both lengths; each length focus below clears only the opposite
        // box.
        imageView.SetItem("slope_theta.svg", false);
        txtBoxL2.Text = "";
        txtBoxL1.Text = "";
        if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet && Globals.DeviceDisplayType == DisplayType.FullScreen)
        {
            ShowKeyboard((View)sender);
        }
    }

    private void L2Focus(object sender, FocusEventArgs e)
    {
        imageView.SetItem("slope_l2.svg", false);
        txtBoxL1.Text = "";

        if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet && Globals.DeviceDisplayType == DisplayType.FullScreen)
        {
            ShowKeyboard((View)sender);
        }
    }

    private void L1Focus(object sender, FocusEventArgs e)
    {
        imageView.SetItem("slope_l1.svg", false);
        txtBoxL2.Text = "";

        if (Globals.DeviceDisplayDetail == eDeviceDetail.Tablet && Globals.DeviceDisplayType == DisplayType.FullScreen)
        {
            ShowKeyboard((View)sender);
        }
    }

    private async void txtBoxTheta_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (double.TryParse(txtBoxTheta.Text, out double val))
        {
            // Example: typing 9 then 0 gives "90", which is rejected. Dropping the last character
            // restores "9", which fires this handler again and sets mtheta to 9. Text that doesn't
            // parse, including empty text, resets mtheta to 0.
            if (val <= 0 | val >= 90)
            {
                mtheta = 0;
                await Globals.MessageBox("Please enter an angle greater than 0 and less than 90", "");
                txtBoxTheta.Text = txtBoxTheta.Text.Substring(0, txtBoxTheta.Text.Length - 1);
            }
            else
            {
                mtheta = val;
            }
        }
        else
        {
            mtheta = 0;
        }
    }
    private void txtBoxL1_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!calculating)
        {
            calculating = true;
            if (double.TryParse(txtBoxL1.Text, out double val))
            {
                if (ValidateEntry(val))
                {
                    // Example: theta 30 and a slope length of 10 give 10 × cos 30° ≈ 8.66, written
                    // as "8.7" because the format keeps one decimal.
                    double horiz = val * Math.Cos(mtheta * Math.PI / 180);
                    txtBoxL2.Text = horiz.ToString("####0.0");

                }
            }
        }
        calculating = false;
    }

    private void txtBoxL2_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!calculating)
        {
            calculating = true;
            if (double.TryParse(txtBoxL2.Text, out double val))
            {
                if (ValidateEntry(val))
                {
                    // The inverse step: 8.7 / cos 30° ≈ 10.05, written as "10.0".
                    double horiz = val / Math.Cos(mtheta * Math.PI / 180);
                    txtBoxL1.Text = horiz.ToString("####0.0");

                }
            }
        }
        calculating = false;
    }

    
    /// <summary>
    /// Rejects a length while no valid angle is set and any value above 100000, showing a message;
    /// the box keeps what was typed.
    /// </summary>
    private bool ValidateEntry(double Value)
    {
        if (mtheta == 0)
        {
            Globals.MessageBox("Please enter an angle", "");
            return false;
        }
        if (Value > 100000)
        {
            Globals.MessageBox("The value entered is too large", "");
            return false;
        }
        return true;
    }

    private async void btnClose_Clicked(object sender, EventArgs e)
    {
        await CloseAsync();
    }

    private void Popup_Opened(object sender, PopupOpenedEventArgs e)
    {
        txtBoxTheta.Focus();
    }

    private async void ShowKeyboard(View theView)
    {
        int panneradj = 0;

        // The sender must be a calsavikEntry. Both soft-input hides run before the numeric
        // keyboard popup is shown anchored to the field.
        calsavikEntry entry = (calsavikEntry)theView;
        //Added this on 13/08/24 to get around what is seemingly a bug in initial display of keyboard
        await entry.HideSoftInputAsync(System.Threading.CancellationToken.None);
        await entry.HideKeyboardAsync(System.Threading.CancellationToken.None);

        // panneradj is always 1 at this point, so the popup's second argument is false.
        panneradj = 1;

        NumericKeyboardPopup Keyboard = new NumericKeyboardPopup(theView, panneradj == 0) { Anchor = theView };
        await Microsoft.Maui.Controls.Application.Current.MainPage.ShowPopupAsync(Keyboard);
    }
}
