/*
 * Reports which active third-party antivirus products are installed, but only when the antivirus
 * feature is planned for installation. GetInstalledAntivirusProducts first asks the component
 * planner about that feature. It then enumerates security-center products through a disposable
 * AntivirusSoftwareEnumerator, filters them, logs the result and sends a tracking action when
 * anything is found. Any failure during enumeration is logged and reported as an empty result, so
 * callers cannot tell an error from a system with no matching products.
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
    internal sealed class AnotherAntivirusInstalledChecker : IAnotherAntivirusInstalledChecker
    {
        private readonly ILogger _logger;
        private readonly IInstallerActionTracker _actionTracker;
        private readonly IComponentPlanner _componentPlanner;

        public AnotherAntivirusInstalledChecker(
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
        /// Returns an empty collection without enumerating when the feature is Absent. The log line
        /// is written even for an empty list, while the detected_av action is tracked only for a
        /// non-empty one, with names joined by commas: products A and B give "A,B".
        /// </summary>
        public async Task<IReadOnlyCollection<AntivirusProduct>> GetInstalledAntivirusProducts()
        {
            if (!IsAntivirusComponentSelected())
            {
                return Array.Empty<AntivirusProduct>();
            }

            var installedProducts = await GetAntivirusSoftware().ConfigureAwait(false);

            _logger.Log("Found active AV: "+string.Join(",", installedProducts.Select(product => product.Name)));

            if (installedProducts.Any())
            {
                _actionTracker.TrackAction("detected_av",
                    new Dictionary<string, object>
                    {
                        { "products", string.Join(",", installedProducts.Select(product => product.Name) )},
                    }
                );
            }

            return installedProducts;
        }
        

        /// <summary>
        /// Keeps a product only if all of these hold: it is turned on, its Id differs from
        /// WindowsDefenderGuid, its name is not exactly the hard-coded name string (ignoring case),
        /// and its name contains neither Defender string. An active "Microsoft Defender Antivirus"
        /// is dropped by the substring test, and a disabled product is dropped whatever its name.
        /// Because the whole loop sits inside the try, a failure midway discards products already
        /// collected.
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
                        _logger.Log(@"AV Product: Name =  '{0}', IsTurnedOn = '{1}'", product.Name, product.IsTurnedOn);

                        if (product.IsTurnedOn
                            && product.Id != WindowsDefenderGuid
                            && !string.Equals(product.Name, "DaldaTro", StringComparison.OrdinalIgnoreCase)
                            && !WindowsDefenderNames.Any(name => product.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) != -1)
                        )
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
        /// Counts the feature as selected for every planner state except Absent.
        /// </summary>
        private bool IsAntivirusComponentSelected()
        {
            var featureId = new FeatureIdentity("antivirus", new PackageIdentity("DaldaTroAppPackageX64Id"));
            bool selected = _componentPlanner.GetComponentState(featureId) != ComponentState.Absent;

            return selected;
        }

#pragma warning disable S3011

        private static readonly Guid WindowsDefenderGuid = Guid.Parse("d68ddc3a-831f-4fae-9e44-da132c1acf46");
        private static readonly string[] WindowsDefenderNames = new[] { "Windows Defender", "Microsoft Defender" };

#pragma warning restore S3011

    }
}
