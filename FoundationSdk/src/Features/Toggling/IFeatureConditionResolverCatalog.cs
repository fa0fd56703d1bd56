/*
 * Looks up the resolver that matches a given feature condition.
 */
namespace Foundation.Sdk.Features.Toggling
{
    public interface IFeatureConditionResolverCatalog
    {
        IFeatureConditionResolver FindResolverFor(IFeatureCondition condition);
    }
}
