/*
 * Names a quirk setting by key and section. Only the key is validated, so the section may be null,
 * as ConditionFactory.QuirkIsTrue(key) passes it.
 */
using Foundation.Annotations;

namespace Foundation.Sdk.Features.Toggling.Conditions
{
	public sealed class QuirkFeatureCondition : IFeatureCondition
	{
		private readonly string _sectionName;
		private readonly string _key;

		public QuirkFeatureCondition(string sectionName, string key)
		{
			Check.NotEmpty(key, nameof(key));

			_sectionName = sectionName;
			_key = key;
		}

		public string SectionName => _sectionName;

		public string Key => _key;
	}
}
