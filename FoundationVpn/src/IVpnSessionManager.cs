using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Common;

namespace Foundation.Vpn
{
    /// <summary>
    /// Starts, restarts and ends the VPN session.
    /// </summary>
    public interface IVpnSessionManager
    {
        Task BeginSession(string protocol, VpnLocation virtualLocation, Reason reason);

        Task RestartSession(VpnLocation virtualLocation, Reason reason);

        Task EndSession(Reason reason);
    }

    /// <summary>
    /// The protocols this machine can connect with, best first.
    /// </summary>
    public interface IVpnProtocols
    {
        Task<IReadOnlyList<string>> GetSupportedProtocolsAsync();
    }

    /// <summary>
    /// The virtual locations the VPN can connect to.
    /// </summary>
    public interface IVpnLocationProvider
    {
        Task<IReadOnlyList<VpnLocation>> GetLocationsAsync();
    }

    public static class VpnValues
    {
        public static class Protocols
        {
            public const string Hydra = VpnProtocol.Hydra;

            public const string WireGuard = VpnProtocol.WireGuard;

            public const string OpenVpnSplitTunneling = "openvpn-split-tunneling";
        }
    }

    /// <summary>
    /// Names of the values the VPN keeps in the value provider catalog.
    /// </summary>
    public static class ValueIds
    {
        /// <summary>Whether the user's last own request was to connect.</summary>
        public const string VpnWasConnectedManuallyValueId = "Vpn.WasConnectedManually";

        public static class Vpn
        {
            /// <summary>Whether the user wants the VPN connected.</summary>
            public const string Connected = "Vpn.Connected";
        }
    }
}
