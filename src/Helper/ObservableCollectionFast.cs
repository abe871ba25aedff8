using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Nortabex.Helper
{
    /// <summary>
    /// Modified version observable collection which support AddRange and Reset.
    /// Raises only one Reset event instead of one for each Add/Remove operation
    /// </summary>
    /// <typeparam name="T">Type object of ObservableCollection</typeparam>
    public class ObservableCollectionFast<T> : ObservableCollection<T>
    {
        public ObservableCollectionFast() : base() { }

        public ObservableCollectionFast(IEnumerable<T> collection) : base(collection) { }

        public ObservableCollectionFast(List<T> list) : base(list) { }

        /// <summary>
        /// Adding through Items raises no per-item events; a single Reset is raised at the end,
        /// even for an empty range.
        /// </summary>
        public void AddRange(IEnumerable<T> range)
        {
            foreach (var item in range)
            {
                Items.Add(item);
            }

            // These are the property names ObservableCollection raises itself, so bindings to
            // Count and the indexer refresh.
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Reset(IEnumerable<T> range)
        {
            // Clearing Items raises nothing; the Reset from AddRange covers both the clear and the
            // add.
            Items.Clear();
            AddRange(range);
        }
    }
}
