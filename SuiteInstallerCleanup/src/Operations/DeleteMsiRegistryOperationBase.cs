/*
 * Removes the registry traces Windows Installer keeps for one MSI package, found by a project GUID
 * that a subclass supplies. ExecuteCore runs three passes in order: Uninstall entries matching the
 * dependency product codes in each registry view, then the Classes\Installer keys for upgrade
 * code, products, features and dependencies, then the CurrentVersion\Installer upgrade code and
 * S-1-5-18 products keys. Every pass enumerates subkey names, keeps those that parse as GUIDs
 * present in the matching code list, and deletes each match through the system-changes executor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Foundation.Annotations;
using Foundation.SystemInstallation;
using Foundation.SystemInstallation.Executor;
using Foundation.SystemInstallation.Msi;
using Microsoft.Win32;
using NLog;

namespace Suite.Installer.Cleanup.Operations;

internal abstract class DeleteMsiRegistryOperationBase : OperationBase
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    private readonly IMsiPackageDetector _msiPackageDetector;
    private readonly ISystemChangesExecutor _systemChangesExecutor;

    /// <summary>
    /// Name only labels the not-found log message.
    /// </summary>
    protected abstract String Name { get; }
    
    protected abstract Guid ProjectId { get; }

    protected DeleteMsiRegistryOperationBase(IMsiPackageDetector msiPackageDetector, ISystemChangesExecutor systemChangesExecutor)
    {
        Check.NotNull(msiPackageDetector, nameof(msiPackageDetector));
        Check.NotNull(systemChangesExecutor, nameof(systemChangesExecutor));

        _msiPackageDetector = msiPackageDetector;
        _systemChangesExecutor = systemChangesExecutor;
    }

    protected override void ExecuteCore()
    {
        // When the package is not detected, the operation logs and returns, and none of the three
        // passes runs.
        if (!_msiPackageDetector.TryGetMsiPackage(ProjectId, out MsiPackage package))
        {
            Logger.Info(CultureInfo.InvariantCulture, "Msi package {0} not found", Name);
            return;
        }

        DeleteEntryFromUninstall(package);
        DeleteEntryFromInstaller(package);
        DeleteEntryFromCurrentVersionInstaller(package);
    }

    private void DeleteEntryFromUninstall(MsiPackage package)
    {
        // Have to manually scan all Uninstall keys to not miss anything.
        if (package.DependencyInstallationProductCode.Count <= 0) return;
        
        // The helper invokes the lambda with a registry view, and each call opens that view's own
        // LocalMachine Uninstall key.
        SystemInstallationUtils.ExecuteAllViewsRegistryOperation(view =>
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            using (var uninstallKey =
                   baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", true))
            {
                foreach (String keyName in uninstallKey.GetSubKeyNames())
                {
                    // Names that are not GUIDs are skipped. Guid.TryParse accepts the braced form,
                    // so a key named {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx} matches when that code
                    // is in the list.
                    if (!Guid.TryParse(keyName, out Guid guid) || !package.DependencyInstallationProductCode.Contains(guid)) continue;
                    
                    Logger.Info("Deleting uninstall registry entry for msi package {0}", package.ProjectCode);
                        
                    _systemChangesExecutor.Execute(() =>
                    {
                        uninstallKey.DeleteSubKeyTree(keyName, false);
                    });
                }
            }
        });
    }

    private void DeleteEntryFromInstaller(MsiPackage package)
    {
        // The single upgrade code is wrapped in a one-element array so it goes through the same
        // matcher as the product code lists.
        DeleteEntryFromInstallerKey(@"SOFTWARE\Classes\Installer\UpgradeCodes", new[] { package.InstallationUpgradeCode });
        DeleteEntryFromInstallerKey(@"SOFTWARE\Classes\Installer\Products", package.InstallationProductCode);
        DeleteEntryFromInstallerKey(@"SOFTWARE\Classes\Installer\Features", package.InstallationProductCode);
        DeleteEntryFromInstallerKey(@"SOFTWARE\Classes\Installer\Dependencies", package.DependencyInstallationProductCode);
    }

    private void DeleteEntryFromCurrentVersionInstaller(MsiPackage package)
    {
        DeleteEntryFromInstallerKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes", new[] { package.InstallationUpgradeCode });
        DeleteEntryFromInstallerKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products", package.InstallationProductCode);
    }

    private void DeleteEntryFromInstallerKey(String keyPath, IEnumerable<Guid> matchCodes)
    {
        // An empty code list returns before any key is opened.
        if (!matchCodes.Any()) return;
        
        using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
        using (var key = baseKey.OpenSubKey(keyPath, true))
        {
            // GetSubKeyNames returns an array snapshot, so deleting matches inside this loop does
            // not disturb the iteration.
            foreach (String keyName in key.GetSubKeyNames())
            {
                if (!Guid.TryParse(keyName, out Guid guid) || !matchCodes.Contains(guid)) continue;
                
                Logger.Debug(CultureInfo.InvariantCulture, "Deleting {0} from {1}", keyName, keyPath);
                        
                _systemChangesExecutor.Execute(() =>
                {
                    key.DeleteSubKeyTree(keyName, false);
                });
            }
        }
    }
}
