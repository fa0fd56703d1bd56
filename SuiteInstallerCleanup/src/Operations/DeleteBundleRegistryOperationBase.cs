using System;
using System.Collections.Generic;
using System.Globalization;

using Foundation.Annotations;
using Foundation.SystemInstallation.Executor;
using Microsoft.Win32;
using NLog;
using Suite.Installer.Cleanup.Bundle;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Removes a bundle's uninstall entry and its dependency records for every bundle registered
    /// for ProjectId.
    /// </summary>
    internal abstract class DeleteBundleRegistryOperationBase : OperationBase
    {        
        protected abstract Guid ProjectId { get; }

        #region Fields

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IBundlePackageDetector _bundlePackageDetector;
        private readonly ISystemChangesExecutor _systemChangesExecutor;

        #endregion

        #region Constructors and destructors

        public DeleteBundleRegistryOperationBase(IBundlePackageDetector bundlePackageDetector, ISystemChangesExecutor systemChangesExecutor)
        {
            Check.NotNull(bundlePackageDetector, nameof(bundlePackageDetector));
            Check.NotNull(systemChangesExecutor, nameof(systemChangesExecutor));

            _bundlePackageDetector = bundlePackageDetector;
            _systemChangesExecutor = systemChangesExecutor;
        }

        #endregion

        /// <summary>
        /// Each bundle is handled in the registry view it was registered in, so 32- and 64-bit
        /// registrations are both reached.
        /// </summary>
        protected override void ExecuteCore()
        {
            if (!_bundlePackageDetector.TryGetBundlePackage(ProjectId, out IList<BundlePackage> bundles))
            {
                Logger.Info("Bundle {0} not found", ProjectId);
                return;
            }

            foreach (BundlePackage package in bundles)
            {
                // https://learn.microsoft.com/en-us/windows/win32/msi/bundle-registration-requirements
                using (var localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, package.RegistryView))
                using (var uninstallKey = localMachineKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", writable: true))
                {
                    Logger.Info("Deleting uninstall registry entry for bundle {0} (Key: {1})", package.ProjectCode, package.RegistryKey);

                    // A missing uninstall subkey is not an error, so repeated runs do not fail
                    // here.
                    _systemChangesExecutor.Execute(() => uninstallKey.DeleteSubKeyTree(package.RegistryKey, throwOnMissingSubKey: false));

                    using (var installKey = localMachineKey.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies", writable: true))
                    {
                        // Every dependency provider is visited because the bundle may be recorded
                        // as a dependent under any of them.
                        var subKeys = installKey.GetSubKeyNames();
                        foreach (var subKey in subKeys)
                        {
                            // Keys compare case-insensitively, matching how the registry treats
                            // names.
                            if (subKey.Equals(package.RegistryKey, StringComparison.OrdinalIgnoreCase))
                            {
                                // Delete the product dependencies root
                                // HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Installer\Dependencies\{BUNDLE}
                                Logger.Info("Deleting dependencies root for bundle {0} (Key: {1})", package.ProjectCode, package.RegistryKey);
                                _systemChangesExecutor.Execute(() => installKey.DeleteSubKeyTree(subKey, throwOnMissingSubKey: false));
                            }
                            else
                            {
                                // Remove bundle registration under other applications/packages
                                // HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Installer\Dependencies\{MAIN-APP}\Dependents\{BUNDLE}
                                using (var key = installKey.OpenSubKey(subKey + @"\Dependents", true))
                                {
                                    // A provider without a Dependents key is logged and skipped;
                                    // the other providers are still processed.
                                    if (key == null)
                                    {
                                        Logger.Error(CultureInfo.InvariantCulture, "Dependents key not found for {0}", subKey);
                                        continue;
                                    }

                                    var dependentNames = key.GetSubKeyNames();
                                    foreach (var dependent in dependentNames)
                                    {
                                        if (dependent.Equals(package.RegistryKey, StringComparison.OrdinalIgnoreCase))
                                        {
                                            Logger.Info("Removing dependents to bundle {0} (Key: {1}) for product {2}", package.ProjectCode, package.RegistryKey, subKey);
                                            _systemChangesExecutor.Execute(() => key.DeleteSubKeyTree(dependent, throwOnMissingSubKey: false));
                                            // A bundle appears at most once under one provider, so
                                            // the scan stops after the first match.
                                            break;
                                        }
                                    } 
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
