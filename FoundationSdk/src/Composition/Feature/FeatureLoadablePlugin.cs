/*
 * Keeps a set of module plugins loaded or unloaded depending on whether a feature with each
 * plugin's module name is enabled. InitializeAsync first registers and initializes the enabled
 * plugins. It then registers a reconciliation routine and subscribes to feature changes. Later
 * reconciliation, whether from that routine or from a FeatureChanged event, and disposal all run
 * through one task queue, so they take turns over the shared _loadedPlugins list. Disposal
 * unsubscribes, destroys every loaded plugin and then releases the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Sdk.Features;
using Foundation.Common.Threading;
using Foundation.Sdk.Composition.Modularity;
using Foundation.Composition.Extensibility;
using NLog;

namespace Foundation.Sdk.Composition.Feature;

internal class FeatureLoadablePlugin : IAsyncDisposable, IDisposable
{
	private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

	private readonly IFeatureManager _featureManager;
	private readonly IPluginInitializationRoutines _initializationRoutines;
	private readonly List<FeatureLoadedPlugin> _loadedPlugins;
	private readonly IPluginRegister<IModulePlugin> _pluginRegister;
	private readonly IEnumerable<IModulePlugin> _plugins;
	private readonly ITaskQueue TaskQueue;
	private readonly ITaskQueueOwnershipToken Ownership;
	/// <summary>
	/// State stays 0 until the first Dispose or DisposeAsync swaps it to 1; the Interlocked
	/// exchange lets only that first caller run the teardown, and any later call returns at once.
	/// </summary>
	private int State = 0;

	public FeatureLoadablePlugin(IFeatureManager featureManager, IPluginRegister<IModulePlugin> pluginRegister, IPluginInitializationRoutines initializationRoutines, IEnumerable<IModulePlugin> plugins)
	{ 
		_featureManager = featureManager;
		_pluginRegister = pluginRegister;
		_initializationRoutines = initializationRoutines;
		_plugins = plugins;
		_loadedPlugins = new List<FeatureLoadedPlugin>();
		TaskQueue = TaskQueueFactory.CreateWithLogging("PluginManager", out Ownership);
	}

	public async ValueTask DisposeAsync()
	{
		if (Interlocked.Exchange(ref State, 1) == 0)
		{
			await TaskQueue.WithOperationName("DisposeAsync").Enqueue(DisposeAsyncInternal).ConfigureAwait(false);

			// The ownership token is disposed only after the queued teardown has completed, so the
			// queue is still in place while that teardown runs.
			await Ownership.DisposeAsync().ConfigureAwait(false);
		}
	}

	public void Dispose()
	{
		if (Interlocked.Exchange(ref State, 1) == 0)
		{
			// Blocks the calling thread until the queued teardown finishes.
			TaskQueue.WithOperationName("Dispose").Enqueue(DisposeAsyncInternal).GetAwaiter().GetResult();

			Ownership.Dispose();
		}
	}

	public async Task InitializeAsync()
	{
		// This first pass runs directly rather than on the task queue; plugins whose feature is
		// off are skipped here and can be added later by reconciliation.
		foreach (var plugin in _plugins)
		{
			if (_featureManager.IsFeatureEnabled(plugin.ModuleInfo.Name))
			{
				_loadedPlugins.Add(new FeatureLoadedPlugin(plugin, _pluginRegister.Register(plugin)));
			}
		}

		Logger.Trace($"_loadedPlugins.Count = {_loadedPlugins.Count}, _loadedPlugins = {string.Join(", ", _loadedPlugins.Select(x => x.Key))}");

		await Task.WhenAll(_loadedPlugins.Select(plugin => plugin.InitializeAsync())).ConfigureAwait(false);

		_initializationRoutines.RegisterInitializationRoutine(InitializePlugins);

		// The handler is attached only after the first pass and routine registration, so feature
		// changes raised earlier do not reach this object.
		_featureManager.FeatureChanged += FeatureManagerOnFeatureChanged;
	}

	private async Task InitializePlugins()
	{
		await TaskQueue.WithOperationName(nameof(InitializePlugins)).Enqueue(InitializePluginsInternal).ConfigureAwait(false);
	}

	private async Task InitializePluginsInternal()
	{
		Logger.Trace("InitializePluginsInternal");

		List<FeatureLoadedPlugin> newPlugins = new List<FeatureLoadedPlugin>();
		List<FeatureLoadedPlugin> removedPlugins = new List<FeatureLoadedPlugin>();
		foreach (var plugin in _plugins)
		{
			try
			{
				var enabled = _featureManager.IsFeatureEnabled(plugin.ModuleInfo.Name);
				// Plugins are matched by Key against the module name: enabled and not listed takes
				// the add branch, disabled and still listed takes the remove branch, and the other
				// two combinations change nothing.
				var exists = _loadedPlugins.Any(x => x.Key == plugin.ModuleInfo.Name);
				if (enabled && !exists)
				{
					var loadedPlugin = new FeatureLoadedPlugin(plugin, _pluginRegister.Register(plugin));
					_loadedPlugins.Add(loadedPlugin);
					newPlugins.Add(loadedPlugin);
				}

				if (!enabled && exists)
				{
					// Single throws if more than one entry has this key; the catch below logs and
					// rethrows, which ends this pass.
					var item = _loadedPlugins.Single(x => x.Key == plugin.ModuleInfo.Name);
					_loadedPlugins.Remove(item);
					removedPlugins.Add(item);
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				throw;
			}
		}

		Logger.Trace($"newPlugins.Count: {newPlugins.Count} - {string.Join(", ", newPlugins.Select(x => x.Key))}");
		Logger.Trace($"removedPlugins.Count: {removedPlugins.Count} - {string.Join(", ", removedPlugins.Select(x => x.Key))}");

		
		// New plugins are initialized before removed ones are destroyed, and each group runs
		// concurrently.
		await Task.WhenAll(newPlugins.Select(plugin => plugin.InitializeAsync())).ConfigureAwait(false);
		await Task.WhenAll(removedPlugins.Select(plugin => plugin.DestroyAsync())).ConfigureAwait(false);
	}

	/// <summary>
	/// Because this handler is async void, the event raiser does not wait; the work is queued
	/// behind any earlier queued operation.
	/// </summary>
	private async void FeatureManagerOnFeatureChanged(object sender, FeatureChangedEventArgs e)
	{
		await TaskQueue.WithOperationName(nameof(FeatureManagerOnFeatureChanged)).Enqueue(FeatureManagerOnFeatureChangedInternal).ConfigureAwait(false);
	}

	private async Task FeatureManagerOnFeatureChangedInternal()
	{
		await InitializePluginsInternal().ConfigureAwait(false);
	}

	private async Task DisposeAsyncInternal()
	{
		_featureManager.FeatureChanged -= FeatureManagerOnFeatureChanged;

		Logger.Trace($"PluginManager -> DisposeAsync: _loadedPlugins.Count: {_loadedPlugins.Count} - {string.Join(", ", _loadedPlugins.Select(x => x.Key))}");

		// Destroys all loaded plugins concurrently, then empties the list.
		await Task.WhenAll(_loadedPlugins.Select(plugin => plugin.DestroyAsync())).ConfigureAwait(false);

		_loadedPlugins.Clear();
	}
}
