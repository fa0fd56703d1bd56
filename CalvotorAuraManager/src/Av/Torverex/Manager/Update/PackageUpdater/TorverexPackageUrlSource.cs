/*
 * Supplies the address of the package configuration list. This is a fixed default path chosen by
 * platform, unless an app setting or environment variable override is present. The address is
 * built once per instance and returned as an already completed task.
 */
using System;
using System.Configuration;
using System.Threading.Tasks;
using Calvotor.PackageManager;
using Foundation.Annotations;
using Foundation.Sdk.Process;

namespace Calvotor.Aura.Manager.Update.PackageUpdater
{
    internal sealed class AuraPackageUrlSource : IPackageUrlsSource
    {
        private readonly Uri uri;
        /// <summary>
        /// The app setting AvPackageConfigUrl, or else the environment variable of that name, points
        /// the package list at another server.
        /// </summary>
        private static readonly string ConfigUrlOverride =
            ConfigurationManager.AppSettings["AvPackageConfigUrl"] ?? Environment.GetEnvironmentVariable("AvPackageConfigUrl") ?? "";

        public AuraPackageUrlSource(IPlatformResolver platformResolver)
        {
            Check.NotNull(platformResolver, nameof(platformResolver));
            string platformName;
            // Only the two Windows platforms are mapped. 64-bit adds a 64 suffix to the path
            // segment and 32-bit adds nothing; any other platform throws NotImplementedException.
            switch (platformResolver.Platform)
            {
                case Platform.Windows32:
                    platformName = string.Empty;
                    break;
                case Platform.Windows64:
                    platformName = "64";
                    break;
                default:
                    throw new NotImplementedException();
            }
            // An empty override, the fallback when neither source is set, selects the default
            // path.
            var configUrl = string.IsNullOrEmpty(ConfigUrlOverride)
                ? $"http://files.updates.example/updater/win{platformName}/config.json"
                : ConfigUrlOverride;
            // UriKind.Absolute means a relative override fails here with a UriFormatException.
            uri = new Uri(configUrl, UriKind.Absolute);
        }

        public Task<Uri> GetConfigUrlAsync() => Task.FromResult(uri);
    }
}
