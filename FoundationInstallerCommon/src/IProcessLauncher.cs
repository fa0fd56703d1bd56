namespace Foundation.Installer.Common
{
    /// <summary>
    ///     Defines interface for launching a process.
    /// </summary>
    public interface IProcessLauncher
    {
        /// <summary>
        ///     Runs process synchronously.
        /// </summary>
        /// <param name="timeoutMilliseconds">Timeout in milliseconds to wait the process to exit.</param>
        void Run(int timeoutMilliseconds);
        /// <summary>
        /// Same as Run with a timeout, but also passes a command-line argument string.
        /// </summary>
        void Run(string args, int timeoutMilliseconds);
    }
}
