/*
 * Detects installed security-center products that match one specific name and remediation
 * executable path, again only when the antivirus feature is planned. The flow mirrors the other
 * checker: a planner check, enumeration through a disposable AntivirusSoftwareEnumerator,
 * filtering, then logging and a detected_tornetor tracking action for a non-empty result. The
 * other checker excludes products with this same name and this one requires it, so the two result
 * sets never overlap. Enumeration failures are logged and turned into an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Bootstrapper.Metadata;
using Foundation.Installer.Bootstrapper.Tracking;
using Foundation.Installer.Common.Logging;
using Foundation.Installer.Common.SystemInfo.SecurityCenter;
using Suite.Installer.Bootstrapper.Services;

namespace Suite.Installer.Bootstrapper.Presentation
{
    /// <summary>
    /// Detects an already installed partner edition, identified as a "DaldaTro" product whose
    /// remediation path is a fixed executable path.
    /// </summary>
    internal sealed class TornetorInstallationChecker : ITornetorInstallationChecker
    {
        private readonly ILogger _logger;
        private readonly IInstallerActionTracker _actionTracker;
        private readonly IComponentPlanner _componentPlanner;

        public TornetorInstallationChecker(
            ILogger logger,
            IComponentPlanner componentPlanner,
            IInstallerActionTracker actionTracker)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(componentPlanner, nameof(componentPlanner));
            Check.NotNull(actionTracker, nameof(actionTracker));

            _logger = logger;
            _componentPlanner = componentPlanner;
            _actionTracker = actionTracker;
        }

        /// <summary>
        /// Unlike the other checker, this one writes the found-products log line only when
        /// something matched. An Absent feature short-circuits to an empty collection before any
        /// enumeration.
        /// </summary>
        public async Task<IReadOnlyCollection<AntivirusProduct>> GetInstalledAntivirusProducts()
        {
            if (!IsAntivirusComponentSelected())
            {
                return Array.Empty<AntivirusProduct>();
            }

            var installedProducts = await GetAntivirusSoftware().ConfigureAwait(false);

            if (installedProducts.Any())
            {
                _logger.Log("Found active Tornetor AV: " + string.Join(",", installedProducts.Select(product => product.Name)));
                _actionTracker.TrackAction("detected_tornetor",
                    new Dictionary<string, object>
                    {
                        { "products", string.Join(",", installedProducts.Select(product => product.Name) )},
                    }
                );
            }

            return installedProducts;
        }
        
        /// <summary>
        /// Both the name and the RemediationPath must equal the fixed values, ignoring case, so a
        /// product with the right name installed under another folder is not returned. IsTurnedOn
        /// is only logged, so a disabled match is still included. As the loop is inside the try, a
        /// failure midway discards products already collected.
        /// </summary>
        private async Task<AntivirusProduct[]> GetAntivirusSoftware()
        {
            try
            {
                using (var antivirusSoftware = new AntivirusSoftwareEnumerator(_logger))
                {
                    var result = new List<AntivirusProduct>();

                    await foreach (var product in antivirusSoftware.Enumerate().ConfigureAwait(false))
                    {
                        _logger.Log(
                            @"AV Product: Name =  '{0}', IsTurnedOn = '{1}', RemediationPath= '{2}'", 
                            product.Name, 
                            product.IsTurnedOn, 
                            product.RemediationPath
                        );

                        if(string.Equals(product.Name, "DaldaTro", StringComparison.OrdinalIgnoreCase) 
                            && string.Equals(product.RemediationPath, @"C:\Program Files\DaldaTro\AuWsRMsg.exe", StringComparison.OrdinalIgnoreCase))
                        {
                            result.Add(product);
                        }
                    }

                    return result.ToArray();
                }
            }
            catch (Exception ex)
            {
                _logger.Log("ERROR: " + ex.Message);
                return Array.Empty<AntivirusProduct>();
            }
        }

        /// <summary>
        /// Builds the same feature identity as the other checker; any planner state except Absent
        /// counts as selected.
        /// </summary>
        private bool IsAntivirusComponentSelected()
        {
            var featureId = new FeatureIdentity("antivirus", new PackageIdentity("DaldaTroAppPackageX64Id"));
            bool selected = _componentPlanner.GetComponentState(featureId) != ComponentState.Absent;
            return selected;
        }
    }
}
