using System;

using Foundation.SystemInstallation.Msi;

using Suite.Identity;
using Suite.Installer.Cleanup.FileSystem;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Deletes the cached MSI package of the AvAuraDriverX64 project; Name is used only in log
    /// text.
    /// </summary>
    internal sealed class DeleteAvAuraDriverX64MsiPackageCacheOperation : DeleteMsiPackageCacheOperationBase
    {
        protected override string Name { get; } = "AvAuraDriverX64";
        protected override Guid ProjectId { get; } = Defs.AvAuraDriverX64Id;

        #region Constructors and destructors

        public DeleteAvAuraDriverX64MsiPackageCacheOperation(IPathRemover pathRemover, IPathRemoveOnStartupScheduler removeScheduler, IRebootScheduler rebootScheduler, IMsiPackageDetector msiPackageDetector)
            : base(pathRemover, removeScheduler, rebootScheduler, msiPackageDetector)
        {
        }

        #endregion
    }
}
