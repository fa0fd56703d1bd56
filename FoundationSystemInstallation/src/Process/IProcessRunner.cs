namespace Foundation.SystemInstallation.Process
{
    using System;

    /// <summary>
    /// Runs a command line and waits for its exit code.
    /// </summary>
    public interface IProcessRunner
    {
        /// <summary>
        /// Returns the exit code, or -1 when the command cannot start or does not exit within the
        /// timeout.
        /// </summary>
        int RunProcess(string fileName, TimeSpan timeout, ProcessRunOptions options);
    }
}
