/*
 * Adds parameterless Initialize and Uninitialize calls to IOnAccessEngineManager for use only
 * inside this assembly.
 */
using Calvotor.Abstractions.Engine;

namespace Calvotor.Aura.Manager.Engine
{
	internal interface IOnAccessEngineManagerInternal : IOnAccessEngineManager
	{
		void Initialize();

		void Uninitialize();
	}
}
