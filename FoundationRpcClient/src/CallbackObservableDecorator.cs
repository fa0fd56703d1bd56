/*
 * Wraps another callback observable so that, for callback types not marked
 * CallbackNoInvalidateAttribute, each subscription also asks the server to invalidate that
 * callback type and waits for an answer. GetObservable takes the inner observable from the
 * decoratee and hands it, with the shared logger, channel, error sink and configuration, to a
 * private CallbackObservable. Its Subscribe attaches the caller's observer, adds a second internal
 * subscription and a timer, then sends InvalidateCallbackCommand. The first notification on the
 * internal subscription stops the timer. If the configured timeout passes first, a
 * TimeoutException is reported through ICallbackObservableError.SetError<T>.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Reactive;
using Foundation.Logging;
using Foundation.Rpc.Communication.Commands;

using Microsoft.Extensions.Logging;

namespace Foundation.Rpc.Client
{
    internal sealed class CallbackObservableDecorator : ICallbackObservable
    {
        private readonly ILogger _logger;
        private readonly ICallbackObservable _decoratee;
        private readonly ICommandQueryChannel _commandQueryChannel;
        private readonly ICallbackObservableError _observableError;
        private readonly IRpcConfiguration _configuration;

        public CallbackObservableDecorator(
            ILogger<CallbackObservableDecorator> logger,
            ICallbackObservable decoratee,
            ICommandQueryChannel commandQueryChannel,
            ICallbackObservableError observableError,
            IRpcConfiguration configuration)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(decoratee, nameof(decoratee));
            Check.NotNull(commandQueryChannel, nameof(commandQueryChannel));
            Check.NotNull(observableError, nameof(observableError));
            Check.NotNull(configuration, nameof(configuration));

            _logger = logger;
            _decoratee = decoratee;
            _commandQueryChannel = commandQueryChannel;
            _observableError = observableError;
            _configuration = configuration;
        }

        public IObservable<TCallback> GetObservable<TCallback>() where TCallback : Callback
        {
            var inner = _decoratee.GetObservable<TCallback>();

            return new CallbackObservable<TCallback>(_logger, inner, _commandQueryChannel, _observableError, _configuration);
        }

        private class CallbackObservable<T> : IObservable<T> where T : Callback
        {
            private readonly ILogger _logger;
            private readonly IObservable<T> _inner;
            private readonly ICommandQueryChannel _commandQueryChannel;
            private readonly ICallbackObservableError _observableError;
            private readonly IRpcConfiguration _configuration;

            public CallbackObservable(ILogger logger, IObservable<T> inner, ICommandQueryChannel commandQueryChannel,
                ICallbackObservableError observableError, IRpcConfiguration configuration)
            {
                _logger = logger;
                _inner = inner;
                _commandQueryChannel = commandQueryChannel;
                _observableError = observableError;
                _configuration = configuration;
            }

            /// <summary>
            /// Returns only the caller's subscription from the inner observable. The internal watch
            /// subscription and the timer are held by the local functions below, and the first
            /// notification ends them.
            /// </summary>
            public IDisposable Subscribe(IObserver<T> observer)
            {
                var callbackTypeName = typeof(T).FullName;
                var callbackCancelledObserver = _inner.Subscribe(observer);

                // Types carrying this attribute get just the plain subscription, with no
                // invalidate command and no timer.
                if (Attribute.IsDefined(typeof(T), typeof(CallbackNoInvalidateAttribute)))
                {
                    _logger.Trace("Observer {0} found no undo check", callbackTypeName);
                }
                else
                {
                    // sync guards subscription and cts, which the subscribing thread, the timer
                    // and the notification thread may all reach.
                    var sync = new object();
                    IDisposable subscription = null;

                    CancellationTokenSource cts = new CancellationTokenSource();
                    // The token is read once here so RunTimeout never touches cts, which Release
                    // disposes and sets to null.
                    CancellationToken token = cts.Token;

                    // Runs without being awaited. With a DefaultOperationTimeout of 30 seconds and
                    // a reply at 5 seconds, Release cancels the token, Delay throws
                    // OperationCanceledException and the method returns quietly. With no reply by
                    // 30 seconds, it logs and reports a TimeoutException.
                    async Task RunTimeout()
                    {
                        TimeSpan delay = _configuration.DefaultOperationTimeout;

                        try
                        {
                            await Task.Delay(delay, token).ConfigureAwait(false);
                        }
                        catch (OperationCanceledException)
                        {
                            return;
                        }

                        _logger.Error("Observer {0} - no response received after {1}", callbackTypeName, delay);

                        var error = new TimeoutException();

                        _observableError.SetError<T>(error);
                    }

                    void OnNext(T response)
                    {
                        _logger.Trace("Observer {0} - response received", callbackTypeName);

                        Release();
                    }

                    void OnError(Exception error)
                    {
                        _logger.Error("Observer {0} - error received", callbackTypeName);

                        Release();
                    }

                    void OnCompleted()
                    {
                        _logger.Error("Observer {0} - response completed", callbackTypeName);

                        Release();
                    }

                    // After the first call has nulled both fields under the lock, later calls from
                    // OnNext, OnError or OnCompleted find nothing to release and do nothing.
                    void Release()
                    {
                        lock (sync)
                        {
                            if (subscription != null)
                            {
                                subscription.Dispose();
                                subscription = null;
                            }

                            if (cts != null)
                            {
                                // Cancel comes before Dispose so the pending Task.Delay sees the
                                // cancellation.
                                cts.Cancel();
                                cts.Dispose();
                                cts = null;
                            }
                        }
                    }

                    // Subscribing under the lock makes a Release on another thread wait until
                    // subscription is assigned, so it has something to dispose.
                    lock (sync)
                    {
                        subscription = _inner.Subscribe(OnNext, OnError, OnCompleted);
                    }

                    // The timer starts before the command is sent, so time spent in Execute counts
                    // against the timeout.
                    Task.Run(RunTimeout);

                    try
                    {
                        _logger.Trace("Observer {0} - invalidating callback", callbackTypeName);

                        // Execute blocks on the channel. If it fails, the failure is passed to the
                        // error sink as well as logged.
                        _commandQueryChannel.Execute(new InvalidateCallbackCommand { CallbackType = typeof(T) });

                        _logger.Trace("Observer {0} - callback invalidated", callbackTypeName);
                    }
                    catch (Exception error)
                    {
                        _logger.Error("Observer {0} - error while invalidating callback", callbackTypeName);

                        _observableError.SetError<T>(error);

                        // A ServiceCommunicationException is swallowed, so Subscribe still returns
                        // the observer's subscription. Any other exception propagates to the
                        // caller.
                        if (!(error is ServiceCommunicationException))
                        {
                            throw;
                        }
                    }
                }

                return callbackCancelledObserver;
            }
        }
    }
}
