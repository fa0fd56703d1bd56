/*
 * Uninstalls the one MSI package the detector finds for a subclass's ProjectId, and schedules a
 * reboot when the uninstall reports one is needed. Subclasses supply only ProjectId and Name,
 * which is used in the not-found log. The timeout comes from IMsiServiceFreeDelayProvider and is
 * passed to the uninstaller.
 */
using System;
using System.Globalization;
using System.Linq;
using Foundation.Annotations;
using NLog;
using Foundation.SystemInstallation.Msi;
using Suite.Installer.Cleanup.Msi;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup.Operations
{
    internal abstract class UninstallMsiOperationBase : OperationBase
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IMsiPackageDetector _msiPackageDetector;
        private readonly IMsiUninstaller _msiUninstaller;
        private readonly IRebootScheduler _rebootScheduler;
        private readonly IMsiServiceFreeDelayProvider _msiServiceFreeDelayProvider;

        public UninstallMsiOperationBase(
            IMsiPackageDetector msiPackageDetector,
            IMsiUninstaller msiUninstaller,
            IRebootScheduler rebootScheduler,
            IMsiServiceFreeDelayProvider msiServiceFreeDelayProvider)
        {
            Check.NotNull(msiPackageDetector, nameof(msiPackageDetector));
            Check.NotNull(msiUninstaller, nameof(msiUninstaller));
            Check.NotNull(rebootScheduler, nameof(rebootScheduler));
            Check.NotNull(msiServiceFreeDelayProvider, nameof(msiServiceFreeDelayProvider));

            _msiPackageDetector = msiPackageDetector;
            _msiUninstaller = msiUninstaller;
            _rebootScheduler = rebootScheduler;
            _msiServiceFreeDelayProvider = msiServiceFreeDelayProvider;
        }

        protected abstract string Name { get; }

        protected abstract Guid ProjectId { get; }

        protected override void ExecuteCore()
        {
            if (!_msiPackageDetector.TryGetMsiPackage(ProjectId, out var package))
            {
                Logger.Info(CultureInfo.InvariantCulture, "Msi package {0} not found", Name);
                return;
            }

            // These are the standard Windows Installer switches for no UI and no automatic
            // restart. Any restart is therefore left to IRebootScheduler below.
            var results = _msiUninstaller.UninstallMsi(package, "/quiet /norestart", _msiServiceFreeDelayProvider.Timeout);
            // UninstallMsi returns a sequence of codes, and one 1641 or 3010 anywhere is enough.
            // For {0, 3010}, a reboot is scheduled once, since Any stops at the first match. For
            // {0, 1}, none is scheduled.
            if (results.Any(p =>
                            {
                                const int ERROR_SUCCESS_REBOOT_INITIATED = 1641;
                                const int ERROR_SUCCESS_REBOOT_REQUIRED = 3010;
                                switch (p)
                                {
                                    case ERROR_SUCCESS_REBOOT_INITIATED:
                                    case ERROR_SUCCESS_REBOOT_REQUIRED:
                                        return true;
                                    default:
                                        return false;
                                }
                            }))
            {
                _rebootScheduler.ScheduleReboot();
            }
        }
    }
}
