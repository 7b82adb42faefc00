// Stands in for Syncfusion.Maui.ListView's SfListView: a ContentView hosting a MAUI ListView.
using System.Collections;

namespace Syncfusion.Maui.ListView
{
    /// <summary>
    /// Carries no data here, unlike Syncfusion's, which lists the added and removed items; handlers
    /// read SelectedItem instead.
    /// </summary>
    public class ItemSelectionChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Empty as well, while Syncfusion's carries the tapped item; here handlers learn it only
    /// through SelectedItem, which Tap sets before raising this.
    /// </summary>
    public class ItemTappedEventArgs : EventArgs
    {
    }

    public enum DragAction
    {
        Start,
        Dragging,
        Drop
    }

    public class ItemDraggingEventArgs : EventArgs
    {
        public DragAction Action { get; init; }

        public int OldIndex { get; init; }

        public int NewIndex { get; init; }

        public bool Cancel { get; set; }
    }

    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).mList.ItemsSource = (IEnumerable)n);

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfListView)b).mList.SelectedItem = n);

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).mList.ItemTemplate = AsCellTemplate((DataTemplate)n));

        public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), -1d,
            propertyChanged: (b, o, n) => ((SfListView)b).mList.RowHeight = (int)(double)n);

        readonly Microsoft.Maui.Controls.ListView mList = new Microsoft.Maui.Controls.ListView();

        public SfListView()
        {
            Content = mList;
            mList.ItemTapped += (s, e) => Tap(e.Item);
        }

        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public event EventHandler<ItemDraggingEventArgs> ItemDragging;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public double ItemSize
        {
            get => (double)GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }

        // What a user's tap on a row does: select it, then report the change and the tap.
        public void Tap(object item)
        {
            bool changed = !Equals(SelectedItem, item);
            SelectedItem = item;
            if (changed)
            {
                SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs());
            }
            ItemTapped?.Invoke(this, new ItemTappedEventArgs());
        }

        // What a user's drag of a row does; the list's owner moves the item unless it cancels.
        public bool Move(int oldIndex, int newIndex)
        {
            foreach (DragAction action in new[] { DragAction.Start, DragAction.Dragging, DragAction.Drop })
            {
                ItemDraggingEventArgs args = new ItemDraggingEventArgs { Action = action, OldIndex = oldIndex, NewIndex = newIndex };
                ItemDragging?.Invoke(this, args);
                if (args.Cancel)
                {
                    return false;
                }
            }
            return true;
        }

        static DataTemplate AsCellTemplate(DataTemplate template)
        {
            if (template == null)
            {
                return null;
            }
            return new DataTemplate(() =>
            {
                object content = template.CreateContent();
                return content as Cell ?? new ViewCell { View = (View)content };
            });
        }
    }
}

namespace Syncfusion.Maui.ListView.Helpers { internal static class Placeholder { } }
namespace Syncfusion.Maui.ListView.Internal { internal static class Placeholder { } }
