using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Composition;
using Suite.Client.Vpn.Presentation.Notifications;
using Suite.Client.Vpn.Presentation.Shutdown;
using Suite.Client.Vpn.Presentation.Workflows;

namespace Suite.Client.Vpn.Presentation
{
    /// <summary>
    /// Registers the VPN screens' workflow, the plugin that adds them to the shell, the tray
    /// buttons, the connection notifications and the tracking definitions. Found by the
    /// presentation module's scan for its part name.
    /// </summary>
    [ExtensionModule("Suite.Client.Presentation")]
    public sealed class VpnPresentationComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterTransient<IVpnWorkflow, VpnWorkflow>();
            registrar.RegisterSingleton<VpnHomeWorkflow>();
            registrar.RegisterSingleton<IVpnSystemNotificationManager, VpnSystemNotificationManager>();

            // Each of these hooks itself up when the container starts and lets go when it ends.
            registrar.AppendContainerScopeService<VpnPresentationPlugin>();
            registrar.AppendContainerScopeService<VpnPresentationTrackingDefinitions>();
            registrar.AppendContainerScopeService<VpnTrayButtonAppender>();
            registrar.AppendContainerScopeService<ConnectionNotificationService>();
            registrar.AppendContainerScopeService<ConnectionHealthNotificationService>();
            registrar.AppendContainerScopeService<UnsecureNetworkNotifierService>();
            registrar.AppendContainerScopeService<ActiveTunnelConnectionWarningPresenter>();
            registrar.AppendContainerScopeService<VpnApplicationShutdownApprover>();
        }
    }
}
