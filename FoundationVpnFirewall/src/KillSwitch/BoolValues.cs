using Foundation.Sdk;

namespace Foundation.Vpn.Firewall.KillSwitch
{
    /// <summary>
    /// Keys of the <see cref="Foundation.Common.Bool"/> values the kill switch modules read from the
    /// value provider catalog.
    /// </summary>
    internal static class BoolValues
    {
        /// <summary>
        /// Whether the kill switch's drop rules are to be applied.
        /// </summary>
        public const string BlockFilterState = SdkValueProvider.BlockFilterState;

        /// <summary>
        /// Whether the user wants the VPN connected; the VPN module registers and keeps it.
        /// </summary>
        public const string WasConnected = ValueIds.Vpn.Connected;
    }
}
