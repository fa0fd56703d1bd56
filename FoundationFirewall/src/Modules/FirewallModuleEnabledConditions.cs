namespace Foundation.Firewall.Modules
{
    using System;

    /// <summary>
    /// When a module is meant to run, as its <see cref="FirewallModuleEnabledWhenAttribute"/>
    /// declares: the filtering engine it is written for, and the state of the connection.
    /// </summary>
    [Flags]
    public enum FirewallModuleEnabledConditions
    {
        None = 0,
        FoundationMode = 0x1,
        SdkMode = 0x2,
        UnifiedSdk = 0x4,
        Always = 0x8,
        ProtectionEnabled = 0x10,
        NetworkHasChanged = 0x20,
        VpnIdle = 0x40,
        VpnActive = 0x80,
        Connected = 0x100,
        Disconnected = 0x200,
        TunnelConnected = 0x400,
        TrafficDiverted = 0x800,
        VpnCustomerVpnIsActiveIsCustomerEnabled = 0x1000
    }
}
