/*
 * Uninstalls each Inno Setup package the detector returns for a subclass's ProjectId by calling
 * IInnoSetupUninstaller. When no package is found, it logs the subclass's Name and stops.
 * Uninstall is virtual so a subclass can react to each package's int result.
 */
using System;
using System.Globalization;
using Foundation.Annotations;
using NLog;
using Suite.Installer.Cleanup.InnoSetup;

namespace Suite.Installer.Cleanup.Operations
{
    internal abstract class UninstallInnoSetupOperationBase : OperationBase
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IInnoSetupPackageDetector _packageDetector;
        private readonly IInnoSetupUninstaller _uninstaller;

        public UninstallInnoSetupOperationBase(IInnoSetupPackageDetector packageDetector, IInnoSetupUninstaller uninstaller)
        {
            Check.NotNull(packageDetector, nameof(packageDetector));
            Check.NotNull(uninstaller, nameof(uninstaller));

            _packageDetector = packageDetector;
            _uninstaller = uninstaller;
        }

        protected abstract string Name { get; }

        protected abstract Guid ProjectId { get; }

        protected override void ExecuteCore()
        {
            // A false return ends the operation with an Info entry only; it is not raised as an
            // error.
            if (!_packageDetector.TryGetPackage(ProjectId, out var packages))
            {
                Logger.Info(CultureInfo.InvariantCulture, "Inno setup packages {0} not found", Name);
                return;
            }

            foreach (var package in packages)
            {
                Uninstall(package);
            }
        }

        /// <summary>
        /// Returns the uninstaller's result unchanged; only overrides make use of it.
        /// </summary>
        protected virtual int Uninstall(InnoSetupPackage package)
        {
            return _uninstaller.UninstallPackage(package);
        }
    }
}
