/*
 * Gives callers a single read-only integer Version with no setter.
 */
namespace Calvotor.Aura.Manager.Engine
{
	internal interface IEngineContractProvider
	{
		int Version { get; }
	}
}
