using System;

namespace Calvotor.Aura.Communicator.Communication;

/// <summary>
/// Loads the on-access driver's communication library from the installation folder; disposing the
/// result unloads it.
/// </summary>
internal interface IDriverCommunicationDllLoader
{
    IDisposable Load();
}
