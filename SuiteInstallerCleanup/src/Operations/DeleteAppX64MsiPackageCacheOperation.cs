using System;

using Foundation.SystemInstallation.Msi;

using Suite.Identity;
using Suite.Installer.Cleanup.FileSystem;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Deletes the cached MSI package of the AppX64 project; Name is used only in log text.
    /// </summary>
    internal sealed class DeleteAppX64MsiPackageCacheOperation : DeleteMsiPackageCacheOperationBase
    {
        protected override string Name { get; } = "AppX64";
        protected override Guid ProjectId => Defs.ProjectGuidX64;

        #region Constructors and destructors

        public DeleteAppX64MsiPackageCacheOperation(IPathRemover pathRemover, IPathRemoveOnStartupScheduler removeScheduler, IRebootScheduler rebootScheduler, IMsiPackageDetector msiPackageDetector)
            : base(pathRemover, removeScheduler, rebootScheduler, msiPackageDetector)
        {
        }

        #endregion
    }
}
