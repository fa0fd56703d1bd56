using System;
using System.Collections.Immutable;
using Foundation.Annotations;

namespace Foundation.Common.Reactive
{
    /// <summary>
    /// Passes what it observes on to its own observers, so one or more sources can be attached
    /// to it before or after consumers subscribe. Once completed or failed, it tells later
    /// observers the same at once.
    /// </summary>
    public sealed class RelayObservable<T> : IObservable<T>, IObserver<T>
    {
        private readonly object _sync = new object();
        private ImmutableList<IObserver<T>> _observers = ImmutableList<IObserver<T>>.Empty;
        private bool _completed;
        private Exception? _error;

        public IDisposable Subscribe(IObserver<T> observer)
        {
            Check.NotNull(observer, nameof(observer));

            // Both fields are read under one lock, so a late observer sees a matching pair:
            // completed with the error, or completed without one.
            bool completed;
            Exception? error;
            lock (_sync)
            {
                completed = _completed;
                error = _error;
                if (!completed)
                {
                    _observers = _observers.Add(observer);
                }
            }

            // A late observer gets the terminal signal at once, outside the lock. It also gets a
            // disposable that does nothing, since it was never added.
            if (completed)
            {
                if (error != null)
                {
                    observer.OnError(error);
                }
                else
                {
                    observer.OnCompleted();
                }

                return new ActionDisposable(() => { });
            }

            return new ActionDisposable(() =>
            {
                lock (_sync)
                {
                    _observers = _observers.Remove(observer);
                }
            });
        }

        /// <summary>
        /// After completion the list is empty, so values that arrive later reach no one.
        /// </summary>
        public void OnNext(T value)
        {
            foreach (var observer in _observers)
            {
                observer.OnNext(value);
            }
        }

        public void OnError(Exception error)
        {
            Check.NotNull(error, nameof(error));

            foreach (var observer in Complete(error))
            {
                observer.OnError(error);
            }
        }

        public void OnCompleted()
        {
            foreach (var observer in Complete(null))
            {
                observer.OnCompleted();
            }
        }

        /// <summary>
        /// Only the first call hands out the observers. Any later OnError or OnCompleted finds it
        /// completed and tells nobody, so each observer gets at most one terminal signal.
        /// </summary>
        private ImmutableList<IObserver<T>> Complete(Exception? error)
        {
            lock (_sync)
            {
                if (_completed)
                {
                    return ImmutableList<IObserver<T>>.Empty;
                }

                _completed = true;
                _error = error;
                var observers = _observers;
                // The list is cleared, so the completed relay holds no observers.
                _observers = ImmutableList<IObserver<T>>.Empty;
                return observers;
            }
        }
    }
}
