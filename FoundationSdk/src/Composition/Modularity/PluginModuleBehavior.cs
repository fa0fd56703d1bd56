/*
 * Tracks module plugins through a module's life: bootstrap registers a plugin catalog, load
 * registers each resolved plugin and initializes them all at once, and unload destroys them at
 * once before releasing the registrations. The plugin list and registration bag are shared between
 * load and unload, so unload acts on whatever load stored.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using Foundation.Annotations;
using Foundation.Common;

using Foundation.Composition;
using Foundation.Composition.Extensibility;

namespace Foundation.Sdk.Composition.Modularity
{
    public sealed class PluginModuleBehavior : ModuleBehavior
    {
        private readonly List<IModulePlugin> plugins;
        private readonly DisposableBag pluginRegistrations;

        public PluginModuleBehavior()
        {
            plugins = new List<IModulePlugin>();
            pluginRegistrations = new DisposableBag(1);
        }

        public override void OnBootstrap(ICompositionRegistrar registrar, IServiceRegistry parentContainer)
        {
            registrar.RegisterPluginCatalog<IModulePlugin>();
        }

        protected override async Task OnLoadInternalAsync(IApplicationModuleInfo moduleInfo, ICompositionNode moduleCompositionNode, ICompositionNode isolatedCompositionNode)
        {
            // When no plugins are registered, the whole step is skipped and both collections stay
            // empty, so a later unload awaits an empty set and completes at once.
            if (moduleCompositionNode.IsRegistered<IEnumerable<IModulePlugin>>())
            {
                var registry = moduleCompositionNode.GetInstance<IPluginRegister<IModulePlugin>>();

                foreach (var plugin in moduleCompositionNode.GetAllInstances<IModulePlugin>())
                {
                    // The handle returned by Register is kept in the bag so that unload can undo
                    // each registration.
                    pluginRegistrations.Add(registry.Register(plugin));
                    plugins.Add(plugin);
                }

                // Every tracked plugin initializes concurrently, and the load finishes only when
                // all of them have; a fault in any one surfaces through the awaited task.
                await Task.WhenAll(plugins.Select(plugin => plugin.InitializeAsync()))
                    .ConfigureAwait(false);
            }
        }

        protected override async Task OnUnloadInternalAsync()
        {
            // Plugins are destroyed before their registrations are disposed, so they are still
            // registered while teardown runs.
            await Task.WhenAll(plugins.Select(plugin => plugin.DestroyAsync()))
                .ConfigureAwait(false);

            plugins.Clear();
            pluginRegistrations.Dispose();
        }
    }
}
