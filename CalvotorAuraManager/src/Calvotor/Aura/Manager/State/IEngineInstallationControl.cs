/*
 * Offers one parameterless, void UpdateInstallationState call; its outcome has to be read through
 * other members.
 */
namespace Calvotor.Aura.Manager.State
{
	internal interface IEngineInstallationControl
	{
		void UpdateInstallationState();
	}
}
