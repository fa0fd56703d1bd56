/*
 * Routes callbacks raised by a callback recipient into one observable per callback type. After
 * Initialize subscribes to the recipient's CallbackReceived event, each incoming callback is
 * queued on the operation queue. When the queued work runs, it looks up the sink for the
 * callback's exact runtime type and pushes the callback to that sink's subscribers. Sinks are
 * created lazily by GetObservable, so a callback whose type has no sink yet is dropped. Disposal
 * unsubscribes from the recipient and disposes the queue owner, once.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Reactive;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Rpc;

namespace Foundation.Rpc.Client
{
    public sealed class CallbackObservable : ICallbackObservable, ICallbackObservableError, IInitializable, IAsyncDisposable, IDisposable
    {
        private readonly ICallbackRecipient callbackRecipient;

        /// <summary>
        /// Keyed by exact type: lookups use callback.GetType(), so a derived callback reaches only
        /// a sink registered for that derived type.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Sink> callbacksByType;

        private readonly ITaskQueue operationQueue;

        private readonly ITaskQueueOwnershipToken operationQueueOwner;

        /// <summary>
        /// 0 while live, 1 once disposed; Interlocked.Exchange lets only the first Dispose or
        /// DisposeAsync call perform teardown.
        /// </summary>
        private int isDisposed;

        public CallbackObservable(ICallbackRecipient callbackRecipient)
        {
            Check.NotNull(callbackRecipient, "callbackRecipient");

            this.callbackRecipient = callbackRecipient;
            this.callbacksByType = new ConcurrentDictionary<Type, Sink>();
            this.operationQueue = TaskQueueFactory.CreateWithLogging($"{nameof(CallbackObservable)}", out this.operationQueueOwner);
        }

        public void Initialize()
        {
            // No callbacks are received until this runs.
            this.callbackRecipient.CallbackReceived += this.HandleCallback;
        }

        public IObservable<TCallback> GetObservable<TCallback>() where TCallback : Callback
        {
            // Creates the sink on the first request for a type, so earlier callbacks of that type
            // were already discarded.
            return this.callbacksByType.GetOrAdd(typeof(TCallback), type => new Sink(type)).GetObservable<TCallback>();
        }

        public async ValueTask DisposeAsync()
        {
            if (Interlocked.Exchange(ref this.isDisposed, 1) == 0)
            {
                this.callbackRecipient.CallbackReceived -= this.HandleCallback;

                await ((IAsyncDisposable)this.operationQueueOwner).DisposeAsync().ConfigureAwait(false);
            }
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref this.isDisposed, 1) == 0)
            {
                this.callbackRecipient.CallbackReceived -= this.HandleCallback;

                ((IDisposable)this.operationQueueOwner).Dispose();
            }
        }

        private void HandleCallback(object sender, ValueEventArgs<Callback> e)
        {
            // Callbacks raised after disposal are ignored instead of being queued.
            if (this.isDisposed == 0)
            {
                var callback = e.Value;
                this.operationQueue.WithOperationName($"{nameof(HandleCallback)} {callback.GetType().FullName}").Enqueue(async () =>
                {
                    // The sink is looked up when the queued work runs, so a sink added after the
                    // callback was received can still get it.
                    if (this.callbacksByType.TryGetValue(callback.GetType(), out var callbackSink))
                    {
                        await callbackSink.HandleCallbackAsync(callback).ConfigureAwait(false);
                    }
                });
            }
        }

        void ICallbackObservableError.SetError<T>(Exception exception)
        {
            // With no sink for T, the error is discarded.
            if (this.callbacksByType.TryGetValue(typeof(T), out var callbackSink))
            {
                callbackSink.SetError(exception);
            }
        }

        private sealed class Sink
        {
            private readonly Type type;

            private readonly ObservableSource<Callback> observable;

            public Sink(Type type)
            {
                Check.NotNull(type, "type");

                this.type = type;
                this.observable = new ObservableSource<Callback>();
            }

            public async Task HandleCallbackAsync(Callback callback)
            {
                await this.observable.ParallelPushAsync(callback).ConfigureAwait(false);
            }

            public void SetError(Exception exception)
            {
                this.observable.Error(exception);
            }

            public IObservable<T1> GetObservable<T1>()
            {
                // The sink's type is fixed at creation, so asking for any other type throws.
                if (typeof(T1) != this.type)
                {
                    throw new InvalidOperationException();
                }

                return ((IObservable<Callback>)this.observable).OfType<Callback, T1>();
            }
        }
    }
}
