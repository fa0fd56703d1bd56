using System;
using Foundation.Common;
using Foundation.Vpn.Diagnostics;

namespace Suite.Service.Vpn.Connection
{
    /// <summary>
    /// How traffic flows through the VPN tunnel.
    /// </summary>
    internal interface IConnectionHealthStatus
    {
        event EventHandler<ValueEventArgs<ConnectionTrafficState>> ConnectionTrafficStateChanged;

        ConnectionTrafficState ConnectionTrafficState { get; }
    }
}
