/*
 * Registers the Hydra plugin's services with the composition registrar. Some are the single
 * implementation of an interface. Others, such as the VPN protocol, firewall module, feature
 * catalog, scope service and start report, are appended to collections that can hold other
 * implementations too. The launcher group at the end depends on registrations in this method:
 * DefaultHydraLauncher needs HydraExecutablePathProvider and IHydraLogManager.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.ExtProc.Hydra;
using Foundation.Firewall.Modules;
using Foundation.Sdk;
using Foundation.Sdk.Features.Toggling;
using Foundation.Vpn.Reporting;

namespace Foundation.Vpn.Hydra
{
    /// <summary>
    /// Registers components and dependencies for the UnifiedSDK Hydra plugin.
    /// </summary>
    public sealed class HydraComponent : ICompositionComponent
    {
        #region Methods

        /// <summary>
        /// A null registrar is rejected before anything is registered.
        /// </summary>
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // Register Configuration
            registrar.RegisterSingleton<IHydraConfigurationValidator, HydraConfigurationValidator>();

            // Register Factory
            registrar.RegisterSingleton<IHydraConfigurationFactory, HydraConfigurationFactory>();

            // Register PreferredNetworkDevice
            registrar.RegisterSingleton<IPreferredNetworkDeviceProvider, PreferredNetworkDeviceProvider>();

            // VPN Protocol Providers
            registrar.AppendToSingletonCollection<IVpnProtocol, HydraPartnerProtocol>();

            // Register Firewall Rules
            registrar.AppendToSingletonCollection<IFirewallModule, HydraFirewallModule>();
            // HydraFirewallModule is registered twice: once in the firewall module collection, and
            // once as the single IHydraConsumeFirewallRules implementation.
            registrar.RegisterSingleton<IHydraConsumeFirewallRules, HydraFirewallModule>();

            // Register new Hydra launcher
            registrar.RegisterSingleton<HydraExecutablePathProvider>();
            // DefaultHydraLogManager and ExtProcConfiguration both take an IPathCatalog, which is
            // not registered in this method.
            registrar.RegisterSingleton<IHydraLogManager, DefaultHydraLogManager>();
            // DefaultHydraLauncher's constructor arguments are the path provider and the log
            // manager registered on the two lines above.
            registrar.RegisterSingleton<IHydraLauncher, DefaultHydraLauncher>();
            registrar.RegisterSingleton<IExtProcConfiguration, ExtProcConfiguration>();

            registrar.AppendToSingletonCollection<IFeatureToggleCatalog, HydraFeatureCatalog>();

            registrar.RegisterSingleton<INetworkInterfaceConfiguration, NetworkInterfaceConfigurationManager>();

            // Registered as a collection entry rather than by its own interface, so whatever uses
            // IContainerScopeService sees it only alongside the other entries.
            registrar.AppendToSingletonCollection<IContainerScopeService, HydraConfigurationCachingService>();

            registrar.AppendToSingletonCollection<IProtocolConnectionStartReport, HydraProtocolConnectionStartReport>();
        }

        #endregion Methods
    }
}
