using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Rpc.Client;
using Suite.Client.Vpn.Communication.Faults;

namespace Suite.Client.Vpn.Connection
{
    /// <summary>
    /// Wraps the connection service so user-started connects can be cancelled by listeners and an
    /// unreachable background service is reported through the mediator instead of thrown.
    /// </summary>
    internal sealed class NotifyConnectionServiceDecorator : IConnectionService
    {
        private readonly IConnectionService _baseConnectionService;
        private readonly ConnectionNotifyMediator _connectionNotifyMediator;
        
        public NotifyConnectionServiceDecorator(IConnectionService baseConnectionService, ConnectionNotifyMediator connectionNotifyMediator)
        {
            Check.NotNull(baseConnectionService, nameof(baseConnectionService));
            Check.NotNull(connectionNotifyMediator, nameof(connectionNotifyMediator));
            _baseConnectionService = baseConnectionService;
            _connectionNotifyMediator = connectionNotifyMediator;
        }

        public async Task ConnectAsync(Reason reason)
        {
            Check.NotNull(reason, nameof(reason));

            // Determine if the request was triggered by a user
            if (reason.IsManual())
            {
                // Allow ability to cancel manual connection attempt
                var isCancelled = await RaiseManualConnectingAsync().ConfigureAwait(false);
                // A listener asked to cancel, so the base service is never called and no failure
                // event is raised.
                if (isCancelled)
                {
                    return;
                }
            }
            
            // Connection faults from the background service are swallowed here, so callers of this
            // decorator never see a VpnConnectionFaultException.
            try
            {
                // Non-manual reasons reach this call without raising the manual-connecting event.
                await _baseConnectionService.ConnectAsync(reason).ConfigureAwait(false);
            }
            catch (VpnConnectionFaultException)
            {
            }
            catch (ServiceUnavailableException)
            {
                // The connection service is no longer available for whatever reason. Raise an event indicating that it
                // has been lost.
                _connectionNotifyMediator.OnFailedToConnect(
                    new FailedToConnectEventArgs(ConnectionFailure.ServiceUnavailable, reason));
            }
        }

        /// <summary>
        /// Same flow as the reason-only overload, with the location passed through unchanged.
        /// </summary>
        public async Task ConnectAsync(string location, Reason reason)
        {
            Check.NotNull(reason, nameof(reason));

            // Determine if the request was triggered by a user
            if (reason.IsManual())
            {
                // Allow ability to cancel manual connection attempt
                var isCancelled = await RaiseManualConnectingAsync().ConfigureAwait(false);
                if (isCancelled)
                {
                    return;
                }
            }
            
            try
            {
                await _baseConnectionService.ConnectAsync(location, reason).ConfigureAwait(false);
            }
            catch (VpnConnectionFaultException)
            {
            }
            catch (ServiceUnavailableException)
            {
                // The connection service is no longer available for whatever reason. Raise an event indicating that it
                // has been lost.
                _connectionNotifyMediator.OnFailedToConnect(
                    new FailedToConnectEventArgs(ConnectionFailure.ServiceUnavailable, reason));
            }
        }

        /// <summary>
        /// Disconnects are never offered for cancellation; an unreachable service is still reported
        /// as a failed connect with the same reason.
        /// </summary>
        public async Task DisconnectAsync(Reason reason)
        {
            try
            {
                await _baseConnectionService.DisconnectAsync(reason).ConfigureAwait(false);
            }
            catch (ServiceUnavailableException)
            {
                // The connection service is no longer available for whatever reason. Raise an event indicating that it
                // has been lost.
                _connectionNotifyMediator.OnFailedToConnect(
                    new FailedToConnectEventArgs(ConnectionFailure.ServiceUnavailable, reason));
            }
        }        
        
        /// <summary>
        /// Raises the event synchronously, then waits on the args' Cancel task, so the connect
        /// attempt stays blocked until every listener's decision is settled.
        /// </summary>
        private async Task<bool> RaiseManualConnectingAsync()
        {
            var args = new ManualConnectingEventArgs();
            _connectionNotifyMediator.OnManualConnecting(args);
            return await args.Cancel.ConfigureAwait(false);
        }
    }
}
