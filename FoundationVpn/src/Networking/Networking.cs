using System;
using System.Net;
using Foundation.Common;
using Foundation.Common.Networking;

namespace Foundation.Vpn.Networking
{
    /// <summary>
    /// Whether traffic goes through the tunnel now.
    /// </summary>
    public interface INetworkStateAwareness
    {
        bool IsTrafficDiverted { get; }

        event EventHandler<ValueEventArgs<bool>> IsTrafficDivertedChanged;
    }

    /// <summary>
    /// The adapters the tunnel runs over and on.
    /// </summary>
    public interface INetworkAdapterInfoService
    {
        NetworkInterfaceIndex PrimaryAdapterInterfaceIndex { get; }

        NetworkInterfaceIndex TunnelAdapterInterfaceIndex { get; }

        event EventHandler InfoChanged;
    }

    /// <summary>
    /// The tunnel side of the current connection.
    /// </summary>
    public interface ITunnelConnectionInfo
    {
        /// <summary>
        /// The address of the tunnel's far end, the gateway for routes through the tunnel; null
        /// while not connected.
        /// </summary>
        IPAddress RemoteAddress { get; }
    }
}
