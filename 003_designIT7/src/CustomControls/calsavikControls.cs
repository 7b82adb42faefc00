using galriTia;
using Microsoft.Maui.Layouts;

namespace designIT7.CustomControls
{
    /// <summary>
    /// Label bound to one screen input field; each instance gets its own GUID as Name.
    /// </summary>
    public class calsavikLabel : Label
    {
        public calsavikLabel()
        {
            Name = Guid.NewGuid().ToString();
            FontAutoScalingEnabled = false;
        }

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
        public calsavikButton()
        {
            FontAutoScalingEnabled = false;
            Globals.SetStyle(this, "calsavikButton");
        }

        public string Tag { get; set; }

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
        public calsavikCheckBox()
        {
            Name = Guid.NewGuid().ToString();
        }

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
        public calsavikBorderView()
        {
            HeightRequest = 1;
            WidthRequest = 1;
            Globals.SetStyle(this, "BorderViewStyle");
        }
    }

    public class calsavikVerticalStackLayout : VerticalStackLayout
    {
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
        bool mIsRowEven;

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
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CustomCheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CustomCheckBox)b).OnCheckedChanged((bool)n));

        public static readonly BindableProperty DefaultTextProperty = BindableProperty.Create(nameof(DefaultText), typeof(string), typeof(CustomCheckBox), "",
            propertyChanged: (b, o, n) => ((CustomCheckBox)b).mLabel.Text = (string)n);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CustomCheckBox), Colors.Black,
            propertyChanged: (b, o, n) => ((CustomCheckBox)b).mLabel.TextColor = (Color)n);

        readonly CheckBox mBox = new CheckBox();
        readonly Label mLabel = new Label() { VerticalTextAlignment = TextAlignment.Center };

        public event EventHandler<EventArgs<bool>> CheckedChanged;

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

        public int ItemNo { get; set; }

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
