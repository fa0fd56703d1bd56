namespace Suite.Client.Vpn.Presentation.Resources
{
    /// <summary>
    /// Texts of the VPN tray entries.
    /// </summary>
    internal static class Resources
    {
        public static string VpnConnectDescription => "Connect VPN";

        public static string VpnDisconnectDescription => "Disconnect VPN";

        public static string Error_VPNTrayIcon => "The VPN is not connected";
    }

    /// <summary>
    /// Names the resource set of country names, looked up by country code; a code without an
    /// entry is shown as it is.
    /// </summary>
    internal static class Locations
    {
    }
}
