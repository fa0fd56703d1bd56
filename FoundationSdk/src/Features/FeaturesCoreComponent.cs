/*
 * Adds FeaturesComponent, then appends the built-in condition resolvers, a toggle catalog that
 * yields nothing, and the recursion and duplicate validators to their singleton collections.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Sdk.Features.ConditionResolvers;
using Foundation.Sdk.Features.Toggling;
using Foundation.Sdk.Features.Validation;
using Foundation.Annotations;
using JetBrains.Annotations;
using Foundation.Composition;

namespace Foundation.Sdk.Features;

/// <summary>
/// Provides core features registration.
/// </summary>
[PublicAPI]
public sealed class FeaturesCoreComponent : ICompositionComponent
{
    /// <inheritdoc />
    public void Register(ICompositionRegistrar registrar)
    {
        registrar.NotNull(nameof(registrar));

        registrar.AddComponent<FeaturesComponent>();

        registrar.AppendToSingletonCollection<IFeatureConditionResolver, ConstantFeatureConditionResolver>();
        registrar.AppendToSingletonCollection<IFeatureConditionResolver, OperatorsFeatureConditionResolver>();
        registrar.AppendToSingletonCollection<IFeatureConditionResolver, QuirkFeatureConditionResolver>();
        registrar.AppendToSingletonCollection<IFeatureConditionResolver, RegistryFeatureConditionResolver>();
        registrar.AppendToSingletonCollection<IFeatureConditionResolver, InheritedFeatureConditionResolver>();
        registrar.AppendToSingletonCollection<IFeatureConditionResolver, ProductInstanceFeatureConditionResolver>();

        // This catalog contributes no toggles, so the catalog collection has at least one entry
        // even if nothing else is registered.
        registrar.AppendToSingletonCollection<IFeatureToggleCatalog, EmptyFeatureToggleCatalog>();
        // Both validators get the flattened toggles of every catalog from
        // FeatureTogglesCatalogValidator. Their failure messages are joined into a single
        // exception.
        registrar.AppendToSingletonCollection<IFeatureToggleValidator, RecursionFeatureToggleValidator>();
        registrar.AppendToSingletonCollection<IFeatureToggleValidator, DuplicateFeatureToggleValidator>();
    }

    /// <summary>
    /// Because it returns an empty sequence, it adds nothing to FeatureStateResolver's table or to
    /// the list being validated.
    /// </summary>
    private sealed class EmptyFeatureToggleCatalog : IFeatureToggleCatalog
    {
        /// <inheritdoc />
        public IEnumerable<IFeatureToggle> GetFeatureToggles()
            => Enumerable.Empty<IFeatureToggle>();
    }
}
