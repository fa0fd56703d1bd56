/*
 * Relays two VPN session events to RPC clients as one-off callbacks sent directly through
 * ICallbackChannel, with no registration or cached state. Initialize subscribes to
 * ConnectionBroken and FailedToConnect, and Dispose unsubscribes from both, so events raised
 * before Initialize or after Dispose are not relayed.
 */
using System;
using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Service.Communication.Handlers;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Diagnostics;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Foundation.Vpn;

namespace Suite.Service.Vpn.Communication.Handlers.Callbacks
{
    [ExportAs(typeof(ICallbackService))]
    internal sealed class VpnSessionEventsCallbackService : ICallbackService
    {
        private readonly IVpnSessionEvents vpnSessionEvents;
        private readonly ICallbackChannel callbackChannel;

        public VpnSessionEventsCallbackService(IVpnSessionEvents vpnSessionEvents, ICallbackChannel callbackChannel)
        {
            Check.NotNull(vpnSessionEvents, nameof(vpnSessionEvents));
            Check.NotNull(callbackChannel, nameof(callbackChannel));
            this.vpnSessionEvents = vpnSessionEvents;
            this.callbackChannel = callbackChannel;
        }

        public void Initialize()
        {
            this.vpnSessionEvents.ConnectionBroken += OnConnectionBroken;
            this.vpnSessionEvents.FailedToConnect += OnFailedToConnect;
        }

        public void Dispose()
        {
            this.vpnSessionEvents.ConnectionBroken -= OnConnectionBroken;
            this.vpnSessionEvents.FailedToConnect -= OnFailedToConnect;
        }

        /// <summary>
        /// The connection info in the event is not forwarded; this code sets no properties on the
        /// ConnectionBrokenCallback it sends.
        /// </summary>
        private void OnConnectionBroken(object e, Foundation.Common.ValueEventArgs<IVpnConnectionInfo> o)
        {
            callbackChannel.SendCallback(new ConnectionBrokenCallback());
        }

        private void OnFailedToConnect(object e, FailedToConnectEventArgs o)
        {
            // ConnectionErrorHelper maps the event's exception to a fault type, and the event's
            // reason is copied alongside it.
            this.callbackChannel.SendCallback(new FailedToConnectCallback
            {
                ConnectionReason = o.Reason,
                FaultType = ConnectionErrorHelper.GetConnectionFailedStateByException(o.Exception)
            });
        }
    }
}
