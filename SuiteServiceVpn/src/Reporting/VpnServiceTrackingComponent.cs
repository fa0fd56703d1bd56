/*
 * Registers the VPN reporting services with the composition container. These are the
 * connection-failure reporting service, a settings report appender, and a platform event record
 * factory with a tracker plugin. The appender and the tracker plugin are first registered as
 * singletons. Each is then exposed under its plugin interface through a PluginRegistrar scope
 * service.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Tracking.AuraPlatform.Abstraction;
using Suite.Service.Tracking;
using Suite.Service.Vpn.AuraPlatform.Events;


namespace Suite.Service.Vpn.Reporting
{
    internal sealed class VpnServiceTrackingComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.AppendContainerScopeService<VpnConnectFailedReportingService>();

            //report settings
            registrar.RegisterSingleton<VpnSettingsReportAppender>();
            registrar.AppendContainerScopeService<
                PluginRegistrar<ISettingsReportAppender, VpnSettingsReportAppender>>();

            //platform events
            registrar.RegisterSingleton<IPlatformEventRecordFactory, VpnPlatformEventRecordFactory>();
            registrar.RegisterSingleton<VpnPlatformEventTrackerPlugin>();
            registrar.AppendContainerScopeService<
                PluginRegistrar<IPlatformEventTrackerPlugin, VpnPlatformEventTrackerPlugin>>();
        }
    }
}
