/*
 * Composite MAUI controls that pair a value display (an entry or a label) with a "..." button in a
 * two-column grid, plus a label that acts as a tappable button. Each composite keeps its text in a
 * bindable Text property and in a private mText field, and pushes it into the visible child.
 * SetText copies mText into the child and into the optional input-field object given to the
 * constructor. Taps and clicks on the children are raised again as the control's own events, with
 * the control as sender. Enabled-state changes recolor the controls from
 * Application.Current.Resources keys, so those keys have to be present.
 */
using galriTia;
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;
using System;
using System.Collections.Frozen;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using static designIT7.CustomControls.calsavikLabelButton;

namespace designIT7.CustomControls
{
    public class calsavikEntryButton : Grid
    {
        private calsavikButton mButton;
        /// <summary>
        /// Public field created in ctor(); callers can reach the inner entry directly.
        /// </summary>
        public calsavikEntry TheEntry;
        public string Tag { get; set; }
        public string Name { get; set; }
        public delegate void TextChangedHandler(object sender, Microsoft.Maui.Controls.TextChangedEventArgs e);//Local event handler
        public event TextChangedHandler TextChanged;
        public event EventHandler Clicked;
        public event EventHandler EntryTapped;
        /// <summary>
        /// Null when the parameterless constructor is used; in that case SetText only updates the
        /// entry.
        /// </summary>
        public calsavikSCR_InputFieldLabelAndCommand calsavikInputFld { get; set; }
        /// <summary>
        /// Copies inp.ButtonText into mText but does not display it: the entry stays empty until
        /// SetText() is called.
        /// </summary>
        public calsavikEntryButton(calsavikSCR_InputFieldLabelAndCommand inp) 
        {
            calsavikInputFld = inp;
            // Each instance gets a fresh GUID name unless Name is assigned later.
            Name = Guid.NewGuid().ToString();
            mText = inp.ButtonText;
            ctor();
        }
        public calsavikEntryButton()
        {
            Name = Guid.NewGuid().ToString();
            ctor();
        }
        /// <summary>
        /// Builds the control: the entry holding the value and the button beside it.
        /// </summary>
        private void ctor()
        {
            // The star column gives the entry all remaining width, and the auto column is sized to
            // the "..." button.
            ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            TheEntry = new calsavikEntry();
            TheEntry.TextChanged += MEntry_TextChanged;
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += Tap_Tapped1;
            TheEntry.GestureRecognizers.Add(tap);
            mButton = new calsavikButton() { Text = "..." };
            mButton.Clicked += MButton_Clicked;
            this.Add(TheEntry, 0, 0);
            this.Add(mButton, 1, 0);
        }
        /// <summary>
        /// Two-way by default, so typing in the entry can flow back to a bound source through
        /// MEntry_TextChanged. A null new value clears the entry rather than calling ToString. The
        /// entry-to-Text-to-entry cycle stops because setting an equal value again raises no
        /// further change.
        /// </summary>
        public static readonly BindableProperty TextProperty =
      BindableProperty.Create("Text",
        typeof(string),
        typeof(calsavikEntryButton),
        "",
        BindingMode.TwoWay,
        null,
        propertyChanged: (bindable, oldvalue, newvalue) =>
        {

            var b = (calsavikEntryButton)bindable;
            if (b != null)
            {
                if (newvalue == null)
                {
                    b.TheEntry.Text = string.Empty;
                    return;
                }
                b.TheEntry.Text = newvalue.ToString();
            }
        });
        /// <summary>
        /// Holds the last text passed to the Text setter or SetText. Bindings call SetValue
        /// directly and skip that setter, so mText can fall behind the displayed text.
        /// </summary>
        private string mText;
        public string Text
        {
            get
            {
                // Reads the bindable value, not mText.
                return (string)GetValue(TextProperty);
            }
            set
            {
                mText = value;
                SetValue(TextProperty, value);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Repeats the parent-set handling every time the binding context changes.
            OnParentSet();
        }

        private void Tap_Tapped1(object sender, Microsoft.Maui.Controls.TappedEventArgs e)
        {
            if (EntryTapped != null)
            {
                // Raised with the control as sender, not the gesture recognizer.
                EntryTapped(this, new EventArgs());
            }
        }

        private void MButton_Clicked(object sender, EventArgs e)
        {
            // Unlike calsavikLabelButton, this forwards clicks without checking IsEnabled.
            Clicked?.Invoke(this, new EventArgs());
        }

        public void SetText(string thetext)
        {
            mText = thetext;
            SetText();
        }
        /// <summary>
        /// Assigning TheEntry.Text fires MEntry_TextChanged when the text differs, which also
        /// updates Text; the input field then receives the same value.
        /// </summary>
        public void SetText()
        {
            TheEntry.Text = mText;
            if (calsavikInputFld != null)
            {
                calsavikInputFld.Value = mText;
            }
        }

        private void MEntry_TextChanged(object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
        {
            // Keeps the bindable Text equal to what the user typed, then forwards the entry's
            // original event args.
            Text = TheEntry.Text;
            if (TextChanged != null)
            {
                TextChanged(this, e);
            }
        }
    }

    /// <summary>
    /// A Label used as a button: a tap on it raises Clicked.
    /// </summary>
    public class calsavikExtendedButton : Label
    {
        public string Tag { get; set; }
        public int Index { get; set; }

        private string mText;
        public string Name { get; set; }
        public object CommandParameter { get; set; }
        public ICommand Command { get; set; }
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
        public event EventHandler Clicked;
        public calsavikExtendedButton()
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += TapGestureRecognizer_Tapped;
            GestureRecognizers.Add(tap);
        }
        /// <summary>
        /// TextProperty here is the inherited Label.TextProperty, so this reads and writes the
        /// label's displayed text.
        /// </summary>
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                mText = value;
                SetValue(TextProperty, value);
            }
        }
        private void TapGestureRecognizer_Tapped(object sender, Microsoft.Maui.Controls.TappedEventArgs e)
        {
            if (Clicked != null)
            {
                Clicked(this, new EventArgs());
            }
        }
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Recolors the text from the TEXTENABLED or TEXTDISABLED resource whenever IsEnabled
            // changes.
            if (propertyName == "IsEnabled")
            {
                if (IsEnabled)
                {
                    TextColor = (Color)Application.Current.Resources["TEXTENABLED"];
                }
                else
                {
                    TextColor = (Color)Application.Current.Resources["TEXTDISABLED"];
                }
            }
        }
    }
    public partial class calsavikLabelButton : Grid
    {
        /// <summary>
        /// Label version of calsavikEntryButton: the value is shown read-only, and "..." is treated
        /// as a value that never reaches the label.
        /// </summary>
        private calsavikButton mButton;
        public calsavikLabel TheLabel;
        public string Tag { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Defaults to End, which matches the alignment ctor() gives the label.
        /// </summary>
        public static readonly BindableProperty LabelTextAlignmentProperty =
       BindableProperty.Create(
       nameof(LabelTextAlignment),
       typeof(TextAlignment),
       typeof(calsavikLabelButton),
       TextAlignment.End,
       BindingMode.OneWay,
       propertyChanged: OnLabelTextAlignmentChanged);
        private TextAlignment mLabelTextAlignment;


        public static readonly BindableProperty ButtonColorProperty =
        BindableProperty.Create(
        nameof(ButtonColor),
        typeof(Color),
        typeof(calsavikLabelButton),
        Colors.Black,
        BindingMode.OneWay,
        propertyChanged: OnButtonColorChanged);

        /// <summary>
        /// Sends a bound color through the ButtonColor setter, so that mButtonColor and the button
        /// background follow bindings. The SetValue inside that setter gets an equal value and
        /// raises no second change.
        /// </summary>
        static void OnButtonColorChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is calsavikLabelButton b && newvalue != null && newvalue.ToString() != "...")
            {
                b.ButtonColor = (Color)newvalue;
            }
        }
        private Color mButtonColor;

        
        public static readonly BindableProperty LabelColorProperty =
        BindableProperty.Create(
        nameof(LabelColor),
        typeof(Color),
        typeof(calsavikLabelButton),
        Colors.Black,
        BindingMode.OneWay,
        propertyChanged: OnLabelColorChanged);

        /// <summary>
        /// Same path as OnButtonColorChanged, but for the label's text color.
        /// </summary>
        static void OnLabelColorChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is calsavikLabelButton b && newvalue != null && newvalue.ToString() != "...")
            {
                b.LabelColor = (Color)newvalue;
            }
        }
        private Color mLabelColor;
        public calsavikSCR_InputFieldLabelAndCommand calsavikInputFld { get; set; }
        /// <summary>
        /// mText is seeded from inp.ButtonText before ctor(), so the label shows that text at once.
        /// </summary>
        public calsavikLabelButton(calsavikSCR_InputFieldLabelAndCommand inp)
        {
            calsavikInputFld = inp;
            Name = Guid.NewGuid().ToString();
            mText = inp.ButtonText;
            ctor();
        }
        public calsavikLabelButton()
        {
            Name = Guid.NewGuid().ToString();
            ctor();
        }
        /// <summary>
        /// Builds the control: the label showing the value and the button beside it.
        /// </summary>
        private void ctor()
        {
            ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            TheLabel = new calsavikLabel() { Text = mText, HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center };
            mButton = new calsavikButton() { Text = "..." };
            mButton.Clicked += MButton_Clicked;
            this.Add(TheLabel, 0, 0);
            this.Add(mButton, 1, 0);
        }

        public TextAlignment LabelTextAlignment
        {
            get
            {
                return (TextAlignment)GetValue(LabelTextAlignmentProperty);
            }
            set
            {
                // The label is updated here, and again by OnLabelTextAlignmentChanged when
                // SetValue changes the value.
                mLabelTextAlignment = value;
                TheLabel.HorizontalTextAlignment = value;
                SetValue(LabelTextAlignmentProperty, value);
            }
        }
        private static void OnLabelTextAlignmentChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is calsavikLabelButton b && newvalue != null)
            {
                b.TheLabel.HorizontalTextAlignment = (TextAlignment)newvalue;
            }
        }
        public Color ButtonColor
        {
            get
            {
                return (Color)GetValue(ButtonColorProperty);
            }
            set
            {
                mButtonColor = value;
                mButton.BackgroundColor = value;
                SetValue(ButtonColorProperty, value);
            }
        }
        public Color LabelColor
        {
            get
            {
                return (Color)GetValue(LabelColorProperty);
            }
            set
            {
                mLabelColor = value;
                TheLabel.TextColor = value;
                SetValue(LabelColorProperty, value);
            }
        }

        public static readonly BindableProperty TextProperty =
          BindableProperty.Create(
            "Text",
            typeof(string),
            typeof(calsavikLabelButton),
            "",
            BindingMode.OneWay,
            null,
            OnTextChanged);
        /// <summary>
        /// A value of "..." or null leaves the label as it is, and SetText then re-syncs mText and
        /// the input field from the label. For example, Text = "A" and then Text = "..." leaves the
        /// label at "A": the setter first sets mText to "...", and this handler resets it to "A".
        /// </summary>
        private static void OnTextChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var b = (calsavikLabelButton)bindable;
            if (b != null)
            {
                if (newvalue != null && newvalue.ToString() != "...")
                {
                    b.TheLabel.Text = newvalue.ToString();
                }
                b.SetText(b.TheLabel.Text);
            }
        }
        private string mText;
        /// <summary>
        /// As in calsavikEntryButton, a binding updates the label through OnTextChanged, while mText
        /// only changes through this setter or SetText.
        /// </summary>
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                mText = value;
                SetValue(TextProperty, value);
            }
        }
        /// <summary>
        /// When the control is enabled, CHH70 is applied and at once replaced by mButtonColor.
        /// mButtonColor stays null until ButtonColor is set through its setter. When disabled, only
        /// the button background changes to CHH30; the label color is left alone.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "IsEnabled")
            {

                TheLabel.IsEnabled = IsEnabled;
                mButton.IsEnabled = IsEnabled;
                if (IsEnabled)
                {
                    mButton.BackgroundColor = (Color)Application.Current.Resources["CHH70"];
                    TheLabel.TextColor = Colors.Black;
                    mButton.BackgroundColor = mButtonColor;

                }
                else
                {
                    mButton.BackgroundColor = (Color)Application.Current.Resources["CHH30"];

                }
            }
        }
        public event System.EventHandler Clicked;

        /// <summary>
        /// Clicks are dropped while the control is disabled.
        /// </summary>
        private void MButton_Clicked(object sender, EventArgs e)
        {
            if (IsEnabled)
            {
                if (Clicked != null)
                {
                    Clicked(this, new EventArgs());
                }
            }
        }
        public void SetText(string thetext)
        {
            mText = thetext;
            SetText();
        }
        /// <summary>
        /// "..." never reaches the label, but it is still written to calsavikInputFld.Value. For
        /// example, SetText("...") leaves the label showing "A" while Value becomes "...".
        /// </summary>
        public void SetText()
        {
            if (mText != "...")
            {
                TheLabel.Text = mText;
            }
            
            if (calsavikInputFld != null)
            {
                calsavikInputFld.Value = mText;
            }
        }
    }

}
