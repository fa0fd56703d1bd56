/*
 * Declares the AV module for the modular host. Its name is Constants.Av, and it passes a
 * load-notification behavior and an AvStartupBehavior to the base class. It supplies the
 * composition components whose registrations make up the module's container, and no isolated
 * components.
 */
using System.Collections.Generic;
using Foundation.Composition;
using Foundation.Sdk.Composition.Modularity;
using Microsoft.Extensions.Logging;
using Suite.Service.Av.Tracking;

namespace Suite.Service.Av;

/// <summary>
/// Defines the AV module.
/// </summary>
internal sealed class AvPluginModule : UnloadableModule<IServiceRegistry>
{
    /// <summary>
    /// The startup behavior starts the engine with the module and stops it on unload.
    /// </summary>
    public AvPluginModule(ILogger<UnloadableModule<IServiceRegistry>> logger, IApplicationModule parent)
        : base(logger, parent, new NotifyLoadedModuleBehavior(), new AvStartupBehavior())
    {
    }

    /// <inheritdoc />
    public override string Name => Constants.Av;

    /// <inheritdoc />
    protected override IEnumerable<ICompositionComponent> Components
    {
        // Because this getter is an iterator, each read of the property builds new component
        // instances in the listed order.
        get
        {
            // Shared feature and Calvotor components come first, then the module's own
            // configuration, service, communication, update and online-scan components.
            yield return new Foundation.Sdk.Features.FeaturesComponent();
            yield return new global::Calvotor.Common.AvCommonComponent();
            yield return new global::Calvotor.Aura.AvAuraComponent();
            yield return new global::Calvotor.Wsc.Communication.WscCommunicationComponent();

            yield return new Configuration.AvConfigurationComponent();
            yield return new Internal.AvServiceComponent();
            yield return new Communication.AvCommunicationComponent();
            yield return new Update.AvServiceUpdateComponent();
            yield return new OnlineScan.OnlineScanComponent();

            // An inline component adds the three tracking services through
            // AppendContainerScopeService, so they need no component class of their own.
            yield return CompositionComponent.Create(registrar =>
            {
                registrar.AppendContainerScopeService<ServicesStateTrackingService>();
                registrar.AppendContainerScopeService<EngineInfoTrackingService>();
                registrar.AppendContainerScopeService<RansomwareTrackingService>();
            });
        }
    }

    /// <inheritdoc />
    protected override IEnumerable<ICompositionComponent> IsolatedComponents => [];
}
