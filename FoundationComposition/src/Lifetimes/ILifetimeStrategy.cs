/*
 * Lets code attach an asynchronous unload action to a service instance; the contravariant
 * parameter means a strategy written for a base type also serves derived types.
 */
using System;
using System.Threading.Tasks;

using Foundation.Composition.Internal;

namespace Foundation.Composition.Lifetimes
{
    public interface ILifetimeStrategy<in TService> where TService : class
    {
        void RegisterUnloadAction(TService service, Func<Task> unloadActionFunc);
    }
}
