/*
 * Popup keypad that types into one target control. Tapping a label key writes its text into a
 * calsavikEntry's Text, a calsavikPicker's SelectedItem or a calsavikEntryButton's Text. Tapping
 * an image key removes the last character from an entry or picker. The first tap replaces the
 * target's value and later taps append to it, tracked by one flag that any tap clears. The Done
 * button closes the popup.
 */
using CommunityToolkit.Maui.Views;
using designIT7.CustomControls;

namespace designIT7.Views;

public partial class NumericKeyboardPopup : Popup
{

    public View? TheView { get; set; }
    /// <summary>
    /// True until the first tap, so the first key overwrites the value the control already held:
    /// with "42" shown, key 7 gives "7", then key 5 gives "75".
    /// </summary>
    private bool FirstEntry = true;
    public NumericKeyboardPopup(View theview, bool DecimalDiabled)
    {
        InitializeComponent();
        Size = new Microsoft.Maui.Graphics.Size(190, 280);
        TheView = theview;
        if (DecimalDiabled)
        {
            // When decimals are disabled, lblde is both disabled and hidden, so its key can't be
            // tapped.
            lblde.IsEnabled = false;
            lblde.IsVisible = false;
        }

    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        string Value = sender.ToString();
        if (sender is calsavikLabel)
        {
            var lbl = sender as calsavikLabel;
            Value = lbl.Text;
            if (TheView is calsavikEntry)
            {
                if (FirstEntry)
                {
                    (TheView as calsavikEntry).Text = Value;
                }
                else
                {
                    (TheView as calsavikEntry).Text += Value;
                }
            }
            else if (TheView is calsavikPicker)
            {
                if (FirstEntry)
                {
                    (TheView as calsavikPicker).SelectedItem = Value;
                }
                else
                {
                    (TheView as calsavikPicker).SelectedItem = (TheView as calsavikPicker).SelectedItem?.ToString() + Value;
                }
            }
            else if (TheView is calsavikEntryButton)
            {
                if (FirstEntry)
                {
                    (TheView as calsavikEntryButton).Text = Value;
                }
                else
                {
                    (TheView as calsavikEntryButton).Text = (TheView as calsavikEntryButton).Text.ToString() + Value;
                }
            }
        }
        if (sender is calsavikImage)
        {
            if (TheView is calsavikEntry)
            {
                // Backspace only trims when there is at least one character; a calsavikEntryButton
                // target has no backspace branch, so an image tap leaves its text unchanged.
                if ((TheView as calsavikEntry).Text.Length >= 1)
                {
                    (TheView as calsavikEntry).Text = (TheView as calsavikEntry).Text.Substring(0, (TheView as calsavikEntry).Text.Length - 1);
                }
            }
            else if (TheView is calsavikPicker)
            {
                string Value1 = (TheView as calsavikPicker).SelectedItem?.ToString() ?? string.Empty;
                if (Value1.Length >= 1)
                {
                    (TheView as calsavikPicker).SelectedItem = Value1.Substring(0, Value1.Length - 1);
                }
            }
        }
        // Also cleared after a backspace, so a key pressed after a deletion appends rather than
        // replaces.
        FirstEntry = false;
    }

    private async void btnDone_Clicked(object sender, EventArgs e)
    {
        await CloseAsync();
    }
}
