// Stand-in for the VPN SDK's model extensions (UnifiedSDK.Core.Model.Extensions).
using Backend.UserApi.Misc;
using UnifiedSDK.Core.Model.Enums;

namespace UnifiedSDK.Core.Model.Extensions
{
    public static class ProtocolExtensions
    {
        /// <summary>
        /// The backend's protocol type for an SDK protocol; null for one the backend does not know.
        /// </summary>
        public static ProtocolType ToBackendProtocolType(this Protocol protocol)
        {
            switch (protocol)
            {
                case Protocol.Hydra: return ProtocolType.Hydra;
                case Protocol.OpenVpn: return ProtocolType.OpenVpn;
                case Protocol.IpSec:
                case Protocol.IkeV2: return ProtocolType.IPsec;
                case Protocol.WireGuard:
                case Protocol.WireGuardPartner: return ProtocolType.Wireguard;
                default: return null;
            }
        }
    }
}
