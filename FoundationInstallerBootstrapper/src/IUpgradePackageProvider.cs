/*
 * Lists the package identities that are used for upgrade.
 */
using System.Collections.Generic;
using Foundation.Installer.Bootstrapper.Metadata;

namespace Foundation.Installer.Bootstrapper;

public interface IUpgradePackageProvider
{
	IEnumerable<PackageIdentity> Packages { get; }
}
