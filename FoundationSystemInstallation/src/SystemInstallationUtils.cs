/*
 * Holds registry key paths for installer data and runs a registry operation once for each registry
 * view the operating system offers.
 */
using Foundation.Annotations;
using Foundation.Common;
using Microsoft.Win32;
using System;

namespace Foundation.SystemInstallation
{
    public static class SystemInstallationUtils
    {
        public const string RegistryInstallerKeyName = @"SOFTWARE\Classes\Installer";
        public const string RegistryCurrentVersionInstallerKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer";
        public const string RegistryUninstallKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// On a 64-bit OS the 32-bit view comes before the 64-bit one; otherwise the single element
        /// is default(RegistryView), which is RegistryView.Default.
        /// </summary>
        private static readonly RegistryView[] RegistryViews = System.Environment.Is64BitOperatingSystem
            ? new[] { RegistryView.Registry32, RegistryView.Registry64 }
            : new RegistryView[1];

        /// <summary>
        /// On 64-bit systems the action runs twice, with Registry32 and then Registry64; otherwise
        /// it runs once with Default.
        /// </summary>
        public static void ExecuteAllViewsRegistryOperation(Action<RegistryView> action)
        {
            Check.NotNull(action, nameof(action));
            foreach (var registries in RegistryViews)
            {
                action(registries);
            }
        }

        public static System.Guid RevertGuid(System.Guid uuid) => MsiHelper.RevertGuid(uuid);
    }
}
