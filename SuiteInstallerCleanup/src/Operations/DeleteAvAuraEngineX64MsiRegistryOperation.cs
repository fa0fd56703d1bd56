using System;

using Foundation.SystemInstallation.Executor;
using Foundation.SystemInstallation.Msi;

using Suite.Identity;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Removes MSI registration for the AvAuraEngineX64 project, identified by its project GUID.
    /// </summary>
    internal sealed class DeleteAvAuraEngineX64MsiRegistryOperation : DeleteMsiRegistryOperationBase
    {
        protected override string Name { get; } = "AvAuraEngineX64";
        protected override Guid ProjectId { get; } = Defs.AvAuraEngineX64Id;

        #region Constructors and destructors

        public DeleteAvAuraEngineX64MsiRegistryOperation(IMsiPackageDetector msiPackageDetector, ISystemChangesExecutor systemChangesExecutor)
            : base(msiPackageDetector, systemChangesExecutor)
        {
        }

        #endregion
    }
}
