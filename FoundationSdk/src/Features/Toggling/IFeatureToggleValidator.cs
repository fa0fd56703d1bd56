/*
 * Checks a set of toggles, returning a verdict and handing back a details string through an out
 * parameter.
 */
using System.Collections.Generic;

namespace Foundation.Sdk.Features.Toggling
{
    public interface IFeatureToggleValidator
    {
        bool Validate(IEnumerable<IFeatureToggle> toggles, out string details);
    }
}
