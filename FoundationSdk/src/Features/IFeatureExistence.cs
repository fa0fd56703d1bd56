/*
 * Query for whether a feature identified by a FeatureKey exists.
 */
namespace Foundation.Sdk.Features
{
    public interface IFeatureExistence
    {
        bool IsFeatureExist(FeatureKey featureKey);
    }
}
