/*
 * Condition node built by the | operator over its operands, which the base class stores.
 */
namespace Foundation.Sdk.Features.Toggling.Conditions
{
	public sealed class DisjunctionFeatureCondition : MultaryFeatureCondition
	{
		public DisjunctionFeatureCondition(params IFeatureCondition[] operands)
			: base(operands)
		{ }
	}
}
