/*
 * Collects package identities registered during the run and exposes the live set as Packages.
 * Duplicates are dropped by PackageIdentity equality, and enumeration order is not guaranteed.
 */
using System.Collections.Generic;
using Foundation.Installer.Bootstrapper.Metadata;

namespace Foundation.Installer.Bootstrapper
{
    internal class UpgradePackageManager:
        IUpgradePackageProvider,
        IUpgradePackageRegister
    {
        private readonly HashSet<PackageIdentity> _packages = new HashSet<PackageIdentity>();

        public IEnumerable<PackageIdentity> Packages => _packages;

        public void RegisterPackage(PackageIdentity packageIdentity)
        {
            _packages.Add(packageIdentity);
        }
    }
}
