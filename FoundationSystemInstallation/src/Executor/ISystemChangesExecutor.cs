using System;

namespace Foundation.SystemInstallation.Executor
{
    /// <summary>
    /// Runs every action that changes the system (registry, files, services, processes), so a
    /// decorator can log, skip or guard such changes in one place.
    /// </summary>
    public interface ISystemChangesExecutor
    {
        void Execute(Action action);
    }
}
