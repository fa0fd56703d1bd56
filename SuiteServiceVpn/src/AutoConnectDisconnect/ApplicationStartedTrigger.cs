/*
 * Exported as an auto connect/disconnect trigger that raises its event with the ServiceCretated
 * source whenever Initialize runs; it keeps no state, so Cleanup has nothing to release.
 */
using System;
using Foundation.Composition;
using Foundation.Vpn.Auto.Triggers;

namespace Suite.Service.Vpn.AutoConnectDisconnect
{
    [ExportAs(typeof(IVpnAutoConnectDisconnectTrigger), OrderAttribute.ApplicationStarted)]
    internal sealed class ApplicationStartedTrigger : IVpnAutoConnectDisconnectTrigger
    {
        public event EventHandler<TriggerConnectDisconnectEventArgs> TriggerAutoConnectDisconnect;

        public void Initialize()
        {
            // Handlers must be attached before Initialize is called, or the null-conditional
            // invoke drops the notification without any error.
            TriggerAutoConnectDisconnect?.Invoke(this,
                new TriggerConnectDisconnectEventArgs(VpnAutoConnectDisconnectTriggerSource.ServiceCretated));
        }

        public void Cleanup()
        {
        }
    }
}
