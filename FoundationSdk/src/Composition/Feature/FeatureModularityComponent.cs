using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Sdk.Composition.Modularity;

namespace Foundation.Sdk.Composition.Feature;

/// <summary>
/// Loads the module plugins whose feature is on, and loads or unloads them as features change:
/// the plugins' catalog, their initialization routines and the <see cref="FeatureLoadablePlugin"/>
/// that drives them, started with the container.
/// </summary>
public sealed class FeatureModularityComponent : ICompositionComponent
{
	public void Register(ICompositionRegistrar registrar)
	{
		Check.NotNull(registrar, nameof(registrar));

		registrar.RegisterPluginCatalog<IModulePlugin>();
		registrar.RegisterSingleton<IPluginInitializationRoutines, PluginInitializationRoutines>();
		registrar.RegisterSingleton<FeatureLoadablePlugin>();
		registrar.AppendContainerScopeService<FeatureLoadablePluginStarter>();
	}

	/// <summary>
	/// Starts the plugin loading when the container is built; the application waits for it
	/// among its initialization routines.
	/// </summary>
	private sealed class FeatureLoadablePluginStarter : IContainerScopeService
	{
		private readonly FeatureLoadablePlugin _featureLoadablePlugin;
		private readonly IInitializationRoutines _initializationRoutines;

		public FeatureLoadablePluginStarter(FeatureLoadablePlugin featureLoadablePlugin, IInitializationRoutines initializationRoutines)
		{
			_featureLoadablePlugin = Check.NotNull(featureLoadablePlugin, nameof(featureLoadablePlugin));
			_initializationRoutines = Check.NotNull(initializationRoutines, nameof(initializationRoutines));
		}

		public void Initialize()
		{
			_initializationRoutines.RegisterInitializationRoutine(_featureLoadablePlugin.InitializeAsync());
		}
	}
}
