/*
 * Holds a settable on/off flag for the kill-switch firewall module.
 */
namespace Foundation.Vpn.Firewall.KillSwitch
{
    public interface IKillSwitchFirewallModuleProperties
    {
        bool Enabled { get; set; }
    }
}
