using System;
using System.Configuration;

namespace Foundation.ServiceDiscovery
{
    /// <summary>
    ///     • The setting that points the configuration service, and with it every platform address the
    ///       service hands out, at another server: the app setting "PlatformBackendUrl", or else the
    ///       environment variable of that name. Unset, the built-in addresses are used.
    /// </summary>
    public static class PlatformBackendSetting
    {
        public const string Name = "PlatformBackendUrl";

        /// <summary>
        ///     • Gets the address the setting holds; false when it is unset or not an absolute address.
        /// </summary>
        public static bool TryGetUrl(out Uri url)
        {
            var value = ConfigurationManager.AppSettings[Name];

            if (string.IsNullOrWhiteSpace(value))
            {
                value = Environment.GetEnvironmentVariable(Name);
            }

            return Uri.TryCreate(value?.Trim(), UriKind.Absolute, out url!);
        }
    }
}
