using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Foundation.Sdk.Features.Toggling;
using Foundation.Annotations;
using JetBrains.Annotations;
using Foundation.Composition;
using Foundation.Common.Extensions;

namespace Foundation.Sdk.Features.Validation;

/// <summary>
/// Represents the feature policy validator.
/// </summary>
[PublicAPI]
[SuppressMessage("Compiler", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Used as service")]
internal sealed class FeatureTogglesCatalogValidator : IContainerScopeService
{
    /// <summary>
    /// The feature policy catalogs.
    /// </summary>
    private readonly IEnumerable<IFeatureToggleCatalog> _featureToggleCatalogs;

    /// <summary>
    /// The feature policy catalog validators.
    /// </summary>
    private readonly IEnumerable<IFeatureToggleValidator> _validators;

    /// <summary>
    /// Initializes a new instance of the <see cref="FeatureTogglesCatalogValidator"/> class using a required parameters.
    /// </summary>
    /// <param name="featureToggleCatalogs">The feature policy catalogs.</param>
    /// <param name="validators">The feature policy catalog validators.</param>
    public FeatureTogglesCatalogValidator(
        IEnumerable<IFeatureToggleCatalog> featureToggleCatalogs,
        IEnumerable<IFeatureToggleValidator> validators)
    {
        _featureToggleCatalogs = featureToggleCatalogs;
        _validators = validators;
    }

    /// <inheritdoc />
    public void Initialize()
    {
        var sb = new StringBuilder();
        // Toggles from all catalogs are collected into one list, so duplicates are found across
        // catalogs as well as within a single one.
        var toggles = _featureToggleCatalogs
            .SelectMany(it => it.GetFeatureToggles())
            .ToReadOnlyList();

        // Every validator runs, even after one fails, so a single exception reports every problem
        // found.
        foreach (var validator in _validators)
        {
            if (!validator.Validate(toggles, out var details))
            {
                sb.AppendLine(details);
            }
        }

        if (sb.Length > 0)
        {
            // Throwing during container scope start-up stops the application from starting with an
            // invalid set of toggles.
            throw new InvalidOperationException(sb.ToString());
        }
    }
}
