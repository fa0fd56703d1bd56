/*
 * Removes what the legacy Dravofen install left behind: the install folder named in each detected
 * InnoSetup package's Uninstall entry, its autostart value in the current user's Run key, and two
 * shortcut files. Every path goes through the base RemovePath, so a path that cannot be deleted
 * now is queued for removal at startup and a reboot is requested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using Foundation.Annotations;
using Microsoft.Win32;
using Suite.Installer.Cleanup.FileSystem;
using Suite.Installer.Cleanup.InnoSetup;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup.Operations;

internal sealed class DeleteLegacyFilesOperation : DeletePathOperationBase
{
    private readonly IInnoSetupPackageDetector _packageDetector;

    public DeleteLegacyFilesOperation(IPathRemover pathRemover, IPathRemoveOnStartupScheduler removeScheduler, IRebootScheduler rebootScheduler, IInnoSetupPackageDetector packageDetector) : base(pathRemover, removeScheduler, rebootScheduler)
    {
        Check.NotNull(packageDetector, nameof(packageDetector));

        _packageDetector = packageDetector;
    }

    protected override void ExecuteCore()
    {
        if (_packageDetector.TryGetPackage(Identity.Defs.LegacyDravofenCode, out IList<InnoSetupPackage> packageInfos))
        {
            foreach (var package in packageInfos)
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, package.RegistryView))
                {
                    using (var uninstallKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                    {
                        // The package's own Uninstall subkey may already be gone, and a null key
                        // is simply skipped.
                        using (var key = uninstallKey.OpenSubKey(package.RegistryKey))
                        {
                            // Only a string InstallLocation is used; a missing value or one of
                            // another type leaves no folder to remove.
                            if (key != null
                                && key.GetValue("InstallLocation") is String installLocation)
                            {
                                RemovePath(installLocation);
                            }
                        }
                    }
                }
            }
        }
        
        // Remove DRAVOFEN from autostart
        using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
        using (var runKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
        {
            // Passing false ignores an absent value instead of throwing.
            runKey.DeleteValue("IdentityGuard", false);
        }
        
        // Remove DRAVOFEN icons
        RemovePath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Identity Guard.lnk"));
        // StartMenu resolves to the user's Start Menu folder, so the shortcut is looked for in its
        // Programs subfolder.
        RemovePath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs", "Identity Guard.lnk"));
    }
}
