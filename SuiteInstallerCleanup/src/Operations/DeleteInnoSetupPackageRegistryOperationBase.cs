/*
 * Removes the Windows Uninstall registry entries of every InnoSetup package the detector reports
 * for a project GUID chosen by a subclass. The detector returns one record per detected copy, each
 * carrying the registry view and the subkey name to delete, and each deletion runs through the
 * shared system-changes executor.
 */
using System;
using Foundation.Annotations;
using Foundation.SystemInstallation.Executor;
using Microsoft.Win32;
using NLog;
using Suite.Installer.Cleanup.InnoSetup;

namespace Suite.Installer.Cleanup.Operations;

internal abstract class DeleteInnoSetupPackageRegistryOperationBase : OperationBase
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    
    private readonly IInnoSetupPackageDetector _packageDetector;
    private readonly ISystemChangesExecutor _systemChangesExecutor;

    /// <summary>
    /// Project GUID passed to the detector; each concrete subclass supplies a fixed value.
    /// </summary>
    protected abstract Guid ProjectId { get; }

    public DeleteInnoSetupPackageRegistryOperationBase(IInnoSetupPackageDetector packageDetector, ISystemChangesExecutor systemChangesExecutor)
    {
        Check.NotNull(packageDetector, nameof(packageDetector));
        Check.NotNull(systemChangesExecutor, nameof(systemChangesExecutor));
        
        _packageDetector = packageDetector;
        _systemChangesExecutor = systemChangesExecutor;
    }

    protected override void ExecuteCore()
    {
        // A false result means nothing was detected, so the operation only logs and leaves the
        // registry untouched.
        if (!_packageDetector.TryGetPackage(ProjectId, out var packageInfos))
        {
            Logger.Info("Inno setup package {0} not found", ProjectId);
            return;
        }

        foreach (var package in packageInfos)
        {
            // Each package is opened in its own recorded registry view, so packages found in
            // different views are each reached in the right one.
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, package.RegistryView))
            {
                using (var uninstallKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", true))
                {
                    Logger.Info("Deleting uninstall registry entry for package {0} (Key: {1})", package.ProjectCode, package.RegistryKey);
                    
                    _systemChangesExecutor.Execute(() =>
                    {
                        // Passing false makes an already missing subkey a no-op instead of an
                        // exception.
                        uninstallKey.DeleteSubKeyTree(package.RegistryKey, false);
                    });
                }
            }
        }
    }
}
