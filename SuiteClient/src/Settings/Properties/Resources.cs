namespace Suite.Client.Settings.Properties
{
    /// <summary>
    /// The keys under which the client keeps its own settings in the user's data container.
    /// </summary>
    internal static class Resources
    {
        public static string StartMinimizedKey => "StartMinimized";

        public static string ShowNotificationsKey => "ShowNotifications";
    }
}
