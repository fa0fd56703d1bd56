/*
 * Source that enumerates feature toggles for its consumers.
 */
using System.Collections.Generic;

namespace Foundation.Sdk.Features.Toggling
{
    public interface IFeatureToggleCatalog
    {
        IEnumerable<IFeatureToggle> GetFeatureToggles();
    }
}
