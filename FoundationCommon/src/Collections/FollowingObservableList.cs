using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Foundation.Annotations;

namespace Foundation.Common.Collections
{
    /// <summary>
    /// A list made from a source list, made again on each change of the source and brought to it
    /// item by item (inserts, moves and removals), so that items the change left alone stay and
    /// report no change.
    /// </summary>
    /// <typeparam name="TIn">The type of the source items.</typeparam>
    /// <typeparam name="TOut">The type of the items.</typeparam>
    public abstract class FollowingObservableList<TIn, TOut> : ObservableList<TOut>, IDisposable, INotifyDisposed
    {
        private readonly bool _disposeSource;
        private bool _disposed;

        /// <summary>
        /// With <paramref name="disposeSource"/>, the list owns its source and disposes it (when
        /// disposable) along with itself. The subclass starts following with <see cref="Follow"/>.
        /// </summary>
        protected FollowingObservableList([NotNull] IObservableReadOnlyCollection<TIn> source, bool disposeSource)
        {
            Source = Check.NotNull(source, nameof(source));
            _disposeSource = disposeSource;
        }

        /// <inheritdoc />
        public event EventHandler? Disposed;

        /// <summary>
        /// Gets the source list.
        /// </summary>
        protected IObservableReadOnlyCollection<TIn> Source { get; }

        /// <summary>
        /// Stops following the source, disposes an owned source and raises <see cref="Disposed"/>.
        /// </summary>
        public void Dispose()
        {
            lock (SyncRoot)
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                Source.CollectionChanged -= OnSourceCollectionChanged;
                OnDisposing();
            }

            if (_disposeSource)
            {
                (Source as IDisposable)?.Dispose();
            }

            Disposed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Makes the list from the source now, and again on each of its changes.
        /// </summary>
        protected void Follow()
        {
            Update();
            Source.CollectionChanged += OnSourceCollectionChanged;
        }

        /// <summary>
        /// Makes the items the list should hold from the source as it is now.
        /// </summary>
        protected abstract IList<TOut> Make();

        /// <summary>
        /// Called under the lock after the list was brought to what <see cref="Make"/> gave.
        /// </summary>
        protected virtual void OnUpdated()
        {
        }

        /// <summary>
        /// Called once, under the lock, when the list stops following its source.
        /// </summary>
        protected virtual void OnDisposing()
        {
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Update();
        }

        private void Update()
        {
            lock (SyncRoot)
            {
                if (_disposed)
                {
                    return;
                }

                var target = Make();
                var comparer = EqualityComparer<TOut>.Default;
                for (var i = 0; i < target.Count; i++)
                {
                    if (i < Count && comparer.Equals(this[i], target[i]))
                    {
                        continue;
                    }

                    var found = -1;
                    for (var j = i + 1; j < Count; j++)
                    {
                        if (comparer.Equals(this[j], target[i]))
                        {
                            found = j;
                            break;
                        }
                    }

                    if (found >= 0)
                    {
                        Move(found, i);
                    }
                    else
                    {
                        Insert(i, target[i]);
                    }
                }

                while (Count > target.Count)
                {
                    RemoveAt(Count - 1);
                }

                OnUpdated();
            }
        }
    }
}
