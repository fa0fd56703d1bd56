namespace Foundation.SystemNotifications
{
    /// <summary>
    /// Behaviour on Windows 10 when the button is pressed.
    /// </summary>
    public enum SystemNotificationButtonAfterActivationType
    {
        /// <summary>
        /// Standard behaviour after activation.
        /// </summary>
        Default,
        /// <summary>
        /// Keeps the toast waiting for an update after the button is pressed.
        /// </summary>
        PendingUpdate
    }
}
