/*
 * Defines a fixed set of VPN protocol values, each pairing a protocol Type with a NetworkType
 * string, and maps a backend string to one of them by checking NetworkType first, then Type.
 */
using System;
using System.Linq;

#pragma warning disable 1591

namespace Backend.UserApi.Misc
{
    public class ProtocolType
    {
        public static readonly ProtocolType HydraTcp = new ProtocolType("hydra_tcp", "hydra_tcp");
        public static readonly ProtocolType Hydra = new ProtocolType("hydra", "hydra");
        public static readonly ProtocolType OpenVpn = new ProtocolType("openvpn_tcp", "tcp");
        public static readonly ProtocolType OpenVpnTcp = new ProtocolType("openvpn_tcp", "openvpn_tcp");
        public static readonly ProtocolType OpenVpnUdp = new ProtocolType("openvpn_udp", "tcp");
        public static readonly ProtocolType IPsec = new ProtocolType("ikev2", "ikev2");
        public static readonly ProtocolType Wireguard = new ProtocolType("wireguard", "wireguard");
        /// <summary>
        /// Parse returns the first match, so this order decides which value wins when strings
        /// repeat.
        /// </summary>
        public static readonly ProtocolType[] Choices = { HydraTcp, Hydra, OpenVpn, OpenVpnTcp, OpenVpnUdp, IPsec, Wireguard };

        public string Type { get; }
        public string NetworkType { get; }

        private ProtocolType(string vpnType, string networkType)
        {
            this.Type = vpnType;
            this.NetworkType = networkType;
        }

        /// <summary>
        /// Case-insensitive; example: "tcp" matches OpenVpn before OpenVpnUdp, so OpenVpn wins;
        /// "OPENVPN_UDP" matches no NetworkType and falls back to Type, giving OpenVpnUdp; null or
        /// unknown gives null.
        /// </summary>
        public static ProtocolType Parse(string type)
        {
            return Choices.FirstOrDefault(x => x.NetworkType.Equals(type, StringComparison.OrdinalIgnoreCase))
                ?? Choices.FirstOrDefault(x => x.Type.Equals(type, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// OpenVpn and OpenVpnTcp both print "openvpn_tcp".
        /// </summary>
        public override string ToString() => Type;
    }
}
