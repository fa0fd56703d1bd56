using System.Net;
using Foundation.Common.Networking;

namespace Foundation.Vpn
{
    /// <summary>
    /// Everything a protocol prepared for one connection attempt.
    /// </summary>
    public interface IVpnConnectionAttemptInfo
    {
        VpnOptions Options { get; }

        VpnConnectionProperties Properties { get; }

        /// <summary>
        /// Name of the protocol that made the attempt.
        /// </summary>
        string Protocol { get; }

        string ProtocolVersion { get; }

        NetworkAdapter NetworkAdapter { get; }

        NetworkCredential Credentials { get; }

        VpnServiceDiscoveryConfiguration Configuration { get; }
    }
}
