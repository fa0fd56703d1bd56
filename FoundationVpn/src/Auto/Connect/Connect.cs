using Foundation.Vpn.Auto.Triggers;

namespace Foundation.Vpn.Auto.Connect
{
    /// <summary>
    /// Decides whether a trigger should connect the VPN.
    /// </summary>
    public interface IVpnAutoConnectCondition
    {
        bool IsInnermost { get; }

        ConditionResult CanConnect(VpnAutoConnectDisconnectTriggerSource source);
    }

    /// <summary>
    /// The user's automatic-connect settings.
    /// </summary>
    public interface IAutoConnectPropertiesProvider
    {
        bool IsEnabled { get; set; }

        bool TurnOnForUnsafeHotspots { get; set; }
    }
}
