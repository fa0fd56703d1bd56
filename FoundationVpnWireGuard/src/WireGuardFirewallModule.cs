namespace Foundation.Vpn.WireGuard
{
    /// <summary>
    /// Lets WireGuard's adapter and tunnel service through the firewall.
    /// </summary>
    internal sealed class WireGuardFirewallModule : TunnelPermitFirewallModule, IWireGuardConsumeFirewallRules
    {
    }
}
