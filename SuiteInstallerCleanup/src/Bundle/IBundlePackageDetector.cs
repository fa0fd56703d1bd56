using System;
using System.Collections.Generic;

namespace Suite.Installer.Cleanup.Bundle
{
    /// <summary>
    /// Finds the installed bundles of a product by its bundle upgrade code.
    /// </summary>
    public interface IBundlePackageDetector
    {
        bool TryGetBundlePackage(Guid projectId, out IList<BundlePackage> packages);
    }
}
