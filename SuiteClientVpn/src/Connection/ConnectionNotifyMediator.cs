/*
 * Relays connection notifications as events: each On method raises its matching event with the
 * mediator as sender, and does nothing when no handler is subscribed. ConnectionService calls
 * OnConnectionBroken and OnFailedToConnect from service callbacks.
 */
using System;
using Suite.Common.Vpn.Communication.Callbacks;

namespace Suite.Client.Vpn.Connection
{
    internal sealed class ConnectionNotifyMediator : IConnectionNotify
    {
        public event EventHandler ConnectionBroken;
        public event EventHandler<FailedToConnectEventArgs> FailedToConnect;
        public event EventHandler<ManualConnectingEventArgs> ManualConnecting;

        public void OnManualConnecting(ManualConnectingEventArgs e)
        {
            ManualConnecting?.Invoke(this, e);
        }

        public void OnFailedToConnect(FailedToConnectEventArgs e)
        {
            FailedToConnect?.Invoke(this, e);
        }

        public void OnConnectionBroken()
        {
            ConnectionBroken?.Invoke(this, EventArgs.Empty);
        }
    }
}
