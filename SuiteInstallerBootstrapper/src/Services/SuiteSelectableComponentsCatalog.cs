/*
 * Classifies component metadata for the suite: one predicate picks the driver and engine packages
 * or the "antivirus" feature of the app package, and the other picks the "vpn" feature of the same
 * package.
 */
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper.Components;
using Foundation.Installer.Bootstrapper.Metadata;

namespace Suite.Installer.Bootstrapper.Services
{
    internal sealed class SuiteSelectableComponentsCatalog : ISelectableComponentsCatalog
    {
        public IReadOnlyCollection<ISelectableComponent> Components { get; }

        private static bool IsAvComponent(IComponentMetadata componentMetadata)
        {
            if (componentMetadata is IPackageMetadata package)
                return package.Id == new PackageIdentity("SuiteAvDriversX64Id")
                       || package.Id == new PackageIdentity("SuiteAvEngineX64Id");

            // Metadata that isn't a package matches only as a feature whose id and owning package
            // both match.
            return componentMetadata is IFeatureMetadata feature
                   && feature.Id == new FeatureIdentity("antivirus", new PackageIdentity("UltraAvAppPackageId"));
        }

        private static bool IsVpnComponent(IComponentMetadata componentMetadata)
        {
            return componentMetadata is IFeatureMetadata feature
                   && feature.Id == new FeatureIdentity("vpn", new PackageIdentity("UltraAvAppPackageId"));
        }
    }
}
