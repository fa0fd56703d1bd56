using Foundation.Vpn.Auto.Connect;

namespace Suite.Service.Vpn.AutoConnectDisconnect
{
    /// <summary>
    /// The automatic-connect settings the VPN settings service keeps up to date.
    /// </summary>
    internal sealed class AutoConnectPropertiesProvider : IAutoConnectPropertiesProvider
    {
        public bool IsEnabled { get; set; }

        public bool TurnOnForUnsafeHotspots { get; set; }
    }
}
