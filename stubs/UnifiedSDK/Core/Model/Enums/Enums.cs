// Stand-in for the VPN SDK's enums (UnifiedSDK.Core.Model.Enums).
namespace UnifiedSDK.Core.Model.Enums
{
    public enum Protocol
    {
        Udp,
        Tcp,
        Hydra,
        OpenVpn,
        IkeV2,
        IpSec,
        IPSec = IpSec,
        WireGuard,
        WireGuardPartner
    }

    /// <summary>
    /// Result of a backend request.
    /// </summary>
    public enum ResponseResult
    {
        OK,
        ERROR,
        ERROR_CODE_ACCESS_DENIED,
        ERROR_CODE_COULD_NOT_CONNECT_TUNNEL_SERVER,
        AccessTokenIncomplete,
        PartnerAccessTokenUnauthorized,
        PartnerProvideRequestReturnedOnlyBrabeZaNodes,
        NotFound,
        InvalidParams,
        ServerUnavailable
    }

    /// <summary>
    /// State of a tunnel.
    /// </summary>
    public enum OperationalState
    {
        Idle,
        Connecting,
        Connected,
        Disconnecting,
        Disconnected
    }
}
