using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Features.Toggling;
using Suite.Service.Av.Configuration;

namespace Suite.Service.Av;

/// <summary>
/// Provides a component for registering the AV plugin with the feature toggle host.
/// </summary>
[ExtensionModule("FeatureToggle")]
public sealed class AvServiceFeatureToggleComponent : ICompositionComponent
{
    #region ICompositionComponent members

    /// <inheritdoc/>
    public void Register(ICompositionRegistrar registrar)
    {
        registrar.NotNull();

        // Appended to a shared collection so the AV catalog sits alongside catalogs from other
        // plugins rather than replacing them.
        registrar.AppendToSingletonCollection<IFeatureToggleCatalog, AvFeatureToggleCatalog>();
    }

    #endregion
}
