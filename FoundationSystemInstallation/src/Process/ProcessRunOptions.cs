namespace Foundation.SystemInstallation.Process
{
    using System;

    /// <summary>
    /// How <see cref="IProcessRunner"/> treats the process it runs.
    /// </summary>
    [Flags]
    public enum ProcessRunOptions
    {
        /// <summary>
        /// Stop running copies of the same executable before starting it.
        /// </summary>
        KillBeforeStart = 1,

        /// <summary>
        /// Stop the process when it does not exit within the timeout.
        /// </summary>
        KillOnTimeout = 2,

        /// <summary>
        /// The caller does not look at the exit code.
        /// </summary>
        DoNotCheckReturnCode = 4,
    }
}
