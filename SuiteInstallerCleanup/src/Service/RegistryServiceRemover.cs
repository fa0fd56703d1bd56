/*
 * Deletes a service's registry key under HKLM\SYSTEM\ControlSet001\Services, passing the deletion
 * to ISystemChangesExecutor. DeleteService returns true when a subkey with that name exists and
 * the deletion was handed to the executor. It returns false when no such subkey exists.
 */
using Foundation.Annotations;
using Foundation.SystemInstallation.Executor;
using Microsoft.Win32;
using NLog;
using System;
using System.Linq;
using System.Globalization;

namespace Suite.Installer.Cleanup.Service
{
    internal sealed class RegistryServiceRemover : IRegistryServiceRemover
    {
        private readonly ISystemChangesExecutor _systemChangesExecutor;

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public RegistryServiceRemover(ISystemChangesExecutor systemChangesExecutor)
        {
            Check.NotNull(systemChangesExecutor, nameof(systemChangesExecutor));
            _systemChangesExecutor = systemChangesExecutor;
        }

        public bool DeleteService(string serviceName)
        {
            using (RegistryKey local = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
            {
                // Opened writable because DeleteSubKeyTree needs write access.
                using (RegistryKey servicesKey = local.OpenSubKey(@"SYSTEM\ControlSet001\Services", true))
                {
                    // Contains compares exact, case-sensitive strings, so "ultraav.service" does
                    // not match "UltraAV.Service".
                    if (servicesKey.GetSubKeyNames().Contains(serviceName))
                    {
                        Logger.Info(CultureInfo.InvariantCulture,"Removing service {0}", serviceName);
                        // With false as the second argument, no exception is thrown if the key is
                        // already gone when the delete runs.
                        _systemChangesExecutor.Execute(() => servicesKey.DeleteSubKeyTree(serviceName, false));
                        return true;
                    }

                    Logger.Info(CultureInfo.InvariantCulture,"Service {0} not found", serviceName);
                }                
            }

            return false;
        }
    }
}
