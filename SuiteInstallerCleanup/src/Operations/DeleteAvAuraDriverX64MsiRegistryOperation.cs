using System;

using Foundation.SystemInstallation.Executor;
using Foundation.SystemInstallation.Msi;

using Suite.Identity;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Removes MSI registration for the AvAuraDriverX64 project, identified by its project GUID.
    /// </summary>
    internal sealed class DeleteAvAuraDriverX64MsiRegistryOperation : DeleteMsiRegistryOperationBase
    {
        protected override string Name { get; } = "AvAuraDriverX64";
        protected override Guid ProjectId { get; } = Defs.AvAuraDriverX64Id;

        #region Constructors and destructors

        public DeleteAvAuraDriverX64MsiRegistryOperation(IMsiPackageDetector msiPackageDetector, ISystemChangesExecutor systemChangesExecutor)
            : base(msiPackageDetector, systemChangesExecutor)
        {
        }

        #endregion
    }
}
