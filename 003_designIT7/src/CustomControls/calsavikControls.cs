/*
 * Custom MAUI controls for the app's screens and its product panel. The label, check box and list
 * view wrap stock controls so each can carry the screen input field it shows, and the label and
 * check box also get a GUID Name. Most of the other controls work through bindable properties
 * whose change callbacks push values into an inner view or a base property. The composite check
 * box, the value picker and the panel entry keep two values in step without looping: a callback
 * runs only when the value really changes. Change flags are set only on edits the user makes.
 */
using galriTia;
using Microsoft.Maui.Layouts;

namespace designIT7.CustomControls
{
    /// <summary>
    /// Label bound to one screen input field; each instance gets its own GUID as Name.
    /// </summary>
    public class calsavikLabel : Label
    {
        /// <summary>
        /// Each label gets a new GUID string as its Name. Font auto-scaling is off, so the text
        /// keeps the size set for it whatever the system font setting is.
        /// </summary>
        public calsavikLabel()
        {
            Name = Guid.NewGuid().ToString();
            FontAutoScalingEnabled = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so a label tied to an input field also
        /// gets its GUID Name and its fixed font size.
        /// </summary>
        public calsavikLabel(calsavikSCR_InputField inp) : this()
        {
            calsavikInputFld = inp;
        }

        public string Tag { get; set; }
        public string Name { get; set; }
        public calsavikSCR_InputField calsavikInputFld { get; set; }
    }

    public class calsavikButton : Button
    {
        /// <summary>
        /// Starts on the "calsavikButton" style key; OnPropertyChanged swaps the key whenever
        /// IsEnabled changes.
        /// </summary>
        public calsavikButton()
        {
            FontAutoScalingEnabled = false;
            Globals.SetStyle(this, "calsavikButton");
        }

        public string Tag { get; set; }

        /// <summary>
        /// Calls the base handler first. Only an IsEnabled change switches between the enabled and
        /// disabled style keys; any other property leaves the style as it was.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(IsEnabled))
            {
                Globals.SetStyle(this, IsEnabled ? "calsavikButton" : "calsavikButtonDisabled");
            }
        }
    }

    public class calsavikCheckBox : CheckBox
    {
        /// <summary>
        /// Gets a GUID Name, as calsavikLabel does.
        /// </summary>
        public calsavikCheckBox()
        {
            Name = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so a check box tied to an input field still
        /// gets its GUID Name.
        /// </summary>
        public calsavikCheckBox(calsavikSCR_InputFieldCheckBox inp) : this()
        {
            calsavikInputFld = inp;
        }

        public string Name { get; set; }
        public calsavikSCR_InputFieldCheckBox calsavikInputFld { get; set; }
    }

    public class calsavikListView : ListView
    {
        public calsavikSCR_InputField calsavikInputFld { get; set; }
    }

    public class calsavikImage : Image
    {
    }

    /// <summary>
    /// A one-unit divider line.
    /// </summary>
    public class calsavikBorderView : BoxView
    {
        /// <summary>
        /// Requests one unit in both directions, so the view stays a hairline whichever way its
        /// layout stretches it; the rest of its look comes from the "BorderViewStyle" key.
        /// </summary>
        public calsavikBorderView()
        {
            HeightRequest = 1;
            WidthRequest = 1;
            Globals.SetStyle(this, "BorderViewStyle");
        }
    }

    public class calsavikVerticalStackLayout : VerticalStackLayout
    {
        /// <summary>
        /// Returns MAUI's own VerticalLayoutManager, so children are measured and arranged as in a
        /// plain VerticalStackLayout.
        /// </summary>
        protected override ILayoutManager CreateLayoutManager()
        {
            return new VerticalLayoutManager(this);
        }
    }

    public class calsavikLineEntry : ContentView
    {
    }

    public class CustomWebView : WebView
    {
    }

    /// <summary>
    /// A view cell whose selected row takes SelectedBackgroundColor.
    /// </summary>
    public class ExtendedViewCell : ViewCell
    {
        /// <summary>
        /// Bindable so the colour can be set in XAML or bound; its default is Transparent.
        /// </summary>
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(ExtendedViewCell), Colors.Transparent);

        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }
    }

    /// <summary>
    /// Shades every other row it is handed.
    /// </summary>
    public class ListViewAlternatingRowProcessor
    {
        /// <summary>
        /// Starts false, so the first cell is white, the second gets CALSAVIK10 and the third is
        /// white again. The flag lives as long as the processor, so one instance carries its parity
        /// across every cell it is handed.
        /// </summary>
        bool mIsRowEven;

        /// <summary>
        /// Accepts any object, but only a ViewCell with a View is painted. The parity flips on
        /// every call, so a skipped cell still uses up a turn. For example, with A a ViewCell, B
        /// not and C a ViewCell, A is white, B is left alone and C gets CALSAVIK10.
        /// </summary>
        public void SetBackColor(object cell)
        {
            if (cell is ViewCell vc && vc.View != null)
            {
                vc.View.BackgroundColor = mIsRowEven ? (Color)Application.Current.Resources["CALSAVIK10"] : Colors.White;
            }
            mIsRowEven = !mIsRowEven;
        }
    }

    /// <summary>
    /// A check box with a caption, as a content view.
    /// </summary>
    public class CustomCheckBox : ContentView
    {
        /// <summary>
        /// Two-way, so a bound model sees taps. The change callback runs only when the value really
        /// changes, which ends the round trip: a tap sets Checked, the callback sets mBox.IsChecked
        /// to the same value, and nothing further fires.
        /// </summary>
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CustomCheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CustomCheckBox)b).OnCheckedChanged((bool)n));

        /// <summary>
        /// The same BindableProperty object under a second name, so binding IsChecked or Checked
        /// reads and writes one value.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = CheckedProperty;

        public static readonly BindableProperty ItemNoProperty = BindableProperty.Create(nameof(ItemNo), typeof(int), typeof(CustomCheckBox), 0);

        /// <summary>
        /// Pushes each new caption straight into the inner label. Change callbacks do not run for
        /// the default, so the label keeps its own text until a value is set.
        /// </summary>
        public static readonly BindableProperty DefaultTextProperty = BindableProperty.Create(nameof(DefaultText), typeof(string), typeof(CustomCheckBox), "",
            propertyChanged: (b, o, n) => ((CustomCheckBox)b).mLabel.Text = (string)n);

        /// <summary>
        /// The label's text colour likewise follows only values set here, not the Black default.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CustomCheckBox), Colors.Black,
            propertyChanged: (b, o, n) => ((CustomCheckBox)b).mLabel.TextColor = (Color)n);

        readonly CheckBox mBox = new CheckBox();
        readonly Label mLabel = new Label() { VerticalTextAlignment = TextAlignment.Center };

        public event EventHandler<EventArgs<bool>> CheckedChanged;

        /// <summary>
        /// A tap on the inner box writes Checked. The property's callback then syncs the box and
        /// raises CheckedChanged, so a tap and a set from code both end in one CheckedChanged.
        /// </summary>
        public CustomCheckBox()
        {
            mBox.CheckedChanged += (s, e) => Checked = e.Value;
            Content = new HorizontalStackLayout() { Children = { mBox, mLabel } };
        }

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }

        public bool IsChecked
        {
            get => Checked;
            set => Checked = value;
        }

        public string DefaultText
        {
            get => (string)GetValue(DefaultTextProperty);
            set => SetValue(DefaultTextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public int ItemNo
        {
            get => (int)GetValue(ItemNoProperty);
            set => SetValue(ItemNoProperty, value);
        }

        /// <summary>
        /// Brings the box into line when Checked was set from code (after a tap it already
        /// matches), then raises the event with the new value.
        /// </summary>
        void OnCheckedChanged(bool value)
        {
            mBox.IsChecked = value;
            CheckedChanged?.Invoke(this, new EventArgs<bool>(value));
        }
    }

    /// <summary>
    /// A button of a menu that grows on press.
    /// </summary>
    public class AnimatedMenuButton : ContentView
    {
        /// <summary>
        /// A click scales the button to 1.1 over 80 ms and back to 1 over another 80 ms. Only after
        /// both awaits does onClick run, so the action starts about 160 ms after the press; onClick
        /// may be null.
        /// </summary>
        public AnimatedMenuButton(string text, Color backColor, Color textColor, Color borderColor, Action onClick, double width, ImageSource image, int fontSize)
        {
            Button button = new Button()
            {
                Text = text,
                BackgroundColor = backColor,
                TextColor = textColor,
                BorderColor = borderColor,
                BorderWidth = 1,
                FontSize = fontSize,
                ImageSource = image,
                WidthRequest = width
            };
            button.Clicked += async (s, e) =>
            {
                await button.ScaleTo(1.1, 80);
                await button.ScaleTo(1, 80);
                onClick?.Invoke();
            };
            Content = button;
        }
    }
}

namespace designIT7.CustomControls
{
    /// <summary>
    /// Width as a settable width request, for the product panel's controls.
    /// </summary>
    static class PanelWidth
    {
        /// <summary>
        /// Registers a double property named "Width" on the given owner, with default -1. Each
        /// change copies the value into WidthRequest. Callbacks do not run for the default, so
        /// WidthRequest stays untouched until a width is set.
        /// </summary>
        public static BindableProperty Create(Type owner)
        {
            return BindableProperty.Create("Width", typeof(double), owner, -1d, propertyChanged: (b, o, n) => ((VisualElement)b).WidthRequest = (double)n);
        }
    }

    /// <summary>
    /// The panel holding one section's details.
    /// </summary>
    public class ExpanderView : ContentView
    {
    }

    public class PanelLabel : Label
    {
        /// <summary>
        /// Hides VisualElement.WidthProperty with a property built by PanelWidth, so setting Width
        /// through it writes WidthRequest; PanelLabelSmall, ittEntry and iitValuePicker do the
        /// same.
        /// </summary>
        public static new readonly BindableProperty WidthProperty = PanelWidth.Create(typeof(PanelLabel));
    }

    public class PanelLabelSmall : Label
    {
        public static new readonly BindableProperty WidthProperty = PanelWidth.Create(typeof(PanelLabelSmall));

        /// <summary>
        /// Sets a font size of 11 at construction; values set later, from markup or code, replace
        /// it.
        /// </summary>
        public PanelLabelSmall()
        {
            FontSize = 11;
        }
    }

    public class PanelImage : Image
    {
    }

    /// <summary>
    /// A value entry of the product panel: HasChanged is set once the user edits it, and IsFocused
    /// follows the focus both ways.
    /// </summary>
    public class ittEntry : Entry
    {
        public static new readonly BindableProperty WidthProperty = PanelWidth.Create(typeof(ittEntry));
        public static readonly BindableProperty HasChangedProperty = BindableProperty.Create(nameof(HasChanged), typeof(bool), typeof(ittEntry), false, BindingMode.TwoWay);
        public static new readonly BindableProperty IsFocusedProperty = BindableProperty.Create("IsFocused", typeof(bool), typeof(ittEntry), false, BindingMode.TwoWay);

        /// <summary>
        /// Every text change sets HasChanged to the entry's focus state. Typing while focused sets
        /// it true; a text change made in code while the entry is unfocused sets it back to false.
        /// Focused and Unfocused write the two-way IsFocusedProperty declared here, so a binding
        /// can follow focus.
        /// </summary>
        public ittEntry()
        {
            TextChanged += (s, e) => HasChanged = IsFocused;
            Focused += (s, e) => SetValue(IsFocusedProperty, true);
            Unfocused += (s, e) => SetValue(IsFocusedProperty, false);
        }

        public string InEntryMode { get; set; }
        public string OutFocusMode { get; set; }

        public bool HasChanged
        {
            get => (bool)GetValue(HasChangedProperty);
            set => SetValue(HasChangedProperty, value);
        }
    }

    /// <summary>
    /// A choice of values: Source the values, ValueSelection the chosen one, IsChanged set when the
    /// user picks.
    /// </summary>
    public class iitValuePicker : Picker
    {
        public static new readonly BindableProperty WidthProperty = PanelWidth.Create(typeof(iitValuePicker));
        /// <summary>
        /// Each new Source becomes the picker's ItemsSource.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(System.Collections.IList), typeof(iitValuePicker),
            propertyChanged: (b, o, n) => ((Picker)b).ItemsSource = (System.Collections.IList)n);
        /// <summary>
        /// Two-way; a value set from code becomes SelectedItem.
        /// </summary>
        public static readonly BindableProperty ValueSelectionProperty = BindableProperty.Create(nameof(ValueSelection), typeof(object), typeof(iitValuePicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Picker)b).SelectedItem = n);
        public static readonly BindableProperty IsChangedProperty = BindableProperty.Create(nameof(IsChanged), typeof(bool), typeof(iitValuePicker), false, BindingMode.TwoWay);

        /// <summary>
        /// When the user picks, SelectedItem differs from ValueSelection, so the value is copied
        /// back and IsChanged turns true. When ValueSelection is set from code, its callback moves
        /// SelectedItem first; the two then match and IsChanged is left alone. Nothing here sets
        /// IsChanged back to false.
        /// </summary>
        public iitValuePicker()
        {
            SelectedIndexChanged += (s, e) =>
            {
                if (!Equals(ValueSelection, SelectedItem))
                {
                    ValueSelection = SelectedItem;
                    IsChanged = true;
                }
            };
        }

        public System.Collections.IList Source
        {
            get => (System.Collections.IList)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public object ValueSelection
        {
            get => GetValue(ValueSelectionProperty);
            set => SetValue(ValueSelectionProperty, value);
        }

        public bool IsChanged
        {
            get => (bool)GetValue(IsChangedProperty);
            set => SetValue(IsChangedProperty, value);
        }
    }

    public class iitButton : Button
    {
        public event EventHandler ButtonPressed;

        /// <summary>
        /// Relays each Clicked as ButtonPressed, with this button as sender.
        /// </summary>
        public iitButton()
        {
            Clicked += (s, e) => ButtonPressed?.Invoke(this, e);
        }
    }
}
