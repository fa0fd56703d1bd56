/*
 * Uninstalls the DaldaTroApp bundle, identified by Defs.UpgradeCode, through
 * UninstallBundleOperationBase. It schedules a reboot after each package whose uninstall result is
 * not -1.
 */
using System;
using Foundation.Annotations;
using Suite.Identity;
using Suite.Installer.Cleanup.Bundle;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup.Operations
{
    internal sealed class UninstallSuiteBundleOperation : UninstallBundleOperationBase
    {
        private readonly IRebootScheduler _rebootScheduler;

        public UninstallSuiteBundleOperation(
            IBundlePackageDetector bundlePackageDetector,
            IBundleUninstaller bundleUninstaller,
            IRebootScheduler rebootScheduler)
            : base(bundlePackageDetector, bundleUninstaller)
        {
            Check.NotNull(rebootScheduler, nameof(rebootScheduler));

            _rebootScheduler = rebootScheduler;
        }

        protected override string Name => "DaldaTroApp";

        protected override Guid ProjectId => Defs.UpgradeCode;

        protected override int UninstallBundle(BundlePackage bundle)
        {
            var result = base.UninstallBundle(bundle);

            // Only -1 skips the reboot: 0 or any other code schedules one, and the result is
            // returned unchanged either way.
            if (result != -1)
            {
                _rebootScheduler.ScheduleReboot();
            }

            return result;
        }
    }
}
