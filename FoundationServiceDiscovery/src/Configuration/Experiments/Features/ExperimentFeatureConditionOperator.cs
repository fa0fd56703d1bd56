/*
 * Defines two policies for experiment feature conditions: how a condition's key is matched, and
 * which test the condition applies.
 */
namespace Foundation.ServiceDiscovery.Configuration.Experiments.Features
{
    public enum ExperimentFeatureConditionKeyMatchPolicy
    {
        Equals,
        EndsWith,
    }

    public enum ExperimentFeatureConditionPolicy
    {
        EqualToTrue,
        Contains,
    }
}
