/*
 * Builds the log file path in the user's temp directory from the product's canonical name, its
 * version and the current local time.
 */
using System;
using System.IO;
using Foundation.Annotations;

namespace Foundation.Installer.Common.Logging
{
    public sealed class LogFilePathProvider : ILogFilePathProvider
    {
        private readonly IProductInstance _appInfo;

        public LogFilePathProvider(IProductInstance appInfo)
        {
            Check.NotNull(appInfo, nameof(appInfo));

            _appInfo = appInfo;
        }

        /// <summary>
        /// Computed again on every read; for example, CanonicalName "App" and Version 1.2.3 give
        /// "App_1.2.3_" plus a yyyyMMddHHmmss stamp and ".log", so reads in different seconds
        /// return different paths.
        /// </summary>
        public string LogFilePath =>
            Path.Combine(
                Path.GetTempPath(),
                string.Format("{0}_{1}_{2:yyyyMMddHHmmss}.log", _appInfo.CanonicalName, _appInfo.Version, DateTime.Now)
            );
    }
}
