using Foundation.Annotations;
using Foundation.Backend.UnifiedSdk;
using Foundation.Composition;
using Foundation.UnifiedAuthentication.State.UnifiedSDKState;
using IUnifiedSDAuthenticationStateService = Foundation.ServiceDiscovery.Unified.Authentication.IUnifiedSDAuthenticationStateService;

namespace Foundation.UnifiedAuthentication.State
{
    /// <summary>
    /// Registers the partner sign-in state, and the decorator that signs out when the partner
    /// backend refuses the token.
    /// </summary>
    public sealed class UnifiedAuthenticationStateComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // One instance serves both interfaces, so partner and service-discovery logins share
            // the same lock and stored tokens.
            registrar.RegisterSingleton(new[] { typeof(IUnifiedAuthenticationStateService), typeof(IUnifiedSDAuthenticationStateService) }, typeof(UnifiedAuthenticationStateService));
            registrar.RegisterSingleton<IUnifiedSDAccessTokenSerializer, UnifiedSDAccessTokenSerializer>();
            // The prerequisites service takes IUnifiedSdkApiClient, so its node requests go
            // through this decorator.
            registrar.RegisterSingletonDecorator<IUnifiedSdkApiClient, UnifiedSDKApiClientAutoLogoutDecorator>();
            registrar.AppendToSingletonCollection<IContainerScopeService, UnifiedSDKApiClientAutoLogoutPropertyInjector>();
        }
    }
}
