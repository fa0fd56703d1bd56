using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Suite.Client.Av.Presentation
{
    /// <summary>
    /// Texts of the notification shown after a restart that an update asked for.
    /// </summary>
    internal static class UpdateMessageConstants
    {
        public static string AppName => "Antivirus";

        public static string NotificationTitle => "Update completed";

        public static string NotificationDescription => "The antivirus was updated and is protecting this device.";
    }

    /// <summary>
    /// Key and group under which the update notification is shown; the key gets a running number.
    /// </summary>
    internal static class AvUpdateNotificationSettings
    {
        public const string NotificationKey = "AvUpdateNotification_";

        public const string NotificationGroup = "AvUpdateNotifications";
    }

    internal static class AvUpdateFailedConstants
    {
        public static string ManualUpdateFailedMessage => "The virus database could not be updated. Try again later.";
    }

    internal static class AvTrackingKeys
    {
        public static readonly TrackingKey ManualUpdateFailed = new TrackingKey(nameof(ManualUpdateFailed));
    }
}
