/*
 * Defines a fixed set of VPN protocol values. Each pairs a protocol name with the network type it
 * runs over, and Parse turns a string into one of these values.
 */
namespace Backend.UserApi.Misc;

public class ProtocolType
{
    public static readonly ProtocolType HydraTcp = new("hydra-tcp", "hydra-tcp");
    public static readonly ProtocolType Hydra = new("hydra", "hydra");
    public static readonly ProtocolType OpenVpn = new("openvpn", "udp");
    public static readonly ProtocolType OpenVpnTcp = new("openvpn-tcp", "tcp");
    public static readonly ProtocolType OpenVpnUdp = new("openvpn-udp", "udp");
    public static readonly ProtocolType IPsec = new("ipsec-eap-mschapv2", "ipsec-eap-mschapv2");
    public static readonly ProtocolType Wireguard = new("wireguard", "wireguard");

    public static readonly ProtocolType[] Choices =
    {
        HydraTcp,
        Hydra,
        OpenVpn,
        OpenVpnTcp,
        OpenVpnUdp,
        IPsec,
        Wireguard,
    };

    private ProtocolType(string vpnType, string networkType)
    {
        Type = vpnType;
        NetworkType = networkType;
    }

    public string Type { get; }

    public string NetworkType { get; }

    /// <summary>
    /// Network types are matched first, then names, both ignoring case. For example, "udp" returns
    /// OpenVpn, the first entry in Choices with that network type, while "openvpn-udp" only matches
    /// by name and returns OpenVpnUdp. Unknown strings return null.
    /// </summary>
    public static ProtocolType? Parse(string type)
    {
        return Choices.FirstOrDefault(x => x.NetworkType.Equals(type, StringComparison.OrdinalIgnoreCase))
            ?? Choices.FirstOrDefault(x => x.Type.Equals(type, StringComparison.OrdinalIgnoreCase));
    }

    public override string ToString() => Type;
}
