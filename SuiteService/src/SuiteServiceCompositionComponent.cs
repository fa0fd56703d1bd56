/*
 * Registers the service's components with the composition container: registry-backed data storage
 * and watching, value providers, an event bus, HTTP channels, and the application and host module
 * that start the service, plus its feature-toggle catalog.
 */
using Foundation.Annotations;

using Foundation.Composition;

using Foundation.Common.Data;
using Foundation.Common.Data.Persistence.Registry;
using Foundation.Common.Events;
using Foundation.Common.Web;

using Foundation.Sdk;
using Foundation.Sdk.Features.Toggling;

namespace Suite.Service
{
    public sealed class SuiteServiceCompositionComponent : ICompositionComponent
    {
        #region ICompositionComponent implementation

        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IRegistryDataContainerFactory, RegistryDataContainerFactory>();
            registrar.RegisterSingleton<IRegistryKeyFactory, RegistryKeyFactory>();
            registrar.RegisterSingleton<IRegistryWatchPool, RegistryWatchPool>();
            registrar.RegisterSingleton<IValueProviderCatalog, IValueProviderRegistrar, ValueProviderCatalog>();
            registrar.RegisterSingleton<IEventBus, EventBus>();

            registrar.RegisterSingleton<IHttpChannelMessageHandlerFactory, HttpChannelMessageHandlerFactory>();
            registrar.RegisterSingleton<IHttpChannelFactory, HttpChannelFactory>();

            // SuiteServiceApplication takes a SuiteServiceHostModule in its constructor, so that
            // module's registration below is needed for IApplication to resolve.
            registrar.RegisterSingleton<IApplication, SuiteServiceApplication>();
            registrar.RegisterSingleton<SuiteServiceHostModule>();


            // Appended to a collection rather than registered alone, so this catalog sits
            // alongside other IFeatureToggleCatalog entries instead of replacing them.
            registrar.AppendToSingletonCollection<IFeatureToggleCatalog, FeatureToggleCatalog>();
        }

        #endregion
    }
}
