/*
 * Condition node built by the ! operator around a single operand.
 */
namespace Foundation.Sdk.Features.Toggling.Conditions
{
	public sealed class NegationFeatureCondition : UnaryFeatureCondition
	{
		public NegationFeatureCondition(IFeatureCondition operand)
			: base(operand)
		{ }
	}
}
