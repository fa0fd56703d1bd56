/*
 * Contract that takes already-created initialization tasks and exposes one task for awaiting
 * initialization.
 */
using System.Threading.Tasks;

namespace Foundation.Sdk.Composition.Modularity
{
    public interface IInitializationRoutines
    {
        void RegisterInitializationRoutine(Task initializationTask);
        Task WaitForInitializationAsync();
    }
}
