/*
 * Registers the backend API client with the composition registrar, along with its configuration,
 * domain rotation, authorization token cache and custom header injection, all as singletons.
 */
namespace Foundation.Backend
{
    using Elite;
    using Composition;
    using Antiblocking;
    using UnifiedApi;
    using Annotations;

    public sealed class BackendComponent : ICompositionComponent
    {
        public void Register([ValidatedNotNull] ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // This array form maps both configuration interfaces to ApiClientConfiguration in one
            // call, while each of the other registrations names a single interface.
            registrar.RegisterSingleton(new[] { typeof(IApiClientConfiguration), typeof(IApiClientConfigurationInternal) }, typeof(ApiClientConfiguration));
            registrar.RegisterSingleton<IApiClient, ApiClient>();
            registrar.RegisterSingleton<IAntiblockingDomainRotator, AntiblockingDomainRotator>();
            registrar.RegisterSingleton<IApiClientAuthorizationTokenCache, ApiClientAuthorizationTokenCache>();
            registrar.RegisterSingleton<IUnifiedApiCustomHeaderInjecting, UnifiedApiCustomHeaderInjector>();
        }
    }
}
