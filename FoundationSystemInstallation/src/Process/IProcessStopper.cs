namespace Foundation.SystemInstallation.Process
{
    /// <summary>
    /// Kills running processes and waits for them to exit.
    /// </summary>
    public interface IProcessStopper
    {
        /// <summary>
        /// Stops every process with the given name.
        /// </summary>
        void StopProcess(string processName);

        void StopProcess(System.Diagnostics.Process process);
    }
}
