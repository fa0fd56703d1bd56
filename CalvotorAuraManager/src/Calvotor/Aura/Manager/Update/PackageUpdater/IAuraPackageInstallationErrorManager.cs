/*
 * Exposes an InstallationFailed flag that callers can both read and set.
 */
namespace Calvotor.Aura.Manager.Update.PackageUpdater
{
	internal interface IAuraPackageInstallationErrorManager
	{
		bool InstallationFailed { get; set; }
	}
}
