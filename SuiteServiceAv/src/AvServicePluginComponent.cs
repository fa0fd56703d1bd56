using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Composition;

namespace Suite.Service.Av;

/// <summary>
/// Provides a component for registering the av plugin with the host.
/// </summary>
[ExtensionModule("Host")]
public sealed class AvServicePluginComponent : ICompositionComponent
{
    #region ICompositionComponent members

    /// <inheritdoc/>
    public void Register(ICompositionRegistrar registrar)
    {
        registrar.NotNull();

        // The module is a singleton so the plugin below receives the same instance the host loads
        // and unloads.
        registrar.RegisterSingleton<AvPluginModule>();
        registrar.AppendToSingletonCollection<Foundation.Sdk.Composition.Modularity.IModulePlugin, AvServicePlugin>();
    }

    #endregion
}
