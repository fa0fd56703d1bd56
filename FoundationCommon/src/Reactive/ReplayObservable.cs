using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Foundation.Annotations;

namespace Foundation.Common.Reactive
{
    /// <summary>
    /// Shares one subscription to its source while it has observers and keeps the last values
    /// the source gave, handing them to each new observer before any newer one.
    /// </summary>
    internal sealed class ReplayObservable<T> : IObservable<T>, IObserver<T>
    {
        private readonly IObservable<T> _source;
        /// <summary>
        /// The value is at least 1. For example, with size 3 and values 1 to 5, the buffer keeps 3,
        /// 4 and 5.
        /// </summary>
        private readonly int _bufferSize;
        private readonly object _gate = new object();
        /// <summary>
        /// The buffer outlives the source subscription. An observer that subscribes after everyone
        /// left still gets the last values from before.
        /// </summary>
        private readonly Queue<T> _buffer = new Queue<T>();
        private ImmutableList<IObserver<T>> _observers = ImmutableList<IObserver<T>>.Empty;
        private IDisposable? _sourceSubscription;

        public ReplayObservable(IObservable<T> source, int bufferSize)
        {
            Check.InRange(ref bufferSize, 1, int.MaxValue, nameof(bufferSize));

            _source = source;
            _bufferSize = bufferSize;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            Check.NotNull(observer, nameof(observer));

            bool first;
            lock (_gate)
            {
                // Replaying under the gate keeps a value arriving meanwhile behind the replayed ones.
                foreach (var value in _buffer)
                {
                    observer.OnNext(value);
                }

                first = _observers.IsEmpty;
                // The observer is added only after the replay. A value that was already delivered
                // before this point appears in the replay, not twice.
                _observers = _observers.Add(observer);
            }

            if (first)
            {
                // Only the first observer starts the source subscription. Later ones share it and
                // rely on the replay for what they missed.
                var subscription = _source.Subscribe(this);
                lock (_gate)
                {
                    _sourceSubscription = subscription;
                }
            }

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

                sourceSubscription?.Dispose();
            });
        }

        /// <summary>
        /// Values are buffered and handed on under the gate. Every observer therefore sees them in
        /// the same order as the buffer, and observer code runs while the gate is held.
        /// </summary>
        void IObserver<T>.OnNext(T value)
        {
            lock (_gate)
            {
                _buffer.Enqueue(value);
                // This trims from the front so that only the newest values are kept.
                while (_buffer.Count > _bufferSize)
                {
                    _buffer.Dequeue();
                }

                foreach (var observer in _observers)
                {
                    observer.OnNext(value);
                }
            }
        }

        /// <summary>
        /// The buffer is kept after an error or completion, and the source subscription is not
        /// dropped here.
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
