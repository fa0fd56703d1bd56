/*
 * Adds an EnabledChanged event, carrying the new flag value, to the prevent-IP-leak properties.
 */
using Foundation.Common;

namespace Foundation.Vpn.Firewall.PreventIPLeak
{
    internal interface IPreventIPLeakFirewallModulePropertiesInternal : IPreventIPLeakFirewallModuleProperties
    {
        event ValueEventHandler<bool> EnabledChanged;
    }
}
