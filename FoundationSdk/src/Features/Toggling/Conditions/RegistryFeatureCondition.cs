/*
 * Names a registry location by key path and value name. Both strings must pass Check.NotEmpty
 * before the condition exists, and neither changes afterwards.
 */
using Foundation.Annotations;

namespace Foundation.Sdk.Features.Toggling.Conditions
{
	public sealed class RegistryFeatureCondition : IFeatureCondition
	{
		private readonly string _registryKey;
		private readonly string _name;

		public RegistryFeatureCondition(string registryKey, string name)
		{
			Check.NotEmpty(registryKey, nameof(registryKey));
			Check.NotEmpty(name, nameof(name));

			_registryKey = registryKey;
			_name = name;
		}

		public string RegistryKey => _registryKey;

		public string Name => _name;
	}
}
