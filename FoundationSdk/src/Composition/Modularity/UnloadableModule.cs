/*
 * Makes a loadable module unloadable on demand: it creates one explicit lifetime strategy at
 * construction, gives the base class that same instance, and forwards UnloadAsync to it.
 */
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Foundation.Composition;
using Foundation.Composition.Lifetimes;

namespace Foundation.Sdk.Composition.Modularity
{
    public abstract class UnloadableModule<TRoot> : LoadableModule<TRoot>, IUnloadableApplicationModule<TRoot>
        where TRoot : class
    {
        private readonly ExplicitLifetimeStrategy<TRoot> lifetimeStrategy;

        protected UnloadableModule(ILogger<UnloadableModule<TRoot>> logger, IApplicationModule parent, params IModuleBehavior[] behaviors)
            : base(logger, parent, behaviors)
        {
            lifetimeStrategy = new ExplicitLifetimeStrategy<TRoot>();
        }

        public Task UnloadAsync()
        {
            return lifetimeStrategy.UnloadAsync();
        }

        protected override ILifetimeStrategy<TRoot> CreateLifetimeStrategy(IServiceRegistry serviceRegistry)
        {
            // Returning the stored instance, not a new one, ensures UnloadAsync acts on the very
            // strategy the base module uses.
            return lifetimeStrategy;
        }
    }
}
