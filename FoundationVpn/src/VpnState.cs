using System;
using Foundation.Common;

namespace Foundation.Vpn
{
    public enum VpnState
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting,
        WaitingForNetwork
    }

    /// <summary>
    /// The VPN's current state and its changes.
    /// </summary>
    public interface IVpnStateInfo
    {
        VpnState State { get; }

        event EventHandler<ValueEventArgs<VpnState>> StateChanged;
    }
}
