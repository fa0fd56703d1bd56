/*
 * Registers the feature services as singletons, with FeatureStateResolver registered under both
 * IFeatureStateResolver and IFeatureExistence. It also adds the toggle catalog validator to the
 * container-scope services.
 */
using Foundation.Annotations;
using JetBrains.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Features.Toggling;
using Foundation.Sdk.Features.Validation;

namespace Foundation.Sdk.Features;

/// <summary>
/// Provides features registration.
/// </summary>
[PublicAPI]
public sealed class FeaturesComponent : ICompositionComponent
{
    /// <inheritdoc />
    public void Register(ICompositionRegistrar registrar)
    {
        registrar.NotNull(nameof(registrar));

        registrar.RegisterSingleton<IFeatureManager, FeatureManager>();
        registrar.RegisterSingleton<IFeatureConditionResolverCatalog, FeatureConditionResolverCatalog>();
        registrar.RegisterSingleton<IFeatureStateResolver, IFeatureExistence, FeatureStateResolver>();
        registrar.RegisterSingleton<MutableFeaturesStateTracker>();
        registrar.RegisterSingleton<FeatureConditionsWatcher>();
        registrar.RegisterSingleton<FeatureDependencies>();

        // When this validator's Initialize runs, it throws if any validator rejects the combined
        // toggles of all catalogs.
        registrar.AppendToSingletonCollection<IContainerScopeService, FeatureTogglesCatalogValidator>(true);
    }
}
