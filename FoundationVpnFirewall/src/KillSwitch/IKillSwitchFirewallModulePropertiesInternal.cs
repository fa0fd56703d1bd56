/*
 * Adds an EnabledChanged event, carrying the new flag value, to the kill-switch properties.
 */
using Foundation.Common;

namespace Foundation.Vpn.Firewall.KillSwitch
{
    internal interface IKillSwitchFirewallModulePropertiesInternal : IKillSwitchFirewallModuleProperties
    {
        event ValueEventHandler<bool> EnabledChanged;
    }
}
