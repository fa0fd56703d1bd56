// Stand-in for the VPN SDK's module state (UnifiedSDK.Tunnel.Model).
namespace UnifiedSDK.Tunnel.Model
{
    /// <summary>
    /// Whether a firewall module of the tunnel is on.
    /// </summary>
    public enum State
    {
        Disable,
        Enable
    }
}
