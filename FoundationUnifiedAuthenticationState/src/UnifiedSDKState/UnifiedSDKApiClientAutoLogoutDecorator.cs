using System;
using System.Threading.Tasks;
using Foundation.Backend.Common;
using Foundation.Backend.UnifiedSdk;
using Foundation.Backend.UnifiedSdk.NodeDiscovery;
using Foundation.Common.Rpc.Authentication.Partner;
using Foundation.UnifiedAuthentication;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Core.RPC.Vpn;
using UnifiedSDK.Tunnel.Model.Exceptions;

namespace Foundation.UnifiedAuthentication.State.UnifiedSDKState
{
    /// <summary>
    /// Decorator class for handling automatic logout on unauthorized actions.
    /// Implements the IUnifiedSdkApiClient interface and uses a UnifiedAuthenticationStateService
    /// to handle logging out when necessary.
    /// </summary>
    internal class UnifiedSDKApiClientAutoLogoutDecorator : IUnifiedSdkApiClient
    {
        private readonly IUnifiedSdkApiClient _unifiedSdkApiClient;
        /// <summary>
        /// Left mutable and unset by the constructor; the injector assigns it after construction,
        /// so calls before that have no sign-in state to log out through.
        /// </summary>
        private IUnifiedAuthenticationStateService _unifiedAuthenticationStateService;

        /// <summary>
        /// Decorator class for handling automatic logout on unauthorized actions.
        /// Implements the IUnifiedSdkApiClient interface and uses a UnifiedAuthenticationStateService
        /// to handle logging out when necessary.
        /// </summary>
        public UnifiedSDKApiClientAutoLogoutDecorator(IUnifiedSdkApiClient unifiedSdkApiClient)
        {
            _unifiedSdkApiClient = unifiedSdkApiClient;
        }

        /// <summary>
        /// Gets or sets the instance of the UnifiedAuthenticationStateService.
        /// Throws an InvalidOperationException if the instance is not set.
        /// </summary>
        /// <returns>The instance of the UnifiedAuthenticationStateService.</returns>
        public IUnifiedAuthenticationStateService UnifiedAuthenticationStateService
        {
            // A rejected token reaching here before injection surfaces as
            // InvalidOperationException from the logout path, replacing the backend exception.
            get => _unifiedAuthenticationStateService ?? throw new InvalidOperationException();
            set => _unifiedAuthenticationStateService = value;
        }

        /// <inheritdoc />
        public Task<LoginResponse> LoginAsync(PartnerAuthenticationParameters partnerAuthenticationParameters,
            object tag) => TryExecuteAsync(() => _unifiedSdkApiClient.LoginAsync(partnerAuthenticationParameters, tag));

        /// <inheritdoc />
        public VpnNodeDiscoveryResultBase ProvideVpnNodes(string partnerAccessToken, string virtualLocation,
            Protocol protocol, object tag) => TryExecute(() =>
            _unifiedSdkApiClient.ProvideVpnNodes(partnerAccessToken, virtualLocation, protocol, tag));

        private async Task<T> TryExecuteAsync<T>(Func<Task<T>> action)
        {
            try
            {
                // Awaiting inside the try is what lets faults of the returned task reach
                // HandleException; returning the task directly would skip it for asynchronous
                // failures.
                return await action();
            }
            catch (Exception ex)
            {
                // Runs before the rethrow so the user is already signed out when callers see the
                // exception.
                HandleException(ex);
                // Bare throw keeps the original stack trace; callers still get the backend
                // exception, logout is only a side effect.
                throw;
            }
        }

        private T TryExecute<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }
        
        /// <summary>
        /// Event that is raised when an API operation is invoked.
        /// </summary>
        public event EventHandler<ApiOperationInvokedEventArgs> OperationInvoked
        {
            // Subscriptions go straight to the wrapped client, so handlers see its sender, not
            // this decorator.
            add => _unifiedSdkApiClient.OperationInvoked += value;
            remove => _unifiedSdkApiClient.OperationInvoked -= value;
        }

        // the tunnel engine cannot handle authentication, here we redirect back unauthorized actions
        private void HandleException(Exception e)
        {
            if (e is BackendRequestException backendRequestException)
            {
                // Only these two results log out; every other failure, backend or not, passes
                // through without changing sign-in state.
                if (backendRequestException.Result == ResponseResult.AccessTokenIncomplete ||
                    backendRequestException.Result == ResponseResult.PartnerAccessTokenUnauthorized)
                {
                    UnifiedAuthenticationStateService.Logout();
                }
            }
        }
    }
}
