// Stands in for Syncfusion.Maui.Buttons' SfSegmentedControl (MAUI buttons in a row), the licence provider (accepts the key, nothing more) and unused namespaces.
using System.Collections;

namespace Syncfusion.Maui.Buttons
{
    public class SfSegmentItem
    {
        public string Text { get; set; }

        public double Width { get; set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public int? NewIndex { get; init; }

        public SfSegmentItem NewValue { get; init; }
    }

    public class SfSegmentedControl : ContentView
    {
        readonly HorizontalStackLayout mRow = new HorizontalStackLayout();
        readonly List<SfSegmentItem> mItems = new List<SfSegmentItem>();
        IEnumerable mItemsSource;
        int? mSelectedIndex;

        public SfSegmentedControl()
        {
            Content = mRow;
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource
        {
            get => mItemsSource;
            set
            {
                mItemsSource = value;
                mItems.Clear();
                mRow.Children.Clear();
                foreach (object o in value ?? Array.Empty<object>())
                {
                    SfSegmentItem item = o as SfSegmentItem ?? new SfSegmentItem { Text = o?.ToString() };
                    Button b = new Button { Text = item.Text };
                    if (item.Width > 0)
                    {
                        b.WidthRequest = item.Width;
                    }
                    int index = mItems.Count;
                    b.Clicked += (s, e) => SelectedIndex = index;
                    mItems.Add(item);
                    mRow.Children.Add(b);
                }
                Highlight();
            }
        }

        public int? SelectedIndex
        {
            get => mSelectedIndex;
            set
            {
                if (value == mSelectedIndex)
                {
                    return;
                }
                mSelectedIndex = value;
                Highlight();
                SfSegmentItem item = value >= 0 && value < mItems.Count ? mItems[value.Value] : null;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { NewIndex = value, NewValue = item });
            }
        }

        /// <summary>
        /// The colours are fixed in this stub, while Syncfusion's control takes the selection look
        /// from its SelectionIndicatorSettings.
        /// </summary>
        void Highlight()
        {
            for (int i = 0; i < mRow.Children.Count; i++)
            {
                Button b = (Button)mRow.Children[i];
                bool selected = i == mSelectedIndex;
                b.BackgroundColor = selected ? Colors.SteelBlue : Colors.White;
                b.TextColor = selected ? Colors.White : Colors.Black;
            }
        }
    }
}

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}

namespace Syncfusion.Compression { internal static class Placeholder { } }
namespace Syncfusion.Maui.Core { internal static class Placeholder { } }
namespace Syncfusion.Maui.Data { internal static class Placeholder { } }
namespace Syncfusion.Pdf.Interactive { internal static class Placeholder { } }
namespace Syncfusion.Pdf.Parsing { internal static class Placeholder { } }
namespace Syncfusion.Pdf.Tables { internal static class Placeholder { } }
