/*
 * Adds an EnabledChanged event, carrying the new flag value, to the local-network properties.
 */
using Foundation.Common;

namespace Foundation.Vpn.Firewall.LocalNetwork
{
    internal interface ILocalNetworkFirewallModulePropertiesInternal : ILocalNetworkFirewallModuleProperties
    {
        event ValueEventHandler<bool> EnabledChanged;
    }
}
