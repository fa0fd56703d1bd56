/*
 * Condition that refers to another feature by key, so its outcome follows that feature's state.
 */
namespace Foundation.Sdk.Features.Toggling.Conditions
{
	public sealed class InheritedFeatureCondition : IFeatureCondition
	{
		private readonly FeatureKey _featureKey;

		public InheritedFeatureCondition(FeatureKey featureKey)
		{
			_featureKey = featureKey;
		}

		public FeatureKey FeatureKey => _featureKey;
	}
}
