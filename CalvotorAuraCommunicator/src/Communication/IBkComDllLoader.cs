using System;

namespace Calvotor.Aura.Communicator.Communication;

/// <summary>
/// Loads the engine's scanner library from the installation folder; disposing the result unloads
/// it.
/// </summary>
internal interface IBkComDllLoader
{
    IDisposable Load();
}
