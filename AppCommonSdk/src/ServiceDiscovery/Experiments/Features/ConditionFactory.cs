using Foundation.Sdk.Features.Fluent;

namespace App.Common.Sdk.ServiceDiscovery.Experiments.Features
{
    /// <summary>
    /// A factory of feature availability conditions.
    /// </summary>
    public static class ConditionFactory
    {
        /// <summary>
        /// Creates a <see cref="FeatureAvailability"/> with an <see cref="ExperimentFeatureCondition"/> with <see cref="ExperimentFeatureConditionPolicy.EqualToTrue"/> policy and <see cref="ExperimentFeatureConditionKeyMatchPolicy.Equals"/> match policy.
        /// </summary>
        /// <param name="experimentKey">The experiment key to check. Cannot be <c>null</c> or empty.</param>
        /// <exception cref="ArgumentNullException"><paramref name="experimentKey"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="experimentKey"/> is empty.</exception>
        public static FeatureAvailability ExperimentIsEnabled(string experimentKey) => new FeatureAvailability(new ExperimentFeatureCondition(experimentKey, ExperimentFeatureConditionPolicy.EqualToTrue, ExperimentFeatureConditionKeyMatchPolicy.Equals));

        /// <summary>
        /// Creates a <see cref="FeatureAvailability"/> with an <see cref="ExperimentFeatureCondition"/> with <see cref="ExperimentFeatureConditionPolicy.EqualToTrue"/> policy and <see cref="ExperimentFeatureConditionKeyMatchPolicy.EndsWith"/> match policy.
        /// </summary>
        /// <param name="experimentKey">The experiment key to check ends with. Cannot be <c>null</c> or empty.</param>
        /// <exception cref="ArgumentNullException"><paramref name="experimentKey"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="experimentKey"/> is empty.</exception>
        public static FeatureAvailability ExperimentEndsWithIsEnabled(string experimentKey) => new FeatureAvailability(new ExperimentFeatureCondition(experimentKey, ExperimentFeatureConditionPolicy.EqualToTrue, ExperimentFeatureConditionKeyMatchPolicy.EndsWith));

        /// <summary>
        /// Creates a <see cref="FeatureAvailability"/> with an <see cref="ExperimentFeatureCondition"/> with <see cref="ExperimentFeatureConditionPolicy.Contains"/> policy and <see cref="ExperimentFeatureConditionKeyMatchPolicy.Equals"/> match policy.
        /// </summary>
        /// <param name="experimentKey">The experiment key to check. Cannot be <c>null</c> or empty.</param>
        /// <exception cref="ArgumentNullException"><paramref name="experimentKey"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="experimentKey"/> is empty.</exception>
        public static FeatureAvailability ExperimentDefined(string experimentKey) => new FeatureAvailability(new ExperimentFeatureCondition(experimentKey, ExperimentFeatureConditionPolicy.Contains, ExperimentFeatureConditionKeyMatchPolicy.Equals));

        /// <summary>
        /// Creates a <see cref="FeatureAvailability"/> with an <see cref="ExperimentFeatureCondition"/> with <see cref="ExperimentFeatureConditionPolicy.Contains"/> policy and <see cref="ExperimentFeatureConditionKeyMatchPolicy.EndsWith"/> match policy.
        /// </summary>
        /// <param name="experimentKey">The experiment key to check ends with. Cannot be <c>null</c> or empty.</param>
        /// <exception cref="ArgumentNullException"><paramref name="experimentKey"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="experimentKey"/> is empty.</exception>
        public static FeatureAvailability ExperimentEndsWithDefined(string experimentKey) => new FeatureAvailability(new ExperimentFeatureCondition(experimentKey, ExperimentFeatureConditionPolicy.Contains, ExperimentFeatureConditionKeyMatchPolicy.EndsWith));
    }
}
