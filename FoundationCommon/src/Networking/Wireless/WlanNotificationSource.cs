using System;

namespace Foundation.Common.Networking.Wireless
{
    /// <summary>
    /// The modules of the wireless service that notifications come from (WLAN_NOTIFICATION_SOURCE_*).
    /// </summary>
    [Flags]
    public enum WlanNotificationSource
    {
        None = 0,
        OneX = 0x4,
        ACM = 0x8,
        MSM = 0x10,
        Security = 0x20,
        IHV = 0x40,
        HostedNetwork = 0x80,
        P2P = 0x400,
        DeviceService = 0x800,
        All = 0xFFFF
    }
}
