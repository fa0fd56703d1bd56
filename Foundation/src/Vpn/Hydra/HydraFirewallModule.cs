using System;
using Foundation.Common.Networking;
using Foundation.ExtProc.Hydra;

namespace Foundation.Vpn.Hydra
{
    /// <summary>
    /// What Hydra needs let through the firewall: its process, its adapter and its sockets.
    /// </summary>
    internal interface IHydraConsumeFirewallRules
    {
        IDisposable PermitNetworkAdapter(NetworkInterfaceIndex networkInterfaceIndex);

        IDisposable PermitProcess(string imagePath);

        void PermitSocket(SocketInfo socketInfo);

        void ForbidSocket(SocketInfo socketInfo);
    }

    /// <summary>
    /// PermitSocket and ForbidSocket both hand the SocketInfo itself to the base class, so callers
    /// should forbid with the same object they permitted.
    /// </summary>
    internal sealed class HydraFirewallModule : TunnelPermitFirewallModule, IHydraConsumeFirewallRules
    {
        public void PermitSocket(SocketInfo socketInfo)
        {
            // A null socketInfo does not fail here. It reaches PermitRemoteEndPoint with a null
            // address and ProtocolType.Unspecified.
            PermitRemoteEndPoint(socketInfo, socketInfo?.RemoteAddress, socketInfo?.ProtocolType ?? System.Net.Sockets.ProtocolType.Unspecified);
        }

        public void ForbidSocket(SocketInfo socketInfo)
        {
            Withdraw(socketInfo);
        }
    }
}
