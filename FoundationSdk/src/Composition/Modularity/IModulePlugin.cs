/*
 * Contract for a plugin tied to a module's info, with asynchronous initialize and destroy steps.
 */
using System.Threading.Tasks;

namespace Foundation.Sdk.Composition.Modularity
{
    public interface IModulePlugin
    {
        IApplicationModuleInfo ModuleInfo { get; }

        Task InitializeAsync();
        Task DestroyAsync();
    }
}
