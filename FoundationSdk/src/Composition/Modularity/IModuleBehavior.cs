using System.Threading.Tasks;
using Foundation.Composition;

namespace Foundation.Sdk.Composition.Modularity
{
    /// <summary>
    /// Lifecycle hooks for a module behavior: synchronous bootstrap with a registrar and parent
    /// registry, asynchronous load with module and isolated composition nodes, unload, and destroy.
    /// </summary>
    public interface IModuleBehavior
    {
        void OnBootstrap(ICompositionRegistrar registrar, IServiceRegistry parentContainer);
        void OnDestroy();
        Task OnLoadAsync(IApplicationModuleInfo moduleInfo, ICompositionNode moduleCompositionNode, ICompositionNode isolatedCompositionNode);
        Task OnUnloadAsync();
    }
}
