namespace Foundation.Sdk.Diagnostics
{
    /// <summary>
    /// Keys of the values kept in the system data container.
    /// </summary>
    public static class SystemKeys
    {
        /// <summary>
        /// Set while a diagnostics session runs; the diagnostics tool writes it when it starts and
        /// ends a session.
        /// </summary>
        public const string DebugSession = "DiagnosticSessionIndicator";
    }
}
