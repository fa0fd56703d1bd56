/*
 * Pair of awaitable, parameterless calls to enable or disable the updater.
 */
using System.Threading.Tasks;

namespace Calvotor.Aura.Manager.Update.EngineUpdater
{
	internal interface IAuraEngineUpdaterSwitch
	{
		Task EnableAsync();

		Task DisableAsync();
	}
}
