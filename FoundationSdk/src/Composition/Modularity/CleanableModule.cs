using Microsoft.Extensions.Logging;

using Foundation.Composition;
using Foundation.Composition.Lifetimes;

namespace Foundation.Sdk.Composition.Modularity
{
    /// <summary>
    /// Represents a module that is loadable and cleanable.
    /// </summary>
    /// <typeparam name="TRoot">The program's entry type.</typeparam>
    public abstract class CleanableModule<TRoot> : LoadableModule<TRoot> where TRoot : class, ICleanableComponent
    {
        /// <summary>
        /// Provides a base constructor that must be used by derived types.
        /// </summary>
        /// <param name="logger">A non-null logger that is used to log operations.</param>
        /// <param name="parent">The parent module.</param>
        /// <param name="behaviors">The behaviors derived types want to add to the module.</param>
        protected CleanableModule(ILogger<CleanableModule<TRoot>> logger, IApplicationModule parent, params IModuleBehavior[] behaviors) : base(logger, parent, behaviors)
        {

        }

        /// <summary>
        /// Cleanup lifetimes share the global task queue, so the registry must already hold an
        /// IGlobalTaskQueue.
        /// </summary>
        protected override ILifetimeStrategy<TRoot> CreateLifetimeStrategy(IServiceRegistry serviceRegistry)
        {
            return new CleanupLifetimeStrategy<TRoot>(serviceRegistry.GetInstance<IGlobalTaskQueue>());
        }
    }
}
