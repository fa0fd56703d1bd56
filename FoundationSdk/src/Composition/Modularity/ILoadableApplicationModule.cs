/*
 * Layers module contracts: a loadable module reports IsLoaded, the generic form loads
 * asynchronously and returns a root of class type TRoot, and the unloadable form adds UnloadAsync.
 */
using System.Threading.Tasks;

namespace Foundation.Sdk.Composition.Modularity
{
    public interface ILoadableApplicationModule : IApplicationModule
    {
        bool IsLoaded { get; }
    }

    public interface ILoadableApplicationModule<TRoot> : ILoadableApplicationModule where TRoot : class
    {
        Task<TRoot> LoadAsync();
    }

    public interface IUnloadableApplicationModule<TRoot> : ILoadableApplicationModule<TRoot> where TRoot : class
    {
        Task UnloadAsync();
    }
}
