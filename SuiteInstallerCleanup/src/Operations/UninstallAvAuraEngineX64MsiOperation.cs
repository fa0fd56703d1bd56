/*
 * Uninstalls the MSI detected for Defs.AvAuraEngineX64Id through UninstallMsiOperationBase. The
 * name AvAuraEngineX64 is logged only when no package is found, and the constructor forwards its
 * four services unchanged.
 */
using System;
using Foundation.SystemInstallation.Msi;
using Suite.Installer.Cleanup.Msi;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup.Operations
{
    internal sealed class UninstallAvAuraEngineX64MsiOperation : UninstallMsiOperationBase
    {
        protected override string Name { get; } = "AvAuraEngineX64";

        protected override Guid ProjectId { get; } = Defs.AvAuraEngineX64Id;

        public UninstallAvAuraEngineX64MsiOperation(
            IMsiPackageDetector msiPackageDetector,
            IMsiUninstaller msiUninstaller,
            IRebootScheduler rebootScheduler,
            IMsiServiceFreeDelayProvider msiServiceFreeDelayProvider)
            : base(msiPackageDetector, msiUninstaller, rebootScheduler, msiServiceFreeDelayProvider)
        {
        }
    }
}
