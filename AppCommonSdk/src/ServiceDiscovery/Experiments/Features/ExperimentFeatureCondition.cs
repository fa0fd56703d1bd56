using Foundation.Annotations;
using Foundation.Sdk.Features;

namespace App.Common.Sdk.ServiceDiscovery.Experiments.Features
{
    /// <summary>
    /// A feature condition based on experiment key.
    /// </summary>
    public sealed class ExperimentFeatureCondition : IFeatureCondition
    {
        #region Fields
        /// <summary>
        /// Kept exactly as given; the resolver matches it case-sensitively for exact keys and
        /// case-insensitively for suffixes.
        /// </summary>
        private readonly string _experimentKey;
        #endregion


        #region Properties
        /// <summary>
        /// Gets the experiment key.
        /// </summary>
        public string ExperimentKey => _experimentKey;

        /// <summary>
        /// Gets the feature condition policy with with which experiment key will have been found.
        /// </summary>
        public ExperimentFeatureConditionPolicy Policy { get; }

        /// <summary>
        /// Gets the experiment key matching policy.
        /// </summary>
        public ExperimentFeatureConditionKeyMatchPolicy KeyMatchPolicy { get; }
        #endregion


        #region Constructors
        /// <summary>
        /// Initializes new instance of <see cref="ExperimentFeatureCondition"/>.
        /// </summary>
        /// <param name="experimentKey">The experiment key to find. Cannot be <c>null</c> or empty.</param>
        /// <param name="policy">The feature condition policy with which experiment key will have been found.</param>
        /// <param name="keyMatchPolicy">The experiment key match policy.</param>
        /// <exception cref="ArgumentNullException"><paramref name="experimentKey"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="experimentKey"/> is empty.</exception>
        public ExperimentFeatureCondition(string experimentKey, ExperimentFeatureConditionPolicy policy, ExperimentFeatureConditionKeyMatchPolicy keyMatchPolicy)
        {
            // Rejects both null and empty; an empty key with the EndsWith policy would otherwise
            // match every toggle.
            Check.NotEmpty(experimentKey, nameof(experimentKey));

            _experimentKey = experimentKey;
            Policy = policy;
            KeyMatchPolicy = keyMatchPolicy;
        }
        #endregion
    }
}
