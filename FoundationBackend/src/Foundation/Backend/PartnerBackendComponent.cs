/*
 * Registers the partner SDK client, its configuration, client metadata and the local configuration
 * loader as singletons, and appends a bootstrapper to the IContainerScopeService collection.
 */
namespace Foundation.Backend
{
    using Composition;
    using UnifiedSdk;
    using UnifiedSdk.PartnerApiConfiguration;
    using Annotations;

    public sealed class PartnerBackendComponent : ICompositionComponent
    {
        public void Register([ValidatedNotNull] ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // This is registered by its concrete type, so the container has to supply a product
            // instance, a computer system and a value provider catalog to its constructor.
            registrar.RegisterSingleton<ClientMetadata>();
            registrar.RegisterSingleton<IPartnerApiClientConfiguration, PartnerApiClientConfiguration>();
            registrar.RegisterSingleton<IUnifiedSdkApiClient, UnifiedSdkApiClient>();
            registrar.RegisterSingleton<ILocalConfigurationLoader, LocalConfigurationLoader>();
            registrar.AppendToSingletonCollection<IContainerScopeService, UnifiedSdkModuleBootstrapper>();
        }
    }
}
