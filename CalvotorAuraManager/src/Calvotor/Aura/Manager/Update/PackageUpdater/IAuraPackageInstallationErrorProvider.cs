/*
 * Exposes only a getter for the InstallationFailed flag, so callers can read it but not change it.
 */
namespace Calvotor.Aura.Manager.Update.PackageUpdater
{
	internal interface IAuraPackageInstallationErrorProvider
	{
		bool InstallationFailed { get; }
	}
}
