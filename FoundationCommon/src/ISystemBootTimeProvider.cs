using System;

namespace Foundation.Common
{
    /// <summary>
    /// Tells when the system was last started.
    /// </summary>
    public interface ISystemBootTimeProvider
    {
        /// <summary>
        /// Gets the time the system was last started.
        /// </summary>
        DateTimeOffset GetBootTime();
    }
}
