using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Foundation.Annotations;

namespace Foundation.Common.Collections
{
    /// <summary>
    /// A list that reports changes of its contents, and can replace or extend them in one step.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public class ObservableList<T> : ObservableCollection<T>, IObservableReadOnlyCollection<T>
    {
        /// <summary>
        /// Initializes a new, empty instance of the <see cref="ObservableList{T}"/> class.
        /// </summary>
        public ObservableList()
        {
        }

        /// <summary>
        /// Replaces the contents with <paramref name="items"/> and raises a single reset notification.
        /// </summary>
        public void Reset([NotNull] IEnumerable<T> items)
        {
            Check.NotNull(items, nameof(items));

            CheckReentrancy();
            var snapshot = new List<T>(items);
            Items.Clear();
            foreach (var item in snapshot)
                Items.Add(item);

            RaiseReset();
        }

        /// <summary>
        /// Adds <paramref name="items"/> at the end and raises a single reset notification.
        /// </summary>
        public void AddRange([NotNull] IEnumerable<T> items)
        {
            Check.NotNull(items, nameof(items));

            CheckReentrancy();
            var added = false;
            foreach (var item in new List<T>(items))
            {
                Items.Add(item);
                added = true;
            }

            if (added)
                RaiseReset();
        }

        private void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
