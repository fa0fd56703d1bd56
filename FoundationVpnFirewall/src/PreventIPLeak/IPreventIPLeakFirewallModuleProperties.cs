/*
 * Holds a settable on/off flag for the prevent-IP-leak firewall module.
 */
namespace Foundation.Vpn.Firewall.PreventIPLeak
{
    public interface IPreventIPLeakFirewallModuleProperties
    {
        bool Enabled { get; set; }
    }
}
