using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.SystemInstallation;
using Microsoft.Win32;
using NLog;

namespace Suite.Installer.Cleanup.Bundle
{
    /// <summary>
    /// Looks in the Uninstall list of every registry view for bundles whose BundleUpgradeCode
    /// holds the product's upgrade code.
    /// </summary>
    internal sealed class BundlePackageDetector : IBundlePackageDetector
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Adds one package for each matching Uninstall entry in each view, so one bundle can
        /// appear more than once. packages is never null; it is empty when nothing matched.
        /// </summary>
        public bool TryGetBundlePackage(Guid projectId, out IList<BundlePackage> packages)
        {
            var found = new List<BundlePackage>();
            SystemInstallationUtils.ExecuteAllViewsRegistryOperation(view =>
            {
                using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
                using var uninstallKey = baseKey.OpenSubKey(SystemInstallationUtils.RegistryUninstallKeyName);
                // A view without an Uninstall key is skipped rather than treated as an error.
                if (uninstallKey is null)
                {
                    return;
                }

                foreach (var keyName in uninstallKey.GetSubKeyNames())
                {
                    // If the entry cannot be opened, key is null and yields no codes, so it is
                    // never matched.
                    using var key = uninstallKey.OpenSubKey(keyName);
                    // The value is a multi-string; older bundles wrote a single string.
                    var upgradeCodes = key?.GetValue("BundleUpgradeCode") switch
                    {
                        string[] codes => codes,
                        string code => new[] { code },
                        _ => Array.Empty<string>(),
                    };

                    // Values that are not GUIDs are ignored. GUIDs are compared by value, so
                    // letter case and braces in the stored text do not matter.
                    if (upgradeCodes.Any(code => Guid.TryParse(code, out var guid) && guid == projectId))
                    {
                        // BundleCachePath may be missing or not a string. PackageCachePath is then
                        // null and the uninstaller returns -1.
                        var package = new BundlePackage(projectId, keyName, view, key.GetValue("BundleCachePath") as string);
                        Logger.Debug("Bundle package detected: {0}", package);
                        found.Add(package);
                    }
                }
            });

            packages = found;
            return found.Count > 0;
        }
    }
}
