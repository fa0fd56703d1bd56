using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common.Networking;

namespace Foundation.Vpn.WireGuard.Firewall
{
    /// <summary>
    /// Keeps the firewall open for a WireGuard connection: its adapter (when known) and its tunnel
    /// service; Dispose withdraws both.
    /// </summary>
    internal sealed class WireGuardFirewallRuleProducer : IDisposable
    {
        private readonly List<IDisposable> rules = new List<IDisposable>();

        public WireGuardFirewallRuleProducer(NetworkInterfaceIndex virtualNetworkAdapter, string serviceExePath, [NotNull] IWireGuardConsumeFirewallRules firewallRules)
        {
            Check.NotNull(firewallRules, nameof(firewallRules));

            // With an unknown adapter index no adapter permit is made; the process permit can
            // still be.
            if (virtualNetworkAdapter != NetworkInterfaceIndex.Unknown)
            {
                rules.Add(firewallRules.PermitNetworkAdapter(virtualNetworkAdapter));
            }

            // A null or empty path skips the process permit, so the producer may hold no rules at
            // all.
            if (!string.IsNullOrEmpty(serviceExePath))
            {
                rules.Add(firewallRules.PermitProcess(serviceExePath));
            }
        }

        public void Dispose()
        {
            rules.ForEach(rule => rule.Dispose());
            // Clearing after disposal makes a second Dispose a no-op.
            rules.Clear();
        }
    }
}
