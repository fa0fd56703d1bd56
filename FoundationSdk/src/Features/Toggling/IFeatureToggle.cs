/*
 * Pairs a feature key with the condition that governs that feature.
 */
namespace Foundation.Sdk.Features.Toggling
{
    public interface IFeatureToggle
    {
        FeatureKey FeatureKey { get; }
        IFeatureCondition Condition { get; }
    }
}
