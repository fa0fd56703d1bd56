using System;

namespace Foundation.Common.Networking.Wireless.Notification.OneX
{
    /// <summary>
    /// A notification of 802.1X authentication.
    /// </summary>
    public abstract class OneXNotification : WlanNotification
    {
        protected OneXNotification(int code, Guid interfaceGuid)
            : base(WlanNotificationSource.OneX, code, interfaceGuid)
        {
        }
    }

    /// <summary>
    /// The authentication status has changed (OneXNotificationTypeResultUpdate).
    /// </summary>
    public sealed class StatusChangedNotification : OneXNotification
    {
        public const int NotificationCode = 1;

        public StatusChangedNotification(Guid interfaceGuid)
            : base(NotificationCode, interfaceGuid)
        {
        }
    }

    /// <summary>
    /// Authentication has started again (OneXNotificationTypeAuthRestarted).
    /// </summary>
    public sealed class AuthenticationRestartedNotification : OneXNotification
    {
        public const int NotificationCode = 2;

        public AuthenticationRestartedNotification(Guid interfaceGuid)
            : base(NotificationCode, interfaceGuid)
        {
        }
    }
}
