/*
 * Pairs a feature key with the condition that enables it. The constructor is private, so a toggle
 * can only be built by calling Enable(key), which returns a builder holding the key, and then
 * When(availability), which takes that availability's condition.
 */
using Foundation.Annotations;
using Foundation.Sdk.Features.Toggling;
using Foundation.Sdk.Features.Toggling.Conditions;

namespace Foundation.Sdk.Features.Fluent
{
	public sealed class FeatureToggle : IFeatureToggle
	{
		private readonly FeatureKey _featureKey;
		private readonly IFeatureCondition _condition;

		private FeatureToggle(FeatureKey featureKey, IFeatureCondition condition)
		{
			// Only the condition is null-checked here; the key is stored exactly as it was passed.
			Check.NotNull(condition, nameof(condition));

			_featureKey = featureKey;
			_condition = condition;
		}

		public FeatureKey FeatureKey => _featureKey;

		public IFeatureCondition Condition => _condition;

		/* Start composition */

		public static IFeatureToggleBuilder Enable(FeatureKey featureKey)
		{
			return new FeatureToggleBuilder(featureKey);
		}

		/* Helper to build a toggle */

		private sealed class FeatureToggleBuilder : IFeatureToggleBuilder
		{
			private readonly FeatureKey _featureKey;

			public FeatureToggleBuilder(FeatureKey featureKey)
			{
				_featureKey = featureKey;
			}

			public IFeatureToggle When(FeatureAvailability availability)
			{
				Check.NotNull(availability, nameof(availability));

				// Each call creates a new toggle, so one builder can produce several toggles for
				// the same key.
				return new FeatureToggle(_featureKey, availability.Condition);
			}
		}
	}
}
