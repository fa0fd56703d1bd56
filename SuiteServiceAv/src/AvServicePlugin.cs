using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Composition.Modularity;

namespace Suite.Service.Av;

/// <summary>
/// Defines the AV plugin.
/// </summary>
internal sealed class AvServicePlugin : IModulePlugin
{
    /// <summary>
    /// Loading and unloading are delegated wholly to this module; the plugin holds no other state.
    /// </summary>
    private readonly AvPluginModule avPluginModule;

    /// <summary>
    /// Initializes a new instance of the <see cref="AvServicePlugin"/> class.
    /// </summary>
    /// <param name="avPluginModule">An instance of the <see cref="AvPluginModule"/> class.</param>
    public AvServicePlugin(AvPluginModule avPluginModule)
    {
        this.avPluginModule = avPluginModule.NotNull(nameof(avPluginModule));
    }

    /// <inheritdoc />
    public IApplicationModuleInfo ModuleInfo => this.avPluginModule;

    /// <inheritdoc />
    public Task InitializeAsync()
    {
        // Called by the host at plugin start; the returned task completes when the module has
        // finished loading.
        return this.avPluginModule.LoadAsync();
    }

    /// <inheritdoc />
    public Task DestroyAsync()
    {
        return this.avPluginModule.UnloadAsync();
    }
}
