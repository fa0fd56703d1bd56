namespace Foundation.SystemNotifications
{
    /// <summary>
    /// Common shape of a shown alert, whether a Windows 10 toast or a classic tray balloon. Tag and
    /// Group together identify it for later update or removal.
    /// </summary>
    public interface ISystemNotification
    {

        /// <summary>
        /// The unique tag of the notification.
        /// </summary>
        string Tag { get;}

        /// <summary>
        /// The unique group of the notification
        /// </summary>
        string Group { get;}

        /// <summary>
        /// The related notification manager.
        /// </summary>
        internal ISystemNotificationManager NotificationManager { get; }


        /// <summary>
        /// Update a progress bar for the notification on Windows 10 devices.
        /// Its also possible to call once to initialize the progress bar with a null value.
        /// On Windows 7 it is recommended to use an async update loop with a max of 4 requests per seconds to avoid spamming.
        /// </summary>
        /// <param name="status">The text status (e.g. searching update)</param>
        /// <param name="title">The text title (e.g. flowflocus545.exe)</param>
        /// <param name="value">Null for indeterminate state, 0-1 for value</param>
        /// <param name="valueString">The text that is right aligned above the progress bar. (e.g. 30/100 MB (will be replaced by Windows if you pass null))</param>
        /// <param name="sequenceNumber">The order in which windows update (only availabel on UWP 10.0.15063.0)</param>
        void UpdateProgressBar(string status, string title, double? value, string valueString, int sequenceNumber = 0);

    }
}
