using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Composition.Modularity;

namespace Foundation.Sdk.Composition.Feature;

/// <summary>
/// A module plugin loaded because its feature is on, with its registration in the plugin
/// catalog; destroying it also takes it out of the catalog.
/// </summary>
internal sealed class FeatureLoadedPlugin
{
	private readonly IModulePlugin _plugin;
	private readonly IDisposable _registration;

	public FeatureLoadedPlugin(IModulePlugin plugin, IDisposable registration)
	{
		_plugin = Check.NotNull(plugin, nameof(plugin));
		_registration = Check.NotNull(registration, nameof(registration));
	}

	/// <summary>The name of the plugin's module.</summary>
	public string Key => _plugin.ModuleInfo.Name;

	public Task InitializeAsync() => _plugin.InitializeAsync();

	public async Task DestroyAsync()
	{
		try
		{
			await _plugin.DestroyAsync().ConfigureAwait(false);
		}
		finally
		{
			_registration.Dispose();
		}
	}
}
