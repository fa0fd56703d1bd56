namespace Foundation.SystemNotifications
{
    /// <summary>
    /// Decides whether a button triggers an action or just closes the notification.
    /// </summary>
    public enum SystemNotificationButtonType
    {
        /// <summary>
        /// Activates with the button's arguments.
        /// </summary>
        Normal,
        /// <summary>
        /// Closes the notification.
        /// </summary>
        Dismiss
    }
}
