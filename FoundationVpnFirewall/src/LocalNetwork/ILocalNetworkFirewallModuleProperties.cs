/*
 * Holds a settable on/off flag for the local-network firewall module.
 */
namespace Foundation.Vpn.Firewall.LocalNetwork
{
    public interface ILocalNetworkFirewallModuleProperties
    {
        bool Enabled { get; set; }
    }
}
