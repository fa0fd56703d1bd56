using System;

namespace Foundation.Update
{
    /// <summary>
    /// When the application was installed and last updated.
    /// </summary>
    public interface IInstallationInfo
    {
        /// <summary>
        /// MinValue when unknown.
        /// </summary>
        DateTimeOffset InstallationTime { get; }

        /// <summary>
        /// MinValue when never updated or unknown.
        /// </summary>
        DateTimeOffset LastUpdateTime { get; }

        /// <summary>
        /// The last update, or the installation when there was none.
        /// </summary>
        DateTimeOffset LastInstallTime { get; }
    }
}
