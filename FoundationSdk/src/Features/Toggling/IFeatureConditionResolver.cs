/*
 * Resolver for feature conditions: CanProcess checks whether a condition is supported, and Resolve
 * evaluates it to a bool.
 */
namespace Foundation.Sdk.Features.Toggling
{
    public interface IFeatureConditionResolver
    {
        bool CanProcess(IFeatureCondition condition);
        bool Resolve(IFeatureCondition condition);
    }
}
