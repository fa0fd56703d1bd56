namespace Suite.Client.Av.StartupCommands
{
    /// <summary>
    /// Command-line options the antivirus handlers answer; compared with the upper-cased argument.
    /// </summary>
    internal static class CommandLineOption
    {
        /// <summary>
        /// Followed by the path of a file or folder to scan, as the shell menu passes it.
        /// </summary>
        public const string Scan = "SCAN";
    }
}
