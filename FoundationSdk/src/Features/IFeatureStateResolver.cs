/*
 * Internal counterpart of the enabled check that resolves the state for a single feature key.
 */
namespace Foundation.Sdk.Features
{
    internal interface IFeatureStateResolver
    {
        bool IsFeatureEnabled(FeatureKey featureKey);
    }
}
