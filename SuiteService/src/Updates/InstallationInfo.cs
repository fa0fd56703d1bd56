/*
 * Reads installation and update timestamps stored as long values in the data container, converting
 * them to DateTimeOffset. Each property falls back to DateTimeOffset.MinValue when its key is
 * missing.
 */
using System;
using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.Update;

namespace Suite.Service.Updates
{
    internal sealed class InstallationInfo : IInstallationInfo
    {
        public InstallationInfo([NotNull] IDataContainer rootDataContainer)
        {
            Check.NotNull(rootDataContainer, nameof(rootDataContainer));
            _rootDataContainer = rootDataContainer;
        }

        public DateTimeOffset InstallationTime
        {
            get
            {
                // Stored in seconds or milliseconds. Any value larger than the current Unix time
                // in seconds must be milliseconds: 1,000,000,000,000 is read as milliseconds,
                // 1,000,000,000 as seconds.
                return _rootDataContainer.TryRead("AURAService/InstallationInfo/InstallationDateTime", out long t)
                    ? t > DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                        ? DateTimeOffset.FromUnixTimeMilliseconds(t)
                        : DateTimeOffset.FromUnixTimeSeconds(t)
                    : DateTimeOffset.MinValue;
            }
        }

        public DateTimeOffset LastUpdateTime
        {
            get
            {
                // Always treated as milliseconds, unlike the installation time.
                return _rootDataContainer.TryRead("AURAService/InstallationInfo/UpdateTime", out long t)
                    ? DateTimeOffset.FromUnixTimeMilliseconds(t)
                    : DateTimeOffset.MinValue;
            }
        }

        /// <summary>
        /// Prefers the last update time, and falls back to the installation time only when no
        /// update time is stored.
        /// </summary>
        public DateTimeOffset LastInstallTime => LastUpdateTime != DateTimeOffset.MinValue
            ? LastUpdateTime
            : InstallationTime;

        #region Fields

        private readonly IDataContainer _rootDataContainer;

        #endregion
    }
}
