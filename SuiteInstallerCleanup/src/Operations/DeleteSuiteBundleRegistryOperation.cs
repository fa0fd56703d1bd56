/*
 * Binds DeleteBundleRegistryOperationBase to the project Guid Defs.UpgradeCode, the same Guid the
 * suite bundle uninstall and package cache operations use. The detector and executor go straight
 * to the base.
 */
using System;
using Suite.Identity;
using Suite.Installer.Cleanup.Bundle;
using Suite.Installer.Cleanup.Reboot;
using Foundation.SystemInstallation.Executor;

namespace Suite.Installer.Cleanup.Operations
{
    internal sealed class DeleteSuiteBundleRegistryOperation : DeleteBundleRegistryOperationBase
    {
        public DeleteSuiteBundleRegistryOperation(
            IBundlePackageDetector bundlePackageDetector,
            ISystemChangesExecutor systemChangesExecutor)
            : base(bundlePackageDetector, systemChangesExecutor)
        {
        }

        protected override Guid ProjectId => Defs.UpgradeCode;
    }
}
