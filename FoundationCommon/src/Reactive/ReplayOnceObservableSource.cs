using System;

namespace Foundation.Common.Reactive
{
    /// <summary>
    /// An <see cref="ObservableSource{T}"/> that keeps the last value pushed while nobody was
    /// subscribed and hands it, once, to the next observer that subscribes.
    /// </summary>
    public sealed class ReplayOnceObservableSource<T> : ObservableSource<T>
    {
        private readonly object _sync = new object();
        private bool _hasPending;
        private T _pending = default!;

        public override void Push(T value)
        {
            lock (_sync)
            {
                if (Observers.IsEmpty)
                {
                    _pending = value;
                    _hasPending = true;
                    return;
                }
            }

            base.Push(value);
        }

        protected override void ObserverSubscribed(IObserver<T> observer)
        {
            T pending;
            lock (_sync)
            {
                if (!_hasPending)
                {
                    return;
                }

                pending = _pending;
                _pending = default!;
                _hasPending = false;
            }

            observer.OnNext(pending);
        }
    }
}
