using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Foundation.Annotations;

namespace Foundation.Common.Collections
{
    /// <summary>
    /// A list that reports changes of its contents, and can replace or extend them in one step. Each
    /// change, with its notices, is made under a lock of <see cref="SyncRoot"/>.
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

        /// <inheritdoc />
        public object SyncRoot => ((ICollection)this).SyncRoot;

        /// <summary>
        /// Replaces the contents with <paramref name="items"/> and raises a single reset notification.
        /// </summary>
        public void Reset([NotNull] IEnumerable<T> items)
        {
            Check.NotNull(items, nameof(items));

            lock (SyncRoot)
            {
                CheckReentrancy();
                var snapshot = new List<T>(items);
                Items.Clear();
                foreach (var item in snapshot)
                    Items.Add(item);

                RaiseReset();
            }
        }

        /// <summary>
        /// Adds <paramref name="items"/> at the end and raises a single reset notification.
        /// </summary>
        public void AddRange([NotNull] IEnumerable<T> items)
        {
            Check.NotNull(items, nameof(items));

            lock (SyncRoot)
            {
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
        }

        /// <inheritdoc />
        protected override void InsertItem(int index, T item)
        {
            lock (SyncRoot)
                base.InsertItem(index, item);
        }

        /// <inheritdoc />
        protected override void RemoveItem(int index)
        {
            lock (SyncRoot)
                base.RemoveItem(index);
        }

        /// <inheritdoc />
        protected override void SetItem(int index, T item)
        {
            lock (SyncRoot)
                base.SetItem(index, item);
        }

        /// <inheritdoc />
        protected override void MoveItem(int oldIndex, int newIndex)
        {
            lock (SyncRoot)
                base.MoveItem(oldIndex, newIndex);
        }

        /// <inheritdoc />
        protected override void ClearItems()
        {
            lock (SyncRoot)
                base.ClearItems();
        }

        private void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
