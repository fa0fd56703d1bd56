using System;
using System.Globalization;

namespace Foundation.Common.Networking.Wireless.Notification.AutoConfiguration
{
    /// <summary>
    /// A connection attempt has ended (wlan_notification_acm_connection_complete); a reason code
    /// of zero means it succeeded.
    /// </summary>
    public sealed class ConnectionCompletedNotification : AutoConfigurationNotification
    {
        public const int NotificationCode = 10;

        public ConnectionCompletedNotification(Guid interfaceGuid, ConnectionDetails details)
            : base(NotificationCode, interfaceGuid)
        {
            Details = details;
        }

        public ConnectionDetails Details { get; }
    }

    /// <summary>
    /// The connection a notification reports on (WLAN_CONNECTION_NOTIFICATION_DATA).
    /// </summary>
    public sealed class ConnectionDetails
    {
        public ConnectionDetails(string profileName, string ssid, bool isSecure, int reasonCode)
        {
            ProfileName = profileName;
            Ssid = ssid;
            IsSecure = isSecure;
            ReasonCode = reasonCode;
        }

        public string ProfileName { get; }

        public string Ssid { get; }

        public bool IsSecure { get; }

        public int ReasonCode { get; }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "profile '{0}', SSID '{1}', secure {2}, reason {3}", ProfileName, Ssid, IsSecure, ReasonCode);
    }
}
