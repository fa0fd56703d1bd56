/*
 * Extends IEngineManager with parameterless Initialize and Uninitialize calls that only code
 * inside this assembly can see.
 */
using Calvotor.Abstractions.Engine;

namespace Calvotor.Aura.Manager.Engine
{
	internal interface IEngineManagerInternal : IEngineManager
	{
		void Initialize();

		void Uninitialize();
	}
}
