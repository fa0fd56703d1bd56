/*
 * Two-valued driver state whose first member, NotInstalled, is zero, so an unset value reads as
 * not installed.
 */
namespace Calvotor.Aura.Manager.State
{
	internal enum DriverInstallationState
	{
		NotInstalled,
		Installed
	}
}
