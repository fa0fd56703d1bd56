namespace Foundation.Common.Ipc
{
    /// <summary>
    /// Names of the events one process of the product signals to another.
    /// </summary>
    public static class IpcEventNames
    {
        /// <summary>
        /// Asks the application to close.
        /// </summary>
        public const string ShutdownApplication = "ShutdownApplication";
    }
}
