using System;

using Foundation.SystemInstallation.Msi;

using Suite.Identity;
using Suite.Installer.Cleanup.FileSystem;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Deletes the cached MSI package of the CleanupX86 project; Name is used only in log text.
    /// </summary>
    internal sealed class DeleteCleanupX86MsiPackageCacheOperation : DeleteMsiPackageCacheOperationBase
    {
        protected override string Name { get; } = "CleanupX86";
        protected override Guid ProjectId => Defs.CleanupProjectGuid;

        #region Constructors and destructors

        public DeleteCleanupX86MsiPackageCacheOperation(IPathRemover pathRemover, IPathRemoveOnStartupScheduler removeScheduler, IRebootScheduler rebootScheduler, IMsiPackageDetector msiPackageDetector)
            : base(pathRemover, removeScheduler, rebootScheduler, msiPackageDetector)
        {
        }

        #endregion
    }
}
