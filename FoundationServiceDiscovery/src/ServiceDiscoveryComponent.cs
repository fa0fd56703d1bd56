/*
 * Registers the service discovery services with the composition registrar. These cover the
 * embedded, quirked and web configuration sources, the engine, cache, controls relay, domain
 * fetching, reporting and the partner and unified protocol discoverers. Three of them are also
 * added as container-scope services. Four of the services are then wrapped in decorators that
 * record, in each section's custom data, where the section came from.
 */
namespace Foundation.ServiceDiscovery
{
    using Foundation.Composition;
    using Foundation.ServiceDiscovery.Internal;
    using Foundation.ServiceDiscovery.Internal.Attribution;
    using static Foundation.ServiceDiscovery.Internal.Embedded.ServiceDiscoveryResource;
    using Foundation.ServiceDiscovery.Configuration;
    using Foundation.ServiceDiscovery.Configuration.Partner;
    using Foundation.ServiceDiscovery.Configuration.UnifiedProtocols;
    using Foundation.ServiceDiscovery.Internal.Web;
    using Foundation.ServiceDiscovery.Internal.Web.Reporting;

    /// <summary>
    ///     • Registers services for service discovery.
    /// </summary>
    public sealed class ServiceDiscoveryComponent : Foundation.Composition.ICompositionComponent
    {
        public void Register(Foundation.Composition.ICompositionRegistrar registrar)
        {
            // A null registrar throws before any registration is made.
            Foundation.Annotations.Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IEmbeddedConfiguration, EmbeddedConfiguration>();
            registrar.RegisterSingleton<IConfigurationDistributionApi, WebConfigurationDistributionApi>();

            // ServiceDiscoveryEngine is registered as a singleton under all three interfaces, so
            // discovery, section updates and events are served by the engine type.
            registrar.RegisterSingleton(new[] { typeof(IConfigurationDiscoverer), typeof(ISectionUpdater), typeof(IServiceDiscoveryEvents) }, typeof(ServiceDiscoveryEngine));

            registrar.RegisterSingleton<IServiceDiscoveryCache, ServiceDiscoveryCache>();
            registrar.RegisterSingleton<IServiceDiscoveryParametersFiller, ServiceDiscoveryParametersFiller>();

            registrar.RegisterSingleton<IServiceDiscoveryControls, ServiceDiscoveryControlsRelay, ServiceDiscoveryControlsRelay>();

            // ServiceDiscoveryDriver is registered twice, once in the container-scope collection
            // and once as the batched discoverer.
            registrar.AppendToSingletonCollection<Foundation.Composition.IContainerScopeService, ServiceDiscoveryDriver>();
            registrar.RegisterSingleton<IBatchedConfigurationDiscoverer, ServiceDiscoveryDriver>();

            registrar.RegisterSingleton<ICdmsHttpChannel, CdmsHttpChannel>();

            registrar.RegisterSingleton<ICertificateValidationContext, CertificateValidationContext>();
            registrar.RegisterSingleton<ICdmsDomainsSource, CdmsDomainsRelay, CdmsDomainsRelay>();
            registrar.RegisterSingleton<IServiceDiscoveryDomainsFetchSource, ServiceDiscoveryDomainsFetchSource>();
            registrar.RegisterSingleton<IServiceDiscoveryApiVersionProvider, DefaultServiceDiscoveryApiVersionProvider>();
            // Quirked configuration lets local quirk entries supply sections; it is decorated for
            // attribution further down.
            registrar.RegisterSingleton<IQuirkedConfiguration, QuirkedConfiguration>();

            // The domains fetch service joins the driver and the premium trigger as
            // container-scope services.
            registrar.AppendToSingletonCollection<Foundation.Composition.IContainerScopeService, CdmsDomainsFetchService>();

            registrar.RegisterSingleton<ISdApiReportingService, SdApiReportingService>();

            // Partner API and unified protocol settings each get their own typed discoverer.
            registrar.RegisterSingleton<IServiceConfigurationDiscoverer<PartnerApi>, PartnerApiDiscoverer>();
            registrar.RegisterSingleton<IServiceConfigurationDiscoverer<UnifiedProtocolsSettings>, UnifiedProtocolsSettingsDiscoverer>();
            registrar.RegisterSingleton<Unified.Authentication.IUnifiedSDAuthenticationService, Unified.Authentication.UnifiedSDAuthenticationService>();
            registrar.RegisterSingleton<Unified.Configuration.IConfigurationProvider, Unified.Configuration.UnifiedSDConfigurationProvider>();

            // The trigger resolves IServiceDiscoveryControls, registered above, to request an
            // update whenever the IsPremium value changes.
            registrar.AppendToSingletonCollection<Foundation.Composition.IContainerScopeService, IsPremiumChangedServiceDiscoveryTrigger>();

            //── Observables ───────────────────────────────────

            registrar.RegisterSingleton<ServiceDiscoveryObservables>();

            //── Attribution ───────────────────────────────────

            /**
             *  The only way to identify the source of the section is by inspecting its custom data.
             *  For that reason, we need to decorate the EmbeddedConfiguration and the QuirkedConfiguration.
             */
            
            registrar.RegisterSingletonDecorator<IEmbeddedConfiguration, SectionSourceAttributionEmbeddedConfigurationDecorator>();
            // Each decorator here targets an interface registered earlier in this method, so every
            // decorated service already has an implementation to wrap.
            registrar.RegisterSingletonDecorator<IQuirkedConfiguration, SectionSourceAttributionQuirkedConfigurationDecorator>();
            
            /**
             *  These decorators work by setting the source in the section's custom data.
             *  For that reason it is important that they perform their job *after* the embedded configuration/quirked configuration,
             *  as well as the web api have already set that information.
             */
            
            registrar.RegisterSingletonDecorator<IServiceDiscoveryCache, SectionSourceAttributionCacheDecorator>();
            registrar.RegisterSingletonDecorator<IConfigurationDistributionApi, SectionSourceAttributionApiDecorator>();
        }
    }
}
