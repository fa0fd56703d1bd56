using Foundation.Common;
using Foundation.Common.Networking.Wireless.Notification;
using Foundation.Common.Networking.Wireless.Notification.AutoConfiguration;
using Foundation.Common.Networking.Wireless.Notification.HostedNetwork;
using Foundation.Common.Networking.Wireless.Notification.OneX;

namespace Foundation.Networking.Wireless
{
    /// <summary>
    /// Notifications of the auto configuration module.
    /// </summary>
    public interface IAutoConfigurationEvents
    {
        event ValueEventHandler<ConnectionCompletedNotification> ConnectionCompleted;
    }

    /// <summary>
    /// Notifications of the media specific module.
    /// </summary>
    public interface IMediaSpecificEvents
    {
        event ValueEventHandler<MediaSpecificNotification> MediaSpecificNotificationArrived;
    }

    /// <summary>
    /// Hosted network notifications: radio state, peer state and network state changes.
    /// </summary>
    public interface IHostedNetworkEvents
    {
        event ValueEventHandler<HostedNetworkRadioStateChangedNotification> HostedNetworkRadioStateChanged;

        event ValueEventHandler<HostedNetworkPeerStateChangedNotification> PeerStateChanged;

        event ValueEventHandler<HostedNetworkStateChangedNotification> StateChanged;
    }

    /// <summary>
    /// Authentication restart and status change notifications of the OneX module.
    /// </summary>
    public interface IOneXEvents
    {
        event ValueEventHandler<AuthenticationRestartedNotification> AuthenticationRestarted;

        event ValueEventHandler<StatusChangedNotification> StatusChanged;
    }

    /// <summary>
    /// Notifications of the device service module.
    /// </summary>
    public interface IDeviceServiceEvents
    {
        event ValueEventHandler<DeviceServiceNotification> DeviceServiceNotificationArrived;
    }

    /// <summary>
    /// Notifications carrying an IndependentHardwareVendorNotification.
    /// </summary>
    public interface IIhvEvents
    {
        event ValueEventHandler<IndependentHardwareVendorNotification> IhvNotificationArrived;
    }

    /// <summary>
    /// Notifications of the WiFiDirect module.
    /// </summary>
    public interface IWiFiDirectEvents
    {
        event ValueEventHandler<WiFiDirectNotification> WiFiDirectNotificationArrived;
    }
}
