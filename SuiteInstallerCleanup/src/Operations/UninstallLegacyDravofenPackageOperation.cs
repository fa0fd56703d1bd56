/*
 * Removes the legacy Inno Setup package identified by Defs.LegacyDravofenCode. It schedules a
 * reboot after each uninstall whose result is not -1.
 */
using System;
using Foundation.Annotations;
using Suite.Identity;
using Suite.Installer.Cleanup.InnoSetup;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup.Operations
{
    internal sealed class UninstallLegacyDravofenPackageOperation : UninstallInnoSetupOperationBase
    {
        private readonly IRebootScheduler _rebootScheduler;

        public UninstallLegacyDravofenPackageOperation(
            IInnoSetupPackageDetector packageDetector,
            IInnoSetupUninstaller uninstaller,
            IRebootScheduler rebootScheduler)
            : base(packageDetector, uninstaller)
        {
            Check.NotNull(rebootScheduler, nameof(rebootScheduler));

            _rebootScheduler = rebootScheduler;
        }

        protected override string Name { get; } = "Legacy Identity Guard";

        protected override Guid ProjectId => Defs.LegacyDravofenCode;

        protected override int Uninstall(InnoSetupPackage package)
        {
            var result = base.Uninstall(package);

            // A result of 0 schedules a reboot and is returned as is, while -1 skips the reboot.
            // If two packages are found, ScheduleReboot can be called twice.
            if (result != -1)
            {
                _rebootScheduler.ScheduleReboot();
            }

            return result;
        }
    }
}
