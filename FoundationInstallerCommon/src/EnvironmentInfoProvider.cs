/*
 * Gathers the OS version, OS bitness and framework version once, at construction. Each lookup goes
 * through a guard that logs any exception and falls back to an empty string, so the properties are
 * never null and a failing lookup does not abort construction.
 */
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Installer.Common.Logging;
using System;
using System.Diagnostics;

namespace Foundation.Installer.Common
{
    public sealed class EnvironmentInfoProvider : IEnvironmentInfoProvider
    {
        private readonly ILogger _logger;

        public EnvironmentInfoProvider(ILogger logger)
        {
            _logger = Check.NotNull(logger, nameof(logger));

            // ToString with three fields keeps major.minor.build, e.g. 10.0.19045.
            this.OsVersion = this.DefaultWhenFault<string>(static () => Environment.OSVersion.Version.ToString(fieldCount: 3), defaultValue: string.Empty);
            this.Os = this.DefaultWhenFault<string>(static () => Environment.Is64BitOperatingSystem ? "x64" : "x86", defaultValue: string.Empty);
            this.FxVersion = this.DefaultWhenFault<string>(GetFrameworkVersion, defaultValue: string.Empty);
        }

        public string OsVersion { get; }

        public string Os { get; }

        public string FxVersion { get; }

        private static string GetFrameworkVersion()
        {
            // Reads the product version of the assembly that contains Uri and normalizes it
            // through Version.Parse. If Parse throws, DefaultWhenFault turns that into an empty
            // string.
            var version = FileVersionInfo.GetVersionInfo(typeof(Uri).Assembly.Location).GetPureProductVersion();
            return Version.Parse(version).ToString();
        }

        private T DefaultWhenFault<T>(Func<T> action, T defaultValue)
        {
            try
            {
                return action.Invoke();
            }
            catch (Exception ex)
            {
                _logger.Log("Error: {0}", ex);
            }
            return defaultValue;
        }
    }
}
