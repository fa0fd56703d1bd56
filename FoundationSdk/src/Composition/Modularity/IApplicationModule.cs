/*
 * Describes application modules: the info part carries a read-only name and parent, and the full
 * module adds its composition node and typed service lookup.
 */
using Foundation.Composition;

namespace Foundation.Sdk.Composition.Modularity
{
    public interface IApplicationModuleInfo
    {
        string Name { get; }
        /// <summary>
        /// Parent is typed as a full module, so modules can be chained upward through it.
        /// </summary>
        IApplicationModule Parent { get; }
    }

    public interface IApplicationModule : IApplicationModuleInfo
    {
        ICompositionNode CompositionNode { get; }

        TService GetService<TService>() where TService : class;
    }
}
