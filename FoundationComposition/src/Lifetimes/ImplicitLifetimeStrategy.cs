/*
 * Lifetime strategy that accepts unload registrations and discards them, so no unload action is
 * kept or run.
 */
using System;
using System.Threading.Tasks;

namespace Foundation.Composition.Lifetimes
{
    sealed class ImplicitLifetimeStrategy<TService>
        : ILifetimeStrategy<TService>
        where TService: class
    {
        public void RegisterUnloadAction(TService service, Func<Task> unloadActionFunc)
        {
        }
    }
}
