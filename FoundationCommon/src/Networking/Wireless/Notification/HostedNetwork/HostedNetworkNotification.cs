using System;

namespace Foundation.Common.Networking.Wireless.Notification.HostedNetwork
{
    /// <summary>
    /// A notification of the hosted network (the soft access point).
    /// </summary>
    public abstract class HostedNetworkNotification : WlanNotification
    {
        protected HostedNetworkNotification(int code, Guid interfaceGuid)
            : base(WlanNotificationSource.HostedNetwork, code, interfaceGuid)
        {
        }
    }

    public sealed class HostedNetworkStateChangedNotification : HostedNetworkNotification
    {
        public const int NotificationCode = 0x1000;

        public HostedNetworkStateChangedNotification(Guid interfaceGuid)
            : base(NotificationCode, interfaceGuid)
        {
        }
    }

    public sealed class HostedNetworkPeerStateChangedNotification : HostedNetworkNotification
    {
        public const int NotificationCode = 0x1001;

        public HostedNetworkPeerStateChangedNotification(Guid interfaceGuid)
            : base(NotificationCode, interfaceGuid)
        {
        }
    }

    public sealed class HostedNetworkRadioStateChangedNotification : HostedNetworkNotification
    {
        public const int NotificationCode = 0x1002;

        public HostedNetworkRadioStateChangedNotification(Guid interfaceGuid)
            : base(NotificationCode, interfaceGuid)
        {
        }
    }
}
