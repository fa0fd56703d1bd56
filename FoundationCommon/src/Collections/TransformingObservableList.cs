using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Foundation.Annotations;

namespace Foundation.Common.Collections
{
    /// <summary>
    /// A list that follows a source list, holding for each source item the item made from it by a
    /// selector. When a made item leaves the list (its source item was removed or replaced, or the
    /// source was reset), <c>onRemoved</c> is called with both items.
    /// </summary>
    /// <typeparam name="TIn">The type of the source items.</typeparam>
    /// <typeparam name="TOut">The type of the made items.</typeparam>
    public sealed class TransformingObservableList<TIn, TOut> : ObservableList<TOut>, IDisposable, INotifyDisposed
    {
        private readonly IObservableReadOnlyCollection<TIn> _source;
        private readonly Func<TIn, TOut> _selector;
        private readonly Action<TIn, TOut> _onRemoved;
        private readonly List<TIn> _sourceItems;
        private readonly bool _disposeSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="TransformingObservableList{TIn, TOut}"/> class
        /// holding an item for each item the source holds now. With <paramref name="disposeSource"/>,
        /// the list owns its source and disposes it (when disposable) along with itself.
        /// </summary>
        public TransformingObservableList(
            [NotNull] IObservableReadOnlyCollection<TIn> source,
            [NotNull] Func<TIn, TOut> selector,
            [NotNull] Action<TIn, TOut> onRemoved,
            bool disposeSource = false)
        {
            Check.NotNull(source, nameof(source));
            Check.NotNull(selector, nameof(selector));
            Check.NotNull(onRemoved, nameof(onRemoved));

            _source = source;
            _selector = selector;
            _onRemoved = onRemoved;
            _sourceItems = new List<TIn>();
            _disposeSource = disposeSource;

            Rebuild();
            _source.CollectionChanged += OnSourceCollectionChanged;
        }

        /// <inheritdoc />
        public event EventHandler? Disposed;

        /// <summary>
        /// Stops following the source and lets go of every made item through <c>onRemoved</c>, then
        /// disposes an owned source and raises <see cref="Disposed"/>.
        /// </summary>
        public void Dispose()
        {
            _source.CollectionChanged -= OnSourceCollectionChanged;
            RemoveAll();
            if (_disposeSource)
            {
                (_source as IDisposable)?.Dispose();
            }

            Disposed?.Invoke(this, EventArgs.Empty);
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewItems != null && e.NewStartingIndex >= 0:
                    for (var i = 0; i < e.NewItems.Count; i++)
                        InsertItemFor(e.NewStartingIndex + i, (TIn)e.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldItems != null && e.OldStartingIndex >= 0:
                    for (var i = 0; i < e.OldItems.Count; i++)
                        RemoveItemAt(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace when e.NewItems != null && e.NewStartingIndex >= 0:
                    for (var i = 0; i < e.NewItems.Count; i++)
                    {
                        RemoveItemAt(e.NewStartingIndex + i);
                        InsertItemFor(e.NewStartingIndex + i, (TIn)e.NewItems[i]);
                    }
                    break;
                case NotifyCollectionChangedAction.Move when e.OldStartingIndex >= 0 && e.NewStartingIndex >= 0:
                    var moved = _sourceItems[e.OldStartingIndex];
                    _sourceItems.RemoveAt(e.OldStartingIndex);
                    _sourceItems.Insert(e.NewStartingIndex, moved);
                    Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                default:
                    // Reset, or a change that gives no positions: start again from the source.
                    RemoveAll();
                    Rebuild();
                    break;
            }
        }

        private void InsertItemFor(int index, TIn sourceItem)
        {
            _sourceItems.Insert(index, sourceItem);
            Insert(index, _selector(sourceItem));
        }

        private void RemoveItemAt(int index)
        {
            var sourceItem = _sourceItems[index];
            var item = this[index];
            _sourceItems.RemoveAt(index);
            RemoveAt(index);
            _onRemoved(sourceItem, item);
        }

        private void Rebuild()
        {
            var made = new List<TOut>(_source.Count);
            foreach (var sourceItem in _source)
            {
                _sourceItems.Add(sourceItem);
                made.Add(_selector(sourceItem));
            }

            AddRange(made);
        }

        private void RemoveAll()
        {
            var sourceItems = _sourceItems.ToArray();
            var items = new List<TOut>(this);
            _sourceItems.Clear();
            Clear();
            for (var i = 0; i < sourceItems.Length; i++)
                _onRemoved(sourceItems[i], items[i]);
        }
    }
}
