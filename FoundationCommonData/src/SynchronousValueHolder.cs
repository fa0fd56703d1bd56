/*
 * Holds the latest value of T. It starts at the given default, is loaded once from a provider on a
 * thread-pool task, and is overwritten by values pushed through an external subscription. Both the
 * initial load and each pushed value go through the same lock-guarded store and then raise
 * ValueChanged with that value. The subscription is attached in the constructor just after the
 * load starts, so a pushed value may arrive before or after the initial one, and whichever is
 * stored last wins. Disposal waits for the load and then disposes the subscription.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Data
{
    public sealed class SynchronousValueHolder<T> : IAsyncDisposable, IDisposable
    {
        #region Fields

        /// <summary>
        /// The initial-load task, awaited by WaitInitializedAsync and by both dispose methods,
        /// which rethrow its fault.
        /// </summary>
        private readonly Task _initializationTask;
        private readonly object _syncRoot;
        private readonly IDisposable _subscription;

        private T _value;
        /// <summary>
        /// Set in each dispose method's finally block, so later dispose calls skip both the wait
        /// and the second Dispose of the subscription.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Backing delegate for ValueChanged, updated lock-free by the add and remove accessors.
        /// </summary>
        private EventHandler<ValueEventArgs<T>> _valueChanged;

        #endregion

        #region Interface

        public SynchronousValueHolder([NotNull] Func<Task<T>> initialValueProvider,
            [NotNull] Func<Action<T>, IDisposable> subscribe, T defaultValue)
        {
            Check.NotNull(initialValueProvider, nameof(initialValueProvider));
            Check.NotNull(subscribe, nameof(subscribe));

            _syncRoot = new object();
            _value = defaultValue;

            // Task.Run keeps the constructor from blocking on the provider, including any
            // synchronous work it does before its first await.
            _initializationTask = Task.Run(() => GetInitialAndSubscribeAsync(initialValueProvider));
            // Hands OnValueChanged to the caller's subscribe function and keeps the returned
            // handle so disposal can detach it.
            _subscription = subscribe(OnValueChanged);
        }

        #region IAsyncDisposable implementation

        public async ValueTask DisposeAsync()
        {
            if (!_disposed)
            {
                // Waits for the initial load first; if it faulted, the exception surfaces here
                // after the subscription is disposed.
                try
                {
                    await _initializationTask.ConfigureAwait(false);
                }
                finally
                {
                    _subscription.Dispose();

                    _disposed = true;
                }
            }
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            if (!_disposed)
            {
                try
                {
                    // Blocks until the load ends; GetAwaiter().GetResult() rethrows a fault as the
                    // original exception, not wrapped in AggregateException.
                    _initializationTask.GetAwaiter().GetResult();
                }
                finally
                {
                    _subscription.Dispose();

                    _disposed = true;
                }
            }
        }

        #endregion

        public event EventHandler<ValueEventArgs<T>> ValueChanged
        {
            add
            {
                EventHandler<ValueEventArgs<T>> oldHandler, newHandler;
                // If another thread swaps _valueChanged between the read and CompareExchange, the
                // exchange fails and the combine is redone on the fresh delegate.
                do
                {
                    oldHandler = _valueChanged;
                    newHandler = (EventHandler<ValueEventArgs<T>>) Delegate.Combine(oldHandler, value);
                } while (Interlocked.CompareExchange(ref _valueChanged, newHandler, oldHandler) !=
                         oldHandler);
            }
            remove
            {
                EventHandler<ValueEventArgs<T>> oldHandler, newHandler;
                do
                {
                    oldHandler = _valueChanged;
                    newHandler = (EventHandler<ValueEventArgs<T>>) Delegate.Remove(oldHandler, value);
                } while (Interlocked.CompareExchange(ref _valueChanged, newHandler, oldHandler) !=
                         oldHandler);
            }
        }

        public T Value
        {
            get
            {
                // Pairs with SetWithLock so a reader never sees a partly written value, which
                // matters for large struct types.
                lock (_syncRoot)
                {
                    return _value;
                }
            } 
        }

        /// <summary>
        /// Completes when the initial value is stored and announced, and rethrows the provider's
        /// exception if it failed.
        /// </summary>
        public async Task WaitInitializedAsync()
        {
            await _initializationTask.ConfigureAwait(false);
        }

        #endregion

        #region Auxiliary

        /// <summary>
        /// Wraps a handler taking T in an event handler, subscribes it, and returns a disposable
        /// that unsubscribes that same handler instance.
        /// </summary>
        private static IDisposable Subscribe(Action<T> handler,
            Action<EventHandler<ValueEventArgs<T>>> subscribe,
            Action<EventHandler<ValueEventArgs<T>>> unsubscribe)
        {
            var eventHandler = new EventHandler<ValueEventArgs<T>>(
                (sender, e) => handler(e.Value));

            subscribe(eventHandler);

            return Disposable.Create(unsubscribe, eventHandler);
        }

        private async Task GetInitialAndSubscribeAsync([NotNull] Func<Task<T>> initialValueProvider)
        {
            var initialValue = await initialValueProvider().ConfigureAwait(false);
            SetWithLock(initialValue);
            // Raises the event outside the lock with the loaded value rather than re-reading
            // _value, so handlers get this value even if a push overwrote it meanwhile.
            _valueChanged?.Invoke(this, new ValueEventArgs<T>(initialValue));
        }

        private void OnValueChanged(T value)
        {
            SetWithLock(value);
            _valueChanged?.Invoke(this, new ValueEventArgs<T>(value));
        }

        private void SetWithLock(T value)
        {
            lock (_syncRoot)
            {
                _value = value;
            }
        }

        #endregion
    }
}
