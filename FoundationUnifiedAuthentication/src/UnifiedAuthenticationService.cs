/*
 * Obtains an access token in two stages that share one attempt id: a VPN authentication query
 * through the API client, optionally preceded by a subscription query, then a unified SDK login
 * using that result's JWT and method. Each stage calls BeginOperation on the tracking service and
 * reports the backend, method and any exception to EndOperation in a finally block. Certain
 * failures in either stage reset the shared authorization token cache, and a missing-JWT error
 * also signs out. Failures are logged and rethrown.
 */
using Foundation.Annotations;
using Foundation.Backend.Elite;
using Foundation.Backend.UnifiedSdk;
using Foundation.Common;
using Foundation.Common.Rpc.Authentication.Partner;
using Foundation.Common.Rpc.Authentication.Vpn;
using Foundation.Common.Rpc.Subscription;
using Foundation.UnifiedApi;
using Foundation.UnifiedAuthentication.Tracking;
using NLog;
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using UnifiedSDK.Core.RPC.Vpn;
using UnifiedSDK.Tunnel.Model.Exceptions;

namespace Foundation.UnifiedAuthentication
{
	internal sealed class UnifiedAuthenticationService : IUnifiedAuthenticationService
	{
		private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
		private readonly IApiClient _apiClient;
		private readonly IUnifiedSdkApiClient _unifiedSdkApiClient;
		private readonly IUnifiedAuthenticationTrackingService _unifiedAuthenticationTrackingService;
		private readonly IApiClientAuthorizationTokenCache _apiClientAuthorizationTokenCache;

		public UnifiedAuthenticationService(
			IApiClient apiClient,
			IUnifiedSdkApiClient unifiedSdkApiClient,
			IUnifiedAuthenticationTrackingService unifiedAuthenticationTrackingService,
			IApiClientAuthorizationTokenCache apiClientAuthorizationTokenCache)
		{
			_apiClient = Check.NotNull(apiClient, nameof(apiClient));
			_unifiedSdkApiClient = Check.NotNull(unifiedSdkApiClient, nameof(unifiedSdkApiClient));
			_unifiedAuthenticationTrackingService = Check.NotNull(unifiedAuthenticationTrackingService, nameof(unifiedAuthenticationTrackingService));
			_apiClientAuthorizationTokenCache = Check.NotNull(apiClientAuthorizationTokenCache, nameof(apiClientAuthorizationTokenCache));
		}

		/// <summary>
		/// When set, transforms the JWT before it is sent to the unified SDK login; when null the
		/// JWT is sent unchanged.
		/// </summary>
		internal Func<string, string>? PartnerTokenFilter { get; set; }

		/// <summary>
		/// When true, QueryVpnAuthentication skips the subscription query that otherwise runs
		/// before the VPN authentication query.
		/// </summary>
		internal bool DoNotQuerySubscription { get; set; }

		/// <summary>
		/// Maps only OAuth and SessionTokens; any other method throws InvalidOperationException,
		/// which LoginAsync records as a failed partner operation and rethrows.
		/// </summary>
		private static PartnerAuthenticationMethod ConvertVpnAuthenticationMethodToPartnerAuthenticationMethod(VpnAuthenticationMethod e)
		{
			return e switch
			{
				VpnAuthenticationMethod.OAuth => PartnerAuthenticationMethod.OAuth,
				VpnAuthenticationMethod.SessionTokens => PartnerAuthenticationMethod.SessionTokens,
				_ => throw new InvalidOperationException()
			};
		}

		/// <summary>
		/// Both stages get the same attempt id so their tracking events can be correlated; the
		/// login stage runs only if the VPN query returned without throwing.
		/// </summary>
		public async Task<UnifiedAuthenticationResult> Authenticate(Reason reason)
		{
			try
			{
				var unifiedAuthenticationAttemptId = new UnifiedAuthenticationAttemptID(Guid.NewGuid());
				var vpnAuthenticationResult = await QueryVpnAuthentication(unifiedAuthenticationAttemptId, reason).ConfigureAwait(false);
				var partnerAuthenticationResult = await LoginAsync(unifiedAuthenticationAttemptId, vpnAuthenticationResult, reason).ConfigureAwait(false);
				return new UnifiedAuthenticationResult(partnerAuthenticationResult.AccessToken);
			}
			catch (Exception exception)
			{
				_logger.Error(exception, "Unable to authenticate");
				// A bare throw keeps the original stack trace after logging.
				throw;
			}
		}

		private async Task<VpnAuthenticationResult> QueryVpnAuthentication(UnifiedAuthenticationAttemptID attemptID, Reason reason)
		{
			// Declared outside the try so the finally block can report whichever exception ended
			// the operation; null means success.
			Exception? operationException = null;
			// Stays null when the query fails, so EndOperation then receives a null authentication
			// method.
			VpnAuthenticationResult? vpnAuthenticationResult = null;

			try
			{
				_unifiedAuthenticationTrackingService.BeginOperation(attemptID);

				if (!DoNotQuerySubscription)
				{
					await _apiClient.QuerySubscription();
				}

				vpnAuthenticationResult = await _apiClient.QueryVpnAuthentication(VpnAuthenticationTokenType.JWT, attemptID, CancellationToken.None);
				_logger.Debug("VPN authentication query succeeded");
				return vpnAuthenticationResult;
			}
			catch (UnifiedApiException unifiedApiException)
			{
				// Only a missing JWT authorization error flushes the cache and signs out; other
				// API errors leave the token in place.
				if (unifiedApiException.ErrorCode == (int)ErrorCode.CoreErrorCodeMissingJWTAuthorization)
				{
					await FlushTokenCache();
				}

				operationException = unifiedApiException;
				throw;
			}
			catch (Exception exception)
			{
				operationException = exception;
				throw;
			}
			finally
			{
				_unifiedAuthenticationTrackingService.EndOperation(
					TrackingEventType.Auth,
					attemptID,
					reason,
					AuthenticationBackend.Elite,
					vpnAuthenticationResult?.AuthenticationMethod,
					operationException);
			}
		}

		/// <summary>
		/// The local cache is reset before SignOut, so it is cleared even if SignOut throws; a
		/// SignOut failure is only logged, letting the caller's original exception propagate.
		/// </summary>
		private async Task FlushTokenCache()
		{
			ResetTokenCache();

			try
			{
				await _apiClient.SignOut();
			}
			catch (Exception exception)
			{
				_logger.Error(exception, "Unable to sign out.");
			}
		}

		private void ResetTokenCache()
		{
			_logger.Trace("Sign out");
			_apiClientAuthorizationTokenCache.Reset();
		}

		private async Task<PartnerAuthenticationResult> LoginAsync(
			UnifiedAuthenticationAttemptID attemptID,
			VpnAuthenticationResult vpnAuthenticationResult,
			Reason reason)
		{
			// Assigned only on the success path; both catch blocks rethrow, so the return after
			// finally is reached only when a value exists.
			PartnerAuthenticationResult partnerAuthenticationResult;
			Exception? operationException = null;

			try
			{
				_unifiedAuthenticationTrackingService.BeginOperation(attemptID);

				var partnerAuthenticationParameters = new PartnerAuthenticationParameters
				{
					AccessToken = ApplyPartnerTokenFilter(vpnAuthenticationResult.Jwt),
					AuthenticationMethod = ConvertVpnAuthenticationMethodToPartnerAuthenticationMethod(vpnAuthenticationResult.AuthenticationMethod)
				};
				var unifiedSdkLoginResponse = await _unifiedSdkApiClient.LoginAsync(partnerAuthenticationParameters, attemptID);
				_logger.Debug("Unified SDK authentication query succeeded.");
				partnerAuthenticationResult = new PartnerAuthenticationResult
				{
					AccessToken = unifiedSdkLoginResponse.AccessToken
				};
			}
			catch (UnifiedSDK.Tunnel.Model.Exceptions.BackendRequestException unifiedSdkBackendRequestException)
			{
				// Access denied or an unreachable tunnel server resets the local token cache but,
				// unlike the VPN stage, does not call SignOut.
				if (unifiedSdkBackendRequestException.Result == UnifiedSDK.Core.Model.Enums.ResponseResult.ERROR_CODE_ACCESS_DENIED ||
					unifiedSdkBackendRequestException.Result == UnifiedSDK.Core.Model.Enums.ResponseResult.ERROR_CODE_COULD_NOT_CONNECT_TUNNEL_SERVER)
				{
					ResetTokenCache();
				}

				operationException = unifiedSdkBackendRequestException;
				throw;
			}
			catch (Exception exception)
			{
				operationException = exception;
				throw;
			}
			finally
			{
				// The method is read from the input VPN result here, so it is reported even when
				// the login fails.
				_unifiedAuthenticationTrackingService.EndOperation(
					TrackingEventType.Auth,
					attemptID,
					reason,
					AuthenticationBackend.Partner,
					vpnAuthenticationResult.AuthenticationMethod,
					operationException);
			}

			return partnerAuthenticationResult;
		}

		private string ApplyPartnerTokenFilter(string vpnAccessToken)
		{
			return PartnerTokenFilter != null ? PartnerTokenFilter.Invoke(vpnAccessToken) : vpnAccessToken;
		}
	}
}
