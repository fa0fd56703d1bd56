/*
 * Base for conditions that wrap exactly one operand, which must be non-null;
 * NegationFeatureCondition derives from it.
 */
using Foundation.Annotations;

namespace Foundation.Sdk.Features.Toggling.Conditions
{
	public abstract class UnaryFeatureCondition : IFeatureCondition
	{
		private readonly IFeatureCondition _operand;

		protected UnaryFeatureCondition(IFeatureCondition operand)
		{
			Check.NotNull(operand, nameof(operand));

			_operand = operand;
		}

		public IFeatureCondition Operand => _operand;
	}
}
