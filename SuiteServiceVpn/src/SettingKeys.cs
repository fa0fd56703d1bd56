namespace Suite.Service.Vpn
{
    /// <summary>
    /// Keys of the VPN plugin's stored values.
    /// </summary>
    internal static class SettingKeys
    {
        public static class VpnSettingKeys
        {
            /// <summary>
            /// The location the user chose last.
            /// </summary>
            public const string VpnLocation = "Vpn.Location";

            /// <summary>
            /// The locations connected to, the latest first.
            /// </summary>
            public const string RecentLocationsKey = "Vpn.RecentLocations";
        }

        public static class VpnSettings
        {
            /// <summary>
            /// The location value that lets the VPN pick the location.
            /// </summary>
            public const string LocationRecommended = "";
        }
    }
}
