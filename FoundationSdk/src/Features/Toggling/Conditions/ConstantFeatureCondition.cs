/*
 * Condition whose boolean outcome is set at construction and never changes.
 */
namespace Foundation.Sdk.Features.Toggling.Conditions
{
	public sealed class ConstantFeatureCondition : IFeatureCondition
	{
		private readonly bool _value;

		public ConstantFeatureCondition(bool value)
		{
			_value = value;
		}

		public bool Value => _value;
	}
}
