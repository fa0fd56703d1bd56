namespace Foundation.ErrorTracking.AppCenter
{
    /// <summary>
    /// Names of the properties that error logs carry.
    /// </summary>
    internal static class LogProperties
    {
        public static class Exception
        {
            /// <summary>
            /// One "name=length" line per attached file.
            /// </summary>
            public const string Attachments = nameof(Attachments);
        }

        public static class StandardNames
        {
            public const string ProcessName = nameof(ProcessName);

            /// <summary>
            /// When the process started, as a UTC <see cref="System.DateTime"/>.
            /// </summary>
            public const string LaunchTimestamp = nameof(LaunchTimestamp);
        }
    }

    public static class StandardPropertyNames
    {
        /// <summary>
        /// A string property under this name is appended to the App Center user id.
        /// </summary>
        public const string AppCenterIdentifier = nameof(AppCenterIdentifier);
    }
}
