using System;
using Foundation.Common.Networking;

namespace Foundation.Vpn.WireGuard
{
    /// <summary>
    /// Lets WireGuard's adapter and tunnel process through the firewall; disposing a permit
    /// withdraws it.
    /// </summary>
    internal interface IWireGuardConsumeFirewallRules
    {
        IDisposable PermitNetworkAdapter(NetworkInterfaceIndex networkInterfaceIndex);

        IDisposable PermitProcess(string imagePath);
    }
}
