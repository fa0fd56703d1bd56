/*
 * Contract for registering deferred initialization routines as task factories, then running them
 * through InitializeAsync.
 */
using System;
using System.Threading.Tasks;

namespace Foundation.Sdk.Composition.Modularity
{
    public interface IPluginInitializationRoutines
    {
        void RegisterInitializationRoutine(Func<Task> initializationTask);
        Task InitializeAsync();
    }
}
