/*
 * Builds an overlay message in code: a bold title, a body and a Continue button, plus an optional
 * text entry and Cancel button. The caller subscribes to OkPressed and CancelPressed. OK raises
 * OkPressed with the entered text, but in input mode it refuses empty or whitespace text and shows
 * a red hint instead.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using designIT7.Helpers;

namespace designIT7.Views;

public partial class MessagePage : OverlayContentView
{
    /// <summary>
    /// AutomationId values for UI automation; the title label, the body label and the OK button use
    /// three of them.
    /// </summary>
    public const string AddOpportunityButton = "AddOpportunityButton";
    public const string OpportunitySearchBar = "OpportunitySearchBar";
    public const string WelcomeViewTitleLabel = "WelcomeViewTitleLabel";
    public const string WelcomeViewBodyLabel = "WelcomeViewBodyLabel";
    public const string WelcomeViewOkButton = "WelcomeViewOkButton";

    public EventHandler<EventArgs<string>> OkPressed;
    public EventHandler CancelPressed;
    string titleText;
    string bodyText;
    string okButtonText, InputValue;
    bool isInput = false, mShowCancel = false;
    Button btnCancel;
    Label lblErr;

    public MessagePage(string msg, string title) : base(true)
    {
        titleText=title;
        bodyText=msg;
        okButtonText = " Continue ";

        Build();
    }

    /// <summary>
    /// Turns input mode on and prefills the entry with inputstring; Cancel appears only when
    /// ShowCancel is true.
    /// </summary>
    public MessagePage(bool Input, string msg, string title, string inputstring, bool ShowCancel) : base(true)
    {
        titleText = title;
        bodyText = msg;
        okButtonText = " Continue ";
        InputValue = inputstring;
        isInput = true;
        mShowCancel = ShowCancel;

        Build();
    }

  

    /// <summary>
    /// Builds the overlay: title, text, an entry when a value is asked for, and the buttons.
    /// </summary>
    void Build()
    {
        VerticalStackLayout stack = new VerticalStackLayout() { Spacing = 10, Padding = 20, BackgroundColor = Colors.White };
        stack.Children.Add(new Label() { Text = titleText, FontAttributes = FontAttributes.Bold, AutomationId = WelcomeViewTitleLabel });
        stack.Children.Add(new Label() { Text = bodyText, AutomationId = WelcomeViewBodyLabel });
        if (isInput)
        {
            Entry entry = new Entry() { Text = InputValue };
            // InputValue follows the entry on every keystroke, so OK always checks the current
            // text.
            entry.TextChanged += (s, e) => InputValue = e.NewTextValue;
            stack.Children.Add(entry);
            lblErr = new Label() { Text = "Please enter a value", TextColor = Colors.Red, IsVisible = false };
            stack.Children.Add(lblErr);
        }
        HorizontalStackLayout buttons = new HorizontalStackLayout() { Spacing = 10, HorizontalOptions = LayoutOptions.End };
        // Cancel is added before OK, so it sits to the left in the right-aligned row.
        if (mShowCancel)
        {
            btnCancel = new Button() { Text = " Cancel " };
            btnCancel.Clicked += BtnCancel_Clicked;
            buttons.Children.Add(btnCancel);
        }
        Button btnOk = new Button() { Text = okButtonText, AutomationId = WelcomeViewOkButton };
        btnOk.Clicked += OkButton_Clicked;
        buttons.Children.Add(btnOk);
        stack.Children.Add(buttons);
        Content = stack;
    }

    private void BtnCancel_Clicked(object sender, EventArgs e)
    {
        CancelPressed.Invoke(this, new EventArgs());
    }

    void OkButton_Clicked (object sender, EventArgs e)
    {
        // Only input mode needs a value. lblErr exists only in that mode, so this check also keeps
        // a null label from being touched.
        if (isInput && string.IsNullOrWhiteSpace(InputValue))
        {
            lblErr.IsVisible = true;
            return;
        }
        // Outside input mode InputValue is never set, so the payload is null.
        OkPressed?.Invoke (this, InputValue);
    }
}
