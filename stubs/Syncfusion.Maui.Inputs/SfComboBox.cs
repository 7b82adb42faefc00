// Stands in for Syncfusion.Maui.Inputs' SfComboBox: a MAUI Picker with the combo box's names.
namespace Syncfusion.Maui.Inputs
{
    public class SelectionChangedEventArgs : EventArgs
    {
    }

    public class SfComboBox : Picker
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfComboBox), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfComboBox)b).OnTextChanged((string)n));

        public SfComboBox()
        {
            SelectedIndexChanged += (s, e) =>
            {
                if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
                {
                    Text = Items[SelectedIndex];
                }
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            };
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// A Picker takes no typed text, so nothing can be typed here; IsEditable only lets Text
        /// hold a value outside Items without clearing the selection.
        /// </summary>
        public bool IsEditable { get; set; }

        public string Placeholder
        {
            get => Title;
            set => Title = value;
        }

        public Color PlaceholderColor
        {
            get => TitleColor;
            set => TitleColor = value;
        }

        void OnTextChanged(string text)
        {
            int index = text == null ? -1 : Items.IndexOf(text);
            if (index >= 0 || !IsEditable)
            {
                SelectedIndex = index;
            }
        }
    }
}

namespace Syncfusion.Maui.Inputs.DropDownControls { internal static class Placeholder { } }
