/*
 * Resolves an InheritedFeatureCondition by asking the feature state resolver whether the
 * referenced feature is enabled, so one toggle's outcome follows another's.
 */
using Foundation.Annotations;
using Foundation.Sdk.Features.Toggling;
using Foundation.Sdk.Features.Toggling.Conditions;

namespace Foundation.Sdk.Features.ConditionResolvers
{
	internal sealed class InheritedFeatureConditionResolver : IFeatureConditionResolver
	{
		/// <summary>
		/// Injected and required to be non-null; the answer for an inherited condition comes
		/// entirely from this resolver.
		/// </summary>
		private readonly IFeatureStateResolver _featureStateResolver;

		public InheritedFeatureConditionResolver(IFeatureStateResolver featureStateResolver)
		{
			Check.NotNull(featureStateResolver, nameof(featureStateResolver));

			_featureStateResolver = featureStateResolver;
		}

		public bool CanProcess(IFeatureCondition condition)
		{
			return condition is InheritedFeatureCondition;
		}

		public bool Resolve(IFeatureCondition condition)
		{
			InheritedFeatureCondition inheritedCondition = Check.OfType<IFeatureCondition, InheritedFeatureCondition>(condition, nameof(condition));

			// The key names the other feature; for example, a condition built with
			// FeatureAvailable(X) gives whatever IsFeatureEnabled reports for X.
			return _featureStateResolver.IsFeatureEnabled(inheritedCondition.FeatureKey);
		}
	}
}
