namespace Foundation.Update
{
    /// <summary>
    /// Files of the update.
    /// </summary>
    public static class FileNames
    {
        /// <summary>
        /// The update notification program, beside the service's executable.
        /// </summary>
        public const string UpdateNotificationApp = "UpdateNotification.exe";
    }
}
