/*
 * Starts the AV launcher when the module loads and stops it on unload, keeping the launcher
 * resolved at load in a field so unload can reach it.
 */
using System.Threading.Tasks;
using Calvotor.Abstractions;
using Foundation.Composition;
using Foundation.Sdk.Composition.Modularity;

namespace Suite.Service.Av;

/// <summary>
/// Defines the module startup behavior.
/// </summary>
internal sealed class AvStartupBehavior : ModuleBehavior
{
    /// <summary>
    /// Stays null until a load has resolved it, which is why unload checks it.
    /// </summary>
    private IAvLauncher? avLauncher;

    /// <inheritdoc />
    protected override async Task OnLoadInternalAsync(IApplicationModuleInfo moduleInfo,
                                                      ICompositionNode moduleCompositionNode,
                                                      ICompositionNode isolatedCompositionNode)
    {
        this.avLauncher = moduleCompositionNode.GetInstance<IAvLauncher>();

        // The launcher starts before the base load runs, so if StartAsync throws, the base load is
        // never reached.
        await this.avLauncher
                  .StartAsync()
                  .ConfigureAwait(false);

        await base
              .OnLoadInternalAsync(moduleInfo,
                                   moduleCompositionNode,
                                   isolatedCompositionNode)
              .ConfigureAwait(false);
    }

    /// <inheritdoc />
    protected override async Task OnUnloadInternalAsync()
    {
        // Skips the stop when no load resolved a launcher, but still runs the base unload.
        if (this.avLauncher is not null)
        {
            await this.avLauncher
                      .StopAsync()
                      .ConfigureAwait(false);
        }

        await base
              .OnUnloadInternalAsync()
              .ConfigureAwait(false);
    }
}
