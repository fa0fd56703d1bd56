/*
 * Enumerates two key match policies, named for whole-string equality and suffix matching.
 */
namespace App.Common.Sdk.ServiceDiscovery.Experiments.Features
{
    public enum ExperimentFeatureConditionKeyMatchPolicy
    {
        Equals,
        EndsWith,
    }
}
