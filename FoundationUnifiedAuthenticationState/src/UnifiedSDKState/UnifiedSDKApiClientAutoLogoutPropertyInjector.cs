using Foundation.Annotations;
using Foundation.Backend.UnifiedSdk;
using Foundation.Composition;
using Foundation.UnifiedAuthentication;

namespace Foundation.UnifiedAuthentication.State.UnifiedSDKState
{
    /// <summary>
    /// Class that injects the UnifiedAuthenticationStateService into the UnifiedSDKApiClientAutoLogoutDecorator container scope.
    /// </summary>
    internal class UnifiedSDKApiClientAutoLogoutPropertyInjector : IContainerScopeService
    {
        private readonly UnifiedSDKApiClientAutoLogoutDecorator _unifiedSdkApiClientAutoLogoutPropertyInjector;
        private readonly IUnifiedAuthenticationStateService _unifiedAuthenticationStateService;

        /// <summary>
        /// Class that injects the UnifiedAuthenticationStateService into the UnifiedSDKApiClientAutoLogoutDecorator container scope.
        /// </summary>
        public UnifiedSDKApiClientAutoLogoutPropertyInjector(IUnifiedSdkApiClient unifiedSdkApiClient,
            IUnifiedAuthenticationStateService unifiedAuthenticationStateService)
        {
            // The cast requires the container to resolve IUnifiedSdkApiClient to this decorator;
            // any other implementation throws InvalidCastException at construction.
            _unifiedSdkApiClientAutoLogoutPropertyInjector =
                (UnifiedSDKApiClientAutoLogoutDecorator) Check.NotNull(
                    unifiedSdkApiClient,
                    nameof(unifiedSdkApiClient));

            // Null is rejected here so Initialize never installs a missing service, which would
            // make the decorator's getter throw on logout.
            _unifiedAuthenticationStateService =
                Check.NotNull(unifiedAuthenticationStateService, nameof(unifiedAuthenticationStateService));
        }

        /// <summary>
        /// Initializes the UnifiedSDKApiClientAutoLogoutDecorator by setting the UnifiedAuthenticationStateService.
        /// </summary>
        public void Initialize()
        {
            // Property injection instead of constructor injection, so the decorator does not need
            // the state service when it is built; until this runs, auto-logout cannot work.
            _unifiedSdkApiClientAutoLogoutPropertyInjector.UnifiedAuthenticationStateService =
                _unifiedAuthenticationStateService;
        }
    }
}
