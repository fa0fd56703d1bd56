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
        Dismiss,
        /// <summary>
        /// An activating button the app gives its own meaning; built as <see cref="Normal"/>, so it
        /// activates with its arguments and the notification's.
        /// </summary>
        CustomInputButton
    }
}
