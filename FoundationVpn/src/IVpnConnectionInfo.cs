using System;
using System.Net;
using Foundation.Common.Networking;

namespace Foundation.Vpn
{
    /// <summary>
    /// What is known about an established connection.
    /// </summary>
    public interface IVpnConnectionInfo
    {
        VpnBackendMode BackendMode { get; }

        string Protocol { get; }

        string ProtocolVersion { get; }

        string ServerName { get; }

        Guid SessionId { get; }

        Guid AttemptId { get; }

        VpnLocation VirtualLocation { get; }

        NetworkInterfaceIndex PrimaryNetworkAdapterId { get; }

        NetworkInterfaceIndex VirtualNetworkAdapterId { get; }

        IPEndPoint ServerEndPoint { get; }

        /// <summary>
        /// The address the connection has on the tunnel side.
        /// </summary>
        IPAddress RemoteAddress { get; }

        bool EnableBypassDomains { get; }

        bool EnableRouteDomains { get; }

        NetworkCredential Credentials { get; }

        /// <summary>
        /// The latest traffic counters; null before any were reported.
        /// </summary>
        VpnConnectionCounters GetStatistics();
    }
}
