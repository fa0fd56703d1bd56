namespace Foundation.Vpn.WireGuard
{
    internal static class Constants
    {
        /// <summary>Name of the protocol.</summary>
        public const string VpnProtocol = Foundation.Vpn.VpnProtocol.WireGuard;

        /// <summary>What a session id may carry in place of its dashes.</summary>
        public const string VpnAdapterConfigurationTemplateProfileEmpty = "-";
    }

    internal static class Constant
    {
        /// <summary>Prefix of the short name of a tunnel's service.</summary>
        public const string TunSubDomain = "WireGuardTunnel$";
    }

    internal static class Quirk
    {
        /// <summary>Quirk that turns on the tunnel's error trace.</summary>
        public const string EnableTunnelErrorTrace = nameof(EnableTunnelErrorTrace);
    }

    internal static class BusinessFeatureKey
    {
        /// <summary>WireGuard connects only as a full tunnel, so no firewall rules are made for it.</summary>
        public static readonly Foundation.Sdk.Features.FeatureKey WireGuardFullTunnelOnlyConnect = "WireGuardFullTunnelOnlyConnect";
    }
}
