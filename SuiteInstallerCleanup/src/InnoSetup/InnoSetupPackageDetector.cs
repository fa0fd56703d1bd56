using System;
using System.Collections.Generic;
using Foundation.SystemInstallation;
using Microsoft.Win32;

namespace Suite.Installer.Cleanup.InnoSetup
{
    /// <summary>
    /// Inno Setup registers an installation under Uninstall\{AppId}_is1; every registry view is
    /// looked at.
    /// </summary>
    internal sealed class InnoSetupPackageDetector : IInnoSetupPackageDetector
    {
        public bool TryGetPackage(Guid projectId, out IList<InnoSetupPackage> packages)
        {
            // "B" gives the braced form, and it is upper-cased, so the key reads like
            // {AAAAAAAA-BBBB-CCCC-DDDD-EEEEEEEEEEEE}_is1.
            var keyName = projectId.ToString("B").ToUpperInvariant() + "_is1";
            var found = new List<InnoSetupPackage>();
            SystemInstallationUtils.ExecuteAllViewsRegistryOperation(view =>
            {
                using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
                using var key = baseKey.OpenSubKey(SystemInstallationUtils.RegistryUninstallKeyName + @"\" + keyName);
                if (key != null)
                {
                    // UninstallString may be absent and is then null; the uninstaller returns -1
                    // for it.
                    found.Add(new InnoSetupPackage(projectId, keyName, view, key.GetValue("UninstallString") as string));
                }
            });

            packages = found;
            return found.Count > 0;
        }
    }
}
