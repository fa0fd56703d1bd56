using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Foundation.Common.Collections
{
    /// <summary>
    /// A read-only list that reports changes of its contents.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public interface IObservableReadOnlyCollection<out T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the object the collection's changes, with their notices, are made under a lock of:
        /// holding it, a reader sees no change until it lets go.
        /// </summary>
        object SyncRoot { get; }
    }
}
