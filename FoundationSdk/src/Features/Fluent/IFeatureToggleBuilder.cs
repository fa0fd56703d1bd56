/*
 * Fluent step that produces a feature toggle by attaching a FeatureAvailability condition.
 */
using Foundation.Sdk.Features.Toggling;

namespace Foundation.Sdk.Features.Fluent
{
    public interface IFeatureToggleBuilder
    {
        IFeatureToggle When(FeatureAvailability availability);
    }
}
