using System;
using System.Collections.Generic;

namespace Foundation.Common.Reactive
{
    /// <summary>
    /// An <see cref="ObservableSource{T}"/> that keeps the values pushed while nobody was
    /// subscribed and hands them, once and in order, to the next observer that subscribes.
    /// </summary>
    public sealed class ReplayOnceObservableSource<T> : ObservableSource<T>
    {
        private readonly object _sync = new object();
        private readonly List<T> _pending = new List<T>();

        public override void Push(T value)
        {
            lock (_sync)
            {
                if (Observers.IsEmpty)
                {
                    _pending.Add(value);
                    return;
                }
            }

            base.Push(value);
        }

        protected override void ObserverSubscribed(IObserver<T> observer)
        {
            T[] pending;
            lock (_sync)
            {
                pending = _pending.ToArray();
                _pending.Clear();
            }

            foreach (var value in pending)
            {
                observer.OnNext(value);
            }
        }
    }
}
