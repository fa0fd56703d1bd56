/*
 * Declares the AV feature toggle as always on: the catalog yields a single toggle that enables
 * AvFeatureKeys.Av under a condition that is always true.
 */
using System.Collections.Generic;
using Suite.Common.Av.Configuration;
using Foundation.Sdk.Features.Fluent;
using Foundation.Sdk.Features.Toggling;

namespace Suite.Service.Av.Configuration;

internal sealed class AvFeatureToggleCatalog : IFeatureToggleCatalog
{
    /// <inheritdoc />
    public IEnumerable<IFeatureToggle> GetFeatureToggles()
    {
        // yield return makes this a lazy iterator, so the toggle is built only when a caller
        // enumerates the catalog.
        yield return FeatureToggle.Enable(AvFeatureKeys.Av)
                                  .When(ConditionFactory.Always());
    }
}
