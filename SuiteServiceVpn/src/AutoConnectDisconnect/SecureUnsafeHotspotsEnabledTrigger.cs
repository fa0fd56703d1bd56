/*
 * Supplies SecureUnsafeHotspotsChanged as the trigger source for the base bool-value-changed
 * trigger; SecureUnsafeHotspotsCondition.CanConnect accepts that source.
 */
using Foundation.Vpn.Auto.Triggers;

namespace Suite.Service.Vpn.AutoConnectDisconnect
{
    internal sealed class SecureUnsafeHotspotsEnabledTrigger : BoolValuableChangedTrigger
    {
        protected override VpnAutoConnectDisconnectTriggerSource TriggerSource => VpnAutoConnectDisconnectTriggerSource.SecureUnsafeHotspotsChanged;
    }
}
