using System;
using System.Globalization;

namespace Foundation.Common.Networking.Wireless.Notification
{
    /// <summary>
    /// A notification of the wireless service (WLAN_NOTIFICATION_DATA): which source raised it, its
    /// code within that source, and the interface it concerns.
    /// </summary>
    public class WlanNotification
    {
        public WlanNotification(WlanNotificationSource source, int code, Guid interfaceGuid)
        {
            Source = source;
            Code = code;
            InterfaceGuid = interfaceGuid;
        }

        public WlanNotificationSource Source { get; }

        public int Code { get; }

        public Guid InterfaceGuid { get; }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "{0} {1}:{2} on {3}", GetType().Name, Source, Code, InterfaceGuid);
    }

    /// <summary>
    /// A notification of the auto configuration module (ACM).
    /// </summary>
    public class AutoConfigurationNotification : WlanNotification
    {
        public AutoConfigurationNotification(int code, Guid interfaceGuid)
            : base(WlanNotificationSource.ACM, code, interfaceGuid)
        {
        }
    }

    /// <summary>
    /// A notification of the media specific module (MSM).
    /// </summary>
    public class MediaSpecificNotification : WlanNotification
    {
        public MediaSpecificNotification(int code, Guid interfaceGuid)
            : base(WlanNotificationSource.MSM, code, interfaceGuid)
        {
        }
    }

    public class IndependentHardwareVendorNotification : WlanNotification
    {
        public IndependentHardwareVendorNotification(int code, Guid interfaceGuid)
            : base(WlanNotificationSource.IHV, code, interfaceGuid)
        {
        }
    }

    public class DeviceServiceNotification : WlanNotification
    {
        public DeviceServiceNotification(int code, Guid interfaceGuid)
            : base(WlanNotificationSource.DeviceService, code, interfaceGuid)
        {
        }
    }

    /// <summary>
    /// A notification of Wi-Fi Direct (peer to peer).
    /// </summary>
    public class WiFiDirectNotification : WlanNotification
    {
        public WiFiDirectNotification(int code, Guid interfaceGuid)
            : base(WlanNotificationSource.P2P, code, interfaceGuid)
        {
        }
    }
}
