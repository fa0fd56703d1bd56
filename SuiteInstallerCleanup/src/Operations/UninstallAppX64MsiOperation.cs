/*
 * Uninstalls the MSI detected for Defs.ProjectGuidX64 through UninstallMsiOperationBase. The name
 * AppX64 appears only in the base's log entry when no package is found. Reboots follow the base's
 * 1641/3010 rule.
 */
using System;
using Foundation.SystemInstallation.Msi;
using Suite.Identity;
using Suite.Installer.Cleanup.Msi;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup.Operations
{
    internal sealed class UninstallAppX64MsiOperation : UninstallMsiOperationBase
    {
        protected override string Name { get; } = "AppX64";

        public UninstallAppX64MsiOperation(
            IMsiPackageDetector msiPackageDetector,
            IMsiUninstaller msiUninstaller,
            IRebootScheduler rebootScheduler,
            IMsiServiceFreeDelayProvider msiServiceFreeDelayProvider)
            : base(msiPackageDetector, msiUninstaller, rebootScheduler, msiServiceFreeDelayProvider)
        {
        }

        protected override Guid ProjectId => Defs.ProjectGuidX64;
    }
}
