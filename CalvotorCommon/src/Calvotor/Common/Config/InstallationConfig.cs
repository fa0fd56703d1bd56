/*
 * Reads the installation directory and the package-list location once, at construction, from the
 * 32-bit view of the local machine registry. The key path joins a registry prefix and the brand
 * name. IsValid is true only when the key exists and both values are non-blank. A missing key, or
 * any exception (which is logged), leaves it false.
 */
using System;
using System.Globalization;
using Calvotor.Common.Communication;
using Foundation.Annotations;
using Microsoft.Win32;
using NLog;

namespace Calvotor.Common.Config
{
    [UsedImplicitly(ImplicitUseExportScope.Any, ImplicitUseTargetFlags.WithMembers)]
    internal sealed class InstallationConfig : IInstallationConfig
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly bool _isValid;

        public InstallationConfig(AppConfig appConfig)
        {
            Check.NotNull(appConfig, nameof(appConfig));

            try
            {
                var uninstallerKeyPath = $@"{Constants.Registry.Prefix}{appConfig.BrandName}";
                // Opening the Registry32 view makes even a 64-bit process read the 32-bit
                // (WOW6432Node) key.
                using var localMachineHive32OnLocalMachineWowView = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                using var uninstallerKey32 = localMachineHive32OnLocalMachineWowView.OpenSubKey(uninstallerKeyPath, RegistryKeyPermissionCheck.ReadSubTree);

                if (uninstallerKey32 != null)
                {
                    // A missing value makes GetValue return null, so ToString throws, and the
                    // catch then leaves the config invalid.
                    InstallationDirectory = uninstallerKey32.GetValue(Constants.Registry.CommonApplicationsDataDirName).ToString();
                    PackageListLocation = uninstallerKey32.GetValue(Constants.Pal.PackageListLocation).ToString();

                    _isValid = !string.IsNullOrWhiteSpace(InstallationDirectory) && !string.IsNullOrWhiteSpace(PackageListLocation);

                    // Returning here skips the final assignment, which would otherwise reset
                    // _isValid to false.
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(CultureInfo.InvariantCulture, "Cannot get data from Installation registry.{0}{1}", Environment.NewLine, ex);
            }

            // Reached when the key does not exist or reading it threw.
            _isValid = false;
        }

        public bool IsValid => _isValid;

        public string InstallationDirectory { get; }

        public string PackageListLocation { get; }
    }
}
