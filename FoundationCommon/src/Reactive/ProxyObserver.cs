using System;
using System.Collections.Immutable;
using Foundation.Annotations;

namespace Foundation.Common.Reactive
{
    /// <summary>
    /// An observable over a source that lets a subclass see, change or hold back each value:
    /// it subscribes to the source while it has observers of its own, receives the source's
    /// values in <see cref="OnNext"/> and hands values on with <see cref="Push"/>.
    /// </summary>
    public abstract class ProxyObserver<T> : IObservable<T>, IObserver<T>
    {
        /// <summary>
        /// The source is subscribed to only while this has at least one observer. The last
        /// unsubscribe drops that subscription, and the next subscribe makes a new one.
        /// </summary>
        private readonly IObservable<T> _source;
        private readonly object _sync = new object();
        private ImmutableList<IObserver<T>> _observers = ImmutableList<IObserver<T>>.Empty;
        private IDisposable? _sourceSubscription;

        protected ProxyObserver(IObservable<T> source)
        {
            _source = Check.NotNull(source, nameof(source));
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            Check.NotNull(observer, nameof(observer));

            bool first;
            lock (_sync)
            {
                first = _observers.IsEmpty;
                _observers = _observers.Add(observer);
            }

            if (first)
            {
                // This is called outside the lock, so a source that emits while subscribing
                // reaches OnNext without holding it.
                var subscription = _source.Subscribe(this);
                lock (_sync)
                {
                    _sourceSubscription = subscription;
                }
            }

            return new ActionDisposable(() =>
            {
                IDisposable? sourceSubscription = null;
                lock (_sync)
                {
                    _observers = _observers.Remove(observer);
                    // Disposing twice is harmless. The second removal changes nothing, and the
                    // stored subscription is already null.
                    if (_observers.IsEmpty)
                    {
                        sourceSubscription = _sourceSubscription;
                        _sourceSubscription = null;
                    }
                }

                sourceSubscription?.Dispose();
            });
        }

        /// <summary>
        /// By default every value passes straight through. Subclasses override this and call Push
        /// for the values they let on, changed or not.
        /// </summary>
        public virtual void OnNext(T value)
        {
            Push(value);
        }

        /// <summary>
        /// Errors and completion pass through to the current observers without touching the source
        /// subscription.
        /// </summary>
        public virtual void OnError(Exception error)
        {
            foreach (var observer in _observers)
            {
                observer.OnError(error);
            }
        }

        public virtual void OnCompleted()
        {
            foreach (var observer in _observers)
            {
                observer.OnCompleted();
            }
        }

        protected void Push(T value)
        {
            foreach (var observer in _observers)
            {
                observer.OnNext(value);
            }
        }
    }
}
