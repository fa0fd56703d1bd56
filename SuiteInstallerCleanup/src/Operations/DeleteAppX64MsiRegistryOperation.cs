using System;

using Foundation.SystemInstallation.Executor;
using Foundation.SystemInstallation.Msi;

using Suite.Identity;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Removes MSI registration for the AppX64 project, identified by its project GUID.
    /// </summary>
    internal sealed class DeleteAppX64MsiRegistryOperation : DeleteMsiRegistryOperationBase
    {
        protected override string Name { get; } = "AppX64";
        protected override Guid ProjectId => Defs.ProjectGuidX64;

        #region Constructors and destructors

        public DeleteAppX64MsiRegistryOperation(IMsiPackageDetector msiPackageDetector, ISystemChangesExecutor systemChangesExecutor)
            : base(msiPackageDetector, systemChangesExecutor)
        {
        }

        #endregion
    }
}
