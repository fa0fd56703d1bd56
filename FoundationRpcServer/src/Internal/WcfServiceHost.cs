/*
 * Wraps a WCF communication object so it can be shut down through either synchronous or
 * asynchronous disposal. Both paths try a graceful close bounded by a short timeout. A
 * communication or timeout failure leads to Abort, and an already disposed object is only logged.
 * Any other exception aborts the object and is rethrown. Disposal of the object is attempted on
 * every path, and a flag stops later dispose calls from repeating a completed shutdown.
 */
using NLog;
using System;
using System.Globalization;
using System.ServiceModel;
using System.Threading.Tasks;
using Foundation.Common;

namespace Foundation.Rpc.Server.Internal
{
    internal sealed class WcfServiceHost : IWcfServiceHost
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The bound passed to Close and CloseAsync; exceeding it raises TimeoutException, which is
        /// handled by aborting.
        /// </summary>
        private static readonly TimeSpan CloseTimeout = TimeSpan.FromMilliseconds(5);
        private readonly ICommunicationObject _communicationObject;
        /// <summary>
        /// Set only after a close sequence finishes without rethrowing; a rethrown exception leaves
        /// it false, so a later dispose call runs the whole sequence again.
        /// </summary>
        private bool _isClosed;

        public WcfServiceHost(ICommunicationObject communicationObject)
        {
            _communicationObject = communicationObject;
        }

        public void Dispose()
        {
            if (!_isClosed)
            {
                Logger.Trace("Closing host");

                try
                {
                    _communicationObject.Close(CloseTimeout);
                }
                catch (ObjectDisposedException exception)
                {
                    // No Abort on this path: the object is already disposed, so only the error is
                    // logged.
                    Logger.Error(exception, CultureInfo.InvariantCulture, "Host disposed before closing");
                }
                catch (CommunicationException exception)
                {
                    Logger.Error(exception, CultureInfo.InvariantCulture, "Failed closing host, aborting");

                    _communicationObject.Abort();
                }
                catch (TimeoutException exception)
                {
                    Logger.Warn(exception, CultureInfo.InvariantCulture, "Close did not complete within {0} ms, aborting", CloseTimeout);

                    _communicationObject.Abort();
                }
                catch (Exception exception)
                {
                    Logger.Error(exception, CultureInfo.InvariantCulture, "Critical error on host close, aborting");

                    _communicationObject.Abort();

                    // The finally block runs before the exception leaves the method, so TryDispose
                    // still executes, but the _isClosed assignment below is skipped.
                    throw;
                }
                finally
                {
                    // Reached after every outcome, including the rethrow path.
                    _communicationObject.TryDispose();
                }

                Logger.Trace("Host closed");

                _isClosed = true;
            }
        }

        public async ValueTask DisposeAsync()
        {
            if (!_isClosed)
            {
                Logger.Trace("Closing host");

                try
                {
                    // Same sequence as Dispose, with CloseAsync awaited; ConfigureAwait(false)
                    // lets the continuation run without the caller's synchronization context.
                    await _communicationObject.CloseAsync(CloseTimeout)
                        .ConfigureAwait(false);
                }
                catch (ObjectDisposedException exception)
                {
                    Logger.Error(exception, CultureInfo.InvariantCulture, "Host disposed before closing");
                }
                catch (CommunicationException exception)
                {
                    Logger.Error(exception, CultureInfo.InvariantCulture, "Failed closing host, aborting");

                    _communicationObject.Abort();
                }
                catch (TimeoutException exception)
                {
                    Logger.Warn(exception, CultureInfo.InvariantCulture, "Close did not complete within {0} ms, aborting", CloseTimeout);

                    _communicationObject.Abort();
                }
                catch (Exception exception)
                {
                    Logger.Error(exception, CultureInfo.InvariantCulture, "Critical error on host close, aborting");

                    _communicationObject.Abort();

                    throw;
                }
                finally
                {
                    // Asynchronous disposal is tried first; when TryAsyncDispose returns false,
                    // the synchronous TryDispose is used instead.
                    if (!await _communicationObject.TryAsyncDispose().ConfigureAwait(false))
                    {
                        _communicationObject.TryDispose();
                    }
                }

                Logger.Trace("Host closed");

                _isClosed = true;
            }
        }
    }
}
