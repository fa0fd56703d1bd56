using Foundation.Vpn.Auto.Triggers;

namespace Foundation.Vpn.Auto.Disconnect
{
    /// <summary>
    /// Decides whether a trigger should disconnect the VPN.
    /// </summary>
    public interface IVpnAutoDisconnectCondition
    {
        bool IsInnermost { get; }

        ConditionResult CanDisconnect(VpnAutoConnectDisconnectTriggerSource source);
    }
}
