using System;

namespace Suite.Installer.Cleanup.TelmeTo
{
    /// <summary>
    /// Loads the engine's check library; disposing what it gives unloads it.
    /// </summary>
    public interface ICheckDllLoader
    {
        bool TryLoad(out IDisposable library);
    }
}
