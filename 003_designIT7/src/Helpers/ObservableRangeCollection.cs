/*
 * Extends ObservableCollection with bulk add and replace. Items are written straight into the
 * inner list, so no per-item events fire. After that, a "Count" and an "Item[]" property change
 * and a single Reset tell bound views to reread the whole list.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace designIT7.Helpers
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        public void AddRange(IEnumerable<T> items, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add)
        {
            // Throws if called from inside a CollectionChanged handler while other handlers are
            // attached, as the base collection's own changes do.
            CheckReentrancy();
            foreach (T item in items.ToList())
            {
                Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            // A Reset, not an Add, is raised, so listeners reread everything even though items
            // were only appended.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Replaces the whole contents and raises a single Reset.
        /// </summary>
        public void ReplaceRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            // The new items are copied into a list before Clear, because a lazy query over this
            // same collection would otherwise be emptied before it is read.
            List<T> newitems = items.ToList();
            Items.Clear();
            foreach (T item in newitems)
            {
                Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
