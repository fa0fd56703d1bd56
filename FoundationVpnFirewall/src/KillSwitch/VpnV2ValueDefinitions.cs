namespace Foundation.Vpn.Firewall.KillSwitch
{
    /// <summary>
    /// Keys of the values the classic kill switch module reads; the same values the UnifiedSdk
    /// module reads, so both see one state.
    /// </summary>
    internal static class VpnV2ValueDefinitions
    {
        public const string KillSwitch_BlockFilter = BoolValues.BlockFilterState;

        public const string KillSwitch_WasConnected = BoolValues.WasConnected;
    }
}
