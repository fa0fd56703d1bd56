/*
 * Enumerates two condition policies, named for a true-flag check and a containment check.
 */
namespace App.Common.Sdk.ServiceDiscovery.Experiments.Features
{
    public enum ExperimentFeatureConditionPolicy
    {
        EqualToTrue,
        Contains,
    }
}
