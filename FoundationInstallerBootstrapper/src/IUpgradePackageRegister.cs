/*
 * Registers one package identity for upgrade handling.
 */
using Foundation.Installer.Bootstrapper.Metadata;

namespace Foundation.Installer.Bootstrapper;

public interface IUpgradePackageRegister
{
	void RegisterPackage(PackageIdentity packageIdentity);
}
