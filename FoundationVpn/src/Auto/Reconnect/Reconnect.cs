using Foundation.Vpn.Auto.Triggers;

namespace Foundation.Vpn.Auto.Reconnect
{
    /// <summary>
    /// Decides whether a trigger should connect again a VPN that was connected before.
    /// </summary>
    public interface IVpnAutoReconnectCondition
    {
        bool IsInnermost { get; }

        ConditionResult CanReconnect(VpnAutoConnectDisconnectTriggerSource source);
    }
}
