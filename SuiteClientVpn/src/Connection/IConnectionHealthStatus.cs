using System;
using Foundation.Common;
using Foundation.Vpn.Diagnostics;

namespace Suite.Client.Vpn.Connection
{
    /// <summary>
    /// Provides information about how traffic flows in VPN tunnel.
    /// </summary>
    public interface IConnectionHealthStatus
    {
        /// <summary>
        /// Raised when connection traffic state is changed.
        /// </summary>
        event EventHandler<ValueEventArgs<ConnectionTrafficState>> ConnectionTrafficStateChanged;

        /// <summary>
        /// A value of connection traffic state.
        /// </summary>
        ConnectionTrafficState ConnectionTrafficState { get; }
    }
}
