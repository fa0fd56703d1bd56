/*
 * Holds the brand name a feature is tied to; construction requires the name to pass
 * Check.NotEmpty.
 */
using Foundation.Annotations;

namespace Foundation.Sdk.Features.Toggling.Conditions
{
	public sealed class BrandFeatureCondition : IFeatureCondition
	{
		private readonly string _brand;

		public BrandFeatureCondition(string brand)
		{
			Check.NotEmpty(brand, nameof(brand));

			_brand = brand;
		}

		public string Brand => _brand;
	}
}
