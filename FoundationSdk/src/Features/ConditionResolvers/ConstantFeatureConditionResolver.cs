/*
 * Resolves a ConstantFeatureCondition to the boolean it was built with, without any lookup.
 */
using Foundation.Annotations;
using Foundation.Sdk.Features.Toggling;
using Foundation.Sdk.Features.Toggling.Conditions;

namespace Foundation.Sdk.Features.ConditionResolvers
{
	internal sealed class ConstantFeatureConditionResolver : IFeatureConditionResolver
	{
		public bool CanProcess(IFeatureCondition condition)
		{
			return condition is ConstantFeatureCondition;
		}

		public bool Resolve(IFeatureCondition condition)
		{
			// Resolve expects a condition that CanProcess accepted, and the checked cast yields
			// the constant whose stored value is the answer.
			ConstantFeatureCondition constantCondition = Check.OfType<IFeatureCondition, ConstantFeatureCondition>(condition, nameof(condition));

			return constantCondition.Value;
		}
	}
}
