/*
 * Reports which products from a fixed list look installed and active on this machine, as display
 * names. A TCP listener on the launcher port gates everything: without one the result is empty.
 * Otherwise each list key must pass two checks in order, a Windows service in the Running state
 * and then a folder named after the key under the user's local application data, and the keys that
 * pass are mapped to display names in list order. Every probe logs and swallows its own failures
 * and treats them as absent.
 */
using System;
using System.Linq;
using System.IO;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Installer.Common.Logging;

namespace Suite.Installer.Bootstrapper.Services
{
    internal sealed class BrinotiaProductsInstalledChecker : IBrinotiaProductsInstalledChecker
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Only whether some local TCP listener uses this port is checked; the process that owns it
        /// is never inspected.
        /// </summary>
        private const int BrinotiaLauncherPort = 9996;
        
        /// <summary>
        /// Each key is also the folder name searched for and the input to both switch methods
        /// below, so a new key needs a case in each switch or the query throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static readonly string[] BrinotiaProducts = 
        {
            "Aura",
            "DRAVOFEN",
            "IdentityGuard",
            "Intrusta",
            "UltraAV"
        };

        public BrinotiaProductsInstalledChecker(ILogger logger)
        {
            _logger = Check.NotNull(logger, nameof(logger));
        }

        public IReadOnlyCollection<string> GetInstalledBrinotiaProducts()
        {
            if (!IsPortListening(BrinotiaLauncherPort))
                return Array.Empty<string>();

            // The filters run lazily per key, so the path check is skipped for keys whose service
            // isn't running; ToArray fixes the result, e.g. two passing keys give a two-element
            // array.
            return BrinotiaProducts
                .Where(IsProductServiceRunning)
                .Where(DoesInstallationPathExist)
                .Select(GetName)
                .ToArray();
        }

        private static string GetName(string product)
        {
            switch (product)
            {
                case "Aura":
                    return "Aura Antivirus";
                case "DRAVOFEN":
                    return "DRAVOFEN Antivirus";
                case "IdentityGuard":
                    return "Identity Guard Device Secure";
                case "Intrusta":
                    return "Intrusta";
                case "UltraAV":
                    return "Ultra AV";
            }

            throw new ArgumentOutOfRangeException(nameof(product), product, "Unexpected product.");
        }

        private static string GetServiceName(string product)
        {
            switch (product)
            {
                case "Aura":
                    return "AuraAntivirusService";
                case "DRAVOFEN":
                    return "DravofenAntivirusService";
                case "IdentityGuard":
                    return "IdentityGuardService";
                case "Intrusta":
                    return "IntrustaService";
                case "UltraAV":
                    return "UltraAVService";
            }

            throw new ArgumentOutOfRangeException(nameof(product), product, "Unexpected product.");
        }

        private bool IsPortListening(int port)
        {
            try
            {
                // A listener on any local address counts, as long as its port matches.
                return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(x => x.Port == port);
            }
            catch (Exception e)
            {
                _logger.Log("{0}: Failed to check whether port {1} is listening:{2}", nameof(IsPortListening), port, e);
                return false;
            }
        }

        private bool IsProductServiceRunning(string product)
        {
            var serviceName = GetServiceName(product);

            using (var serviceController = new ServiceController(serviceName))
            {
                try
                {
                    // A service that doesn't exist makes Status throw InvalidOperationException,
                    // which is treated as not running without logging; other errors are logged
                    // first.
                    return serviceController.Status == ServiceControllerStatus.Running;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
                catch (Exception e)
                {
                    _logger.Log("{0}: Failed to check whether service {1} is running:{2}",
                        nameof(IsProductServiceRunning), serviceName, e);
                    return false;
                }
            }
        }

        private bool DoesInstallationPathExist(string product)
        {
            try
            {
                // The raw list key, not its display name, is the folder name looked for under
                // LocalApplicationData.
                var installationPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    product);

                return Directory.Exists(installationPath);
            }
            catch (Exception e)
            {
                _logger.Log("{0}: Failed to check whether installation path for product {1} exists:{2}",
                    nameof(DoesInstallationPathExist), product, e);
                return false;
            }
        }
    }
}
