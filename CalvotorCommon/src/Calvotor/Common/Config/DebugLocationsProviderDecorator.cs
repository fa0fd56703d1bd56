/*
 * Wraps another ILocationsProvider and answers each property and GenerateTempFolder by forwarding
 * to it, so callers get exactly the wrapped provider's values. AvCommonComponent registers it as a
 * singleton decorator over the locations provider in DEBUG builds, and the composition container
 * supplies the provider it wraps through the constructor.
 */
using System.IO.Abstractions;
using Foundation.Annotations;

namespace Calvotor.Common.Config
{
    /// <summary>
    ///     An <see cref="ILocationsProvider" /> implementation that delegates to another instance.
    ///     This type should not be used in production.
    /// </summary>
    internal sealed class DebugLocationsProviderDecorator : ILocationsProvider
    {
        [NotNull]
        private readonly ILocationsProvider _locationsProvider;

        public DebugLocationsProviderDecorator([NotNull] ILocationsProvider locationsProvider, [NotNull] IFileSystem fileSystem)
        {
            // Check.NotNull returns its argument, so the field is validated and assigned in one
            // step, and a null provider fails here rather than at the first property read.
            _locationsProvider = Check.NotNull(locationsProvider, nameof(locationsProvider));
            Check.NotNull(fileSystem, nameof(fileSystem));
        }

        public string AvEnginesFolder => _locationsProvider.AvEnginesFolder;

        public string AvEngineUpdateLogsExportFolder => _locationsProvider.AvEngineUpdateLogsExportFolder;

        public string DownloadsFolder => _locationsProvider.DownloadsFolder;

        public string PackageListFile => _locationsProvider.PackageListFile;

        public string QuarantineFile => _locationsProvider.QuarantineFile;

        public string UserInstallationFolder => _locationsProvider.UserInstallationFolder;

        public string WhitelistFile => _locationsProvider.WhitelistFile;

        public string QuarantineFolder => _locationsProvider.QuarantineFolder;

        public string RemediationPath => _locationsProvider.RemediationPath;

        public string AvCommonDataPath => _locationsProvider.AvCommonDataPath;

        /// <inheritdoc />
        public string GenerateTempFolder()
        {
            return _locationsProvider.GenerateTempFolder();
        }
    }
}
