/*
 * Finds installed products that any registered detector recognizes, by running every detector
 * against each product the installed-products provider reports and collecting each match.
 */
using Foundation.Annotations;
using Foundation.Common.Products;
using System.Collections.Generic;

namespace Suite.Installer.Bootstrapper.Services.IncompatibleSoftware
{
    internal class IncompatibleSoftwareChecker : IIncompatibleSoftwareChecker
    {
        private readonly IInstalledProductsProvider _installedProductsProvider;

        private readonly IEnumerable<ISoftwareDetector> _softwareDetectors;

        public IncompatibleSoftwareChecker(IInstalledProductsProvider installedProductsProvider, IEnumerable<ISoftwareDetector> softwareDetectors)
        {
            Check.NotNull(installedProductsProvider, nameof(installedProductsProvider));
            Check.NotNull(softwareDetectors, nameof(softwareDetectors));

            _installedProductsProvider = installedProductsProvider;
            _softwareDetectors = softwareDetectors;

        }

        /// <summary>
        /// Results are produced lazily: nothing is enumerated until the caller iterates, and
        /// iterating again queries the provider again. A product matched by several detectors
        /// yields one entry per matching detector.
        /// </summary>
        public IEnumerable<SoftwareInfo> GetInstalledIncompatibleSoftware()
        {
            foreach (var product in _installedProductsProvider.EnumerateInstalledProducts())
            {
                foreach (var detector in _softwareDetectors)
                {
                    if (detector.TryDetectSoftware(product, out var info))
                    {
                        yield return info;
                    }
                }
            }
        }
    }
}
