using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Reactive
{
    /// <summary>
    /// An observable its owner pushes values into; every value pushed goes to the observers
    /// subscribed at that moment, in the order they subscribed.
    /// </summary>
    public class ObservableSource<T> : IObservable<T>
    {
        private readonly object _sync = new object();
        private ImmutableList<IObserver<T>> _observers = ImmutableList<IObserver<T>>.Empty;

        protected ImmutableList<IObserver<T>> Observers => _observers;

        public IDisposable Subscribe(IObserver<T> observer)
        {
            Check.NotNull(observer, nameof(observer));

            lock (_sync)
            {
                _observers = _observers.Add(observer);
            }

            ObserverSubscribed(observer);
            return new ActionDisposable(() =>
            {
                bool removed;
                lock (_sync)
                {
                    var observers = _observers.Remove(observer);
                    removed = observers != _observers;
                    _observers = observers;
                }

                if (removed)
                {
                    ObserverUnsubscribed(observer);
                }
            });
        }

        /// <summary>Called after an observer has been added.</summary>
        protected virtual void ObserverSubscribed(IObserver<T> observer)
        {
        }

        /// <summary>Called after an observer's subscription has been disposed.</summary>
        protected virtual void ObserverUnsubscribed(IObserver<T> observer)
        {
        }

        /// <summary>Hands the value to each observer in turn, on the calling thread.</summary>
        public virtual void Push(T value)
        {
            foreach (var observer in _observers)
            {
                observer.OnNext(value);
            }
        }

        /// <summary>Ends the sequence for each observer in turn, on the calling thread.</summary>
        public void Completed()
        {
            foreach (var observer in _observers)
            {
                observer.OnCompleted();
            }
        }

        /// <summary>Hands the error to each observer in turn, on the calling thread.</summary>
        public void Error([NotNull] Exception error)
        {
            Check.NotNull(error, nameof(error));

            foreach (var observer in _observers)
            {
                observer.OnError(error);
            }
        }

        /// <summary>
        /// Hands the value to every observer at once, each on the thread pool; completes when all
        /// have taken it.
        /// </summary>
        public Task ParallelPushAsync(T value)
        {
            return Task.WhenAll(_observers.Select(observer => Task.Run(() => observer.OnNext(value))));
        }
    }
}
