// Stand-in for the VPN SDK's tunnel-side extensions (UnifiedSDK.Tunnel.Model.Extensions).
using UnifiedSDK.Core.Model.Enums;

namespace UnifiedSDK.Tunnel.Model.Extensions
{
    public static class ProtocolExtensions
    {
        /// <summary>
        /// The tunnel's name for a core protocol, e.g. "wireguard".
        /// </summary>
        public static string FromCore(this Protocol protocol)
        {
            switch (protocol)
            {
                case Protocol.WireGuardPartner: return "wireguard";
                default: return protocol.ToString().ToLowerInvariant();
            }
        }
    }
}
