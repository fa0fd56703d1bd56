using System;

namespace Foundation.Firewall.Rules
{
    /// <summary>
    /// How matching traffic is handled. The low bits carry the filtering engine's own flags
    /// (allow, block, filter...); the high bits are hints for the rule consumers.
    /// </summary>
    [Flags]
    public enum FilteringFlags
    {
        Allow = 0,
        Block = 0x1,
        Filter = 0x2,
        Suspended = 0x4,
        Offline = 0x8,
        IndicateConnectRequests = 0x10,
        DisableRedirectProtection = 0x20,
        PendConnectRequest = 0x40,
        FilterAsIPPackets = 0x80,
        ReadOnly = 0x100,
        ControlFlow = 0x200,
        Redirect = 0x400,
        BypassIPPackets = 0x800,

        /// <summary>
        /// The rule is tied to the local endpoint it names (address and port).
        /// </summary>
        DefinesLocalPort = 0x10000,

        /// <summary>
        /// The rule is not kept in force while the firewall stops.
        /// </summary>
        SkipOnStop = 0x20000
    }
}
