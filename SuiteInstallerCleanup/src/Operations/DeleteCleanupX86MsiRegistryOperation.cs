using System;

using Foundation.SystemInstallation.Executor;
using Foundation.SystemInstallation.Msi;

using Suite.Identity;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Removes MSI registration for the CleanupX86 project, identified by its project GUID.
    /// </summary>
    internal sealed class DeleteCleanupX86MsiRegistryOperation : DeleteMsiRegistryOperationBase
    {
        protected override string Name { get; } = "CleanupX86";
        protected override Guid ProjectId => Defs.CleanupProjectGuid;

        #region Constructors and destructors

        public DeleteCleanupX86MsiRegistryOperation(IMsiPackageDetector msiPackageDetector, ISystemChangesExecutor systemChangesExecutor)
            : base(msiPackageDetector, systemChangesExecutor)
        {
        }

        #endregion
    }
}
