/*
 * Contract for registering invalidation routines as task factories and running them through
 * InvalidateAsync.
 */
using System;
using System.Threading.Tasks;

namespace Foundation.Sdk.Composition.Modularity
{
    public interface IChannelInvalidationRoutines
    {
        void RegisterInvalidationRoutine(Func<Task> initializationTask);
        Task InvalidateAsync();
    }
}
