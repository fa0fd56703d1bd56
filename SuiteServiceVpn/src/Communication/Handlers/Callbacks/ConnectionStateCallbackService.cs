/*
 * Forwards the VPN connection state to RPC clients through a callback registration whose factory
 * reads IVpnConnectionService.ConnectionState. Construction registers the factory, Initialize
 * subscribes to ConnectionStateChanged, and Dispose undoes both in reverse order.
 */
using Suite.Common.Vpn;
using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Service.Communication.Handlers;
using Suite.Service.Vpn.Connection;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Server;

namespace Suite.Service.Vpn.Communication.Handlers.Callbacks
{
    [ExportAs(typeof(ICallbackService))]
    internal sealed class ConnectionStateCallbackService : ICallbackService
    {
        private readonly ICallbackRegistration callbackRegistration;
        private readonly IVpnConnectionService vpnConnectionService;

        public ConnectionStateCallbackService(
            IVpnConnectionService vpnConnectionService,
            ICallbackRegistrar callbackRegistrar)
        {
            Check.NotNull(vpnConnectionService, nameof(vpnConnectionService));
            Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));
            this.vpnConnectionService = vpnConnectionService;
            callbackRegistration = callbackRegistrar.Register(CreateConnectionStateCallback);
        }

        public void Initialize()
        {
            vpnConnectionService.ConnectionStateChanged += ConnectionStateChanged;
        }

        public void Dispose()
        {
            // Unsubscribing first keeps a late state change from calling Send on a registration
            // that has already been disposed.
            vpnConnectionService.ConnectionStateChanged -= ConnectionStateChanged;
            callbackRegistration.Dispose();
        }

        /// <summary>
        /// The new state carried in e is ignored. The callback reads the service's ConnectionState
        /// property instead, so it holds whatever that property returns when the callback is built.
        /// </summary>
        private void ConnectionStateChanged(object sender, Foundation.Common.ValueEventArgs<ConnectionState> e)
        {
            callbackRegistration.Send();
        }

        private ConnectionStateCallback CreateConnectionStateCallback()
        {
            return new ConnectionStateCallback
            {
                ConnectionState = vpnConnectionService.ConnectionState
            };
        }
    }
}
