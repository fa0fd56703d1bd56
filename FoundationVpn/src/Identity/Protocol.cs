namespace Foundation.Vpn.Identity
{
    /// <summary>
    /// The protocols an identity (an authorization string or a node request) is made for; Version4
    /// is the authorization string format of the Hydra protocol.
    /// </summary>
    public enum Protocol
    {
        Hydra,
        WireGuard,
        IPSec,
        OpenVpn,
        Version4
    }
}
