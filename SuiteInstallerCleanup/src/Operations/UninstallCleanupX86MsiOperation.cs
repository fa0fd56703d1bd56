/*
 * Uninstalls the MSI detected for Defs.CleanupProjectGuid through UninstallMsiOperationBase. The
 * name CleanupX86 is logged only when no package is found, and the constructor forwards its four
 * services unchanged.
 */
using System;
using Foundation.SystemInstallation.Msi;
using Suite.Identity;
using Suite.Installer.Cleanup.Msi;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup.Operations
{
    internal sealed class UninstallCleanupX86MsiOperation : UninstallMsiOperationBase
    {
        protected override string Name { get; } = "CleanupX86";

        public UninstallCleanupX86MsiOperation(
            IMsiPackageDetector msiPackageDetector,
            IMsiUninstaller msiUninstaller,
            IRebootScheduler rebootScheduler,
            IMsiServiceFreeDelayProvider msiServiceFreeDelayProvider)
            : base(msiPackageDetector, msiUninstaller, rebootScheduler, msiServiceFreeDelayProvider)
        {
        }

        protected override Guid ProjectId => Defs.CleanupProjectGuid;
    }
}
