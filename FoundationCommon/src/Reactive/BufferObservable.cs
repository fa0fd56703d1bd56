using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Foundation.Annotations;

namespace Foundation.Common.Reactive
{
    /// <summary>
    /// Holds back the values of its source, subscribed while it has observers, until Flush hands
    /// them on as one collection. Disposing it lets go of the source and of the held values.
    /// </summary>
    internal sealed class BufferObservable<T> : IObservable<IReadOnlyCollection<T>>, IObserver<T>, IFlushable
    {
        private readonly IObservable<T> _source;
        private readonly object _gate = new object();
        /// <summary>
        /// Flush replaces this list instead of clearing it, so a collection already handed out
        /// never changes afterwards.
        /// </summary>
        private List<T> _values = new List<T>();
        /// <summary>
        /// Immutable, so a loop outside the lock walks the list as it was when it was read.
        /// </summary>
        private ImmutableList<IObserver<IReadOnlyCollection<T>>> _observers = ImmutableList<IObserver<IReadOnlyCollection<T>>>.Empty;
        private IDisposable? _sourceSubscription;

        public BufferObservable(IObservable<T> source)
        {
            _source = source;
        }

        public IDisposable Subscribe(IObserver<IReadOnlyCollection<T>> observer)
        {
            Check.NotNull(observer, nameof(observer));

            bool first;
            lock (_gate)
            {
                first = _observers.IsEmpty;
                _observers = _observers.Add(observer);
            }

            // Only the first observer subscribes to the source. Subscribing runs the source's
            // code, and that is kept out of the lock.
            if (first)
            {
                var subscription = _source.Subscribe(this);
                lock (_gate)
                {
                    _sourceSubscription = subscription;
                }
            }

            // Disposing the last observer's subscription lets go of the source. Values already
            // held stay until the next Flush or Dispose.
            return new ActionDisposable(() =>
            {
                IDisposable? sourceSubscription = null;
                lock (_gate)
                {
                    _observers = _observers.Remove(observer);
                    if (_observers.IsEmpty)
                    {
                        sourceSubscription = _sourceSubscription;
                        _sourceSubscription = null;
                    }
                }

                // Disposed outside the lock, like the source subscription in Dispose.
                sourceSubscription?.Dispose();
            });
        }

        /// <summary>
        /// Each call sends a collection to every observer, even an empty one. With no observers,
        /// the held values are dropped.
        /// </summary>
        public void Flush()
        {
            List<T> values;
            lock (_gate)
            {
                values = _values;
                _values = new List<T>();
            }

            foreach (var observer in _observers)
            {
                observer.OnNext(values);
            }
        }

        /// <summary>
        /// Observers are dropped without OnCompleted being called.
        /// </summary>
        public void Dispose()
        {
            IDisposable? sourceSubscription;
            lock (_gate)
            {
                sourceSubscription = _sourceSubscription;
                _sourceSubscription = null;
                _observers = ImmutableList<IObserver<IReadOnlyCollection<T>>>.Empty;
                _values = new List<T>();
            }

            sourceSubscription?.Dispose();
        }

        void IObserver<T>.OnNext(T value)
        {
            lock (_gate)
            {
                _values.Add(value);
            }
        }

        /// <summary>
        /// Errors and completion pass on at once; held values are not flushed before them.
        /// </summary>
        void IObserver<T>.OnError(Exception error)
        {
            foreach (var observer in _observers)
            {
                observer.OnError(error);
            }
        }

        void IObserver<T>.OnCompleted()
        {
            foreach (var observer in _observers)
            {
                observer.OnCompleted();
            }
        }
    }
}
