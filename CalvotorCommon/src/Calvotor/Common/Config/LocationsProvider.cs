/*
 * Computes the application's folder and file paths once, in the constructor, and exposes them as
 * read-only properties. Install-specific paths come from the installation config when it is valid;
 * otherwise they come from a folder beside the entry assembly. Shared data paths hang under a
 * brand folder in the common data root, which is created if it is missing. GenerateTempFolder only
 * builds a fresh unique path under the downloads folder.
 */
using System;
using System.IO.Abstractions;
using System.Reflection;
using Foundation.Annotations;
using Foundation.Sdk;

namespace Calvotor.Common.Config
{
    [UsedImplicitly(ImplicitUseExportScope.Any, ImplicitUseTargetFlags.WithMembers)]
    internal sealed class LocationsProvider : ILocationsProvider
    {
        private readonly IFileSystem _fileSystem;
        private readonly string _avEnginesFolder;
        private readonly string _avEnginesUpdateLogExportFolder;
        private readonly string _downloadsFolder;
        private readonly string _quarantineFile;
        private readonly string _quarantineFolder;
        private readonly string _packageListFile;
        private readonly string _userInstallFolder;
        private readonly string _whitelistFile;
        private readonly string _remediationPath;
        private readonly string _avCommonDataPath;

        public LocationsProvider(AppConfig appConfig, IInstallationConfig installationConfig, IFileSystem fileSystem, IPathCatalog pathCatalog)
        {
            Check.NotNull(appConfig, nameof(appConfig));
            Check.NotNull(installationConfig, nameof(installationConfig));
            _fileSystem = Check.NotNull(fileSystem, nameof(fileSystem));
            Check.NotNull(pathCatalog, nameof(pathCatalog));

            var pathService = fileSystem.Path;

            if (installationConfig.IsValid)
            {
                _userInstallFolder = installationConfig.InstallationDirectory;
                // GetFullPath resolves a relative registry value against the current directory,
                // while the installation directory is used as stored.
                _packageListFile = pathService.GetFullPath(installationConfig.PackageListLocation);
            }
            else
            {
                // Fallback example: an entry assembly at C:\App\x.exe yields C:\App joined with
                // the UserInstallationFolder constant.
                _userInstallFolder = pathService.Combine(pathService.GetDirectoryName(Assembly.GetEntryAssembly().Location), Constants.UserInstallationFolder);
                // The UserInstallationFolder property reads _userInstallFolder, so that field must
                // already be set, as it is in both branches.
                _packageListFile = pathService.Combine(UserInstallationFolder, Constants.Pal.PackageListFileName);
            }

            // The AvCommonDataPath property used below reads this field, so this assignment must
            // come before the existence check.
            _avCommonDataPath = pathService.Combine(pathCatalog.WriteRootCommonDataPath, Constants.Folder.Brand);

            if (!fileSystem.Directory.Exists(AvCommonDataPath))
            {
                // Only this root is created here; the engine, downloads and quarantine subfolders
                // are just path strings.
                fileSystem.Directory.CreateDirectory(AvCommonDataPath);
            }

            _avEnginesFolder = pathService.Combine(AvCommonDataPath, Constants.Folder.AvEngines);
            // Unlike the other data paths, this one sits under ApplicationCommonDataPath rather
            // than the brand folder.
            _avEnginesUpdateLogExportFolder = pathService.Combine(
                pathCatalog.ApplicationCommonDataPath,
                Constants.Folder.Common,
                Constants.Folder.AvEnginesUpdateLogExport);

            _downloadsFolder = pathService.Combine(AvCommonDataPath, Constants.Folder.Downloads);
            _quarantineFolder = pathService.Combine(AvCommonDataPath, Constants.Folder.Quaratine);
            _quarantineFile = pathService.Combine(AvCommonDataPath, Constants.Files.QuarantineFile);
            _whitelistFile = pathService.Combine(AvCommonDataPath, Constants.Files.WhitelistFile);

            // Lies under the install folder, so it follows whichever of the registry or fallback
            // branches was taken.
            _remediationPath = pathService.Combine(UserInstallationFolder, Constants.Paths.Services, Constants.Files.Remediation);
        }

        public string AvEnginesFolder => _avEnginesFolder;

        public string AvEngineUpdateLogsExportFolder => _avEnginesUpdateLogExportFolder;

        public string DownloadsFolder => _downloadsFolder;

        public string PackageListFile => _packageListFile;

        public string QuarantineFile => _quarantineFile;

        public string QuarantineFolder => _quarantineFolder;

        public string UserInstallationFolder => _userInstallFolder;

        public string WhitelistFile => _whitelistFile;

        public string RemediationPath => _remediationPath;

        public string AvCommonDataPath => _avCommonDataPath;

        /// <summary>
        /// The "D" format gives hyphenated hex, for example
        /// Downloads\1b4e28ba-2fa1-11d2-883f-0016d3cca427, which is new on each call; nothing is
        /// created on disk.
        /// </summary>
        public string GenerateTempFolder()
        {
            var guid = Guid.NewGuid();
            return _fileSystem.Path.Combine(DownloadsFolder, guid.ToString("D"));
        }
    }
}
