using System;

namespace Calvotor.Aura.Communicator.Communication;

/// <summary>
/// Loads the engine's live update library from the installation folder; disposing the result
/// unloads it.
/// </summary>
internal interface ILiveUpdateDllLoader
{
    IDisposable Load();
}
