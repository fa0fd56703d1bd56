/*
 * Uninstalls each bundle package the detector finds for a subclass's ProjectId, one at a time,
 * through IBundleUninstaller. If detection fails, only the subclass's Name is logged at Info level
 * and nothing is uninstalled.
 */
using System;
using System.Globalization;
using Foundation.Annotations;
using NLog;
using Suite.Installer.Cleanup.Bundle;

namespace Suite.Installer.Cleanup.Operations
{
    internal abstract class UninstallBundleOperationBase : OperationBase
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IBundlePackageDetector _bundlePackageDetector;
        private readonly IBundleUninstaller _bundleUninstaller;

        public UninstallBundleOperationBase(IBundlePackageDetector bundlePackageDetector, IBundleUninstaller bundleUninstaller)
        {
            Check.NotNull(bundlePackageDetector, nameof(bundlePackageDetector));
            Check.NotNull(bundleUninstaller, nameof(bundleUninstaller));

            _bundlePackageDetector = bundlePackageDetector;
            _bundleUninstaller = bundleUninstaller;
        }

        protected abstract string Name { get; }

        protected abstract Guid ProjectId { get; }

        protected override void ExecuteCore()
        {
            if (!_bundlePackageDetector.TryGetBundlePackage(ProjectId, out var packages))
            {
                Logger.Info(CultureInfo.InvariantCulture, "Bundle packages {0} not found", Name);
                return;
            }

            // Packages are handled in the order the detector returns them. Acting on each int
            // result is left to overrides of UninstallBundle.
            foreach (var package in packages)
            {
                UninstallBundle(package);
            }
        }

        /// <summary>
        /// Virtual so a subclass can react to the uninstaller's int result, as
        /// UninstallSuiteBundleOperation does to schedule a reboot.
        /// </summary>
        protected virtual int UninstallBundle(BundlePackage bundle)
        {
            return _bundleUninstaller.UninstallBundle(bundle);
        }
    }
}
