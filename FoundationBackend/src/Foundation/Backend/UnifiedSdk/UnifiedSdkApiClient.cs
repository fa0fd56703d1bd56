/*
 * Wraps the partner backend reached through the shared SdkProvider.BackendProvider for two calls:
 * fetching VPN credentials, which are turned into a protocol-specific node discovery result, and
 * partner login. Both public calls follow the same pattern: run the request, remember and rethrow
 * any exception, and in a finally block raise OperationInvoked with response metadata when a
 * response object was produced. A boolean value provider for the custom HTTP client handler flag
 * is observed from construction until Dispose. Its value is copied onto the shared backend
 * provider on change and before each node request, unless secure streaming is enabled.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Backend.Common;
using Foundation.Backend.UnifiedSdk.NodeDiscovery;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Rpc.Authentication.Partner;
using Foundation.Common.Web;
using Foundation.Sdk.Features;
using NLog;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Core.RPC.Vpn;
using UnifiedSDK.Tunnel;
using UnifiedSDK.Tunnel.Model.Exceptions;

namespace Foundation.Backend.UnifiedSdk
{
    internal sealed class UnifiedSdkApiClient : IUnifiedSdkApiClient
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        [NotNull]
        private readonly ClientMetadata clientMetadata;

        [NotNull]
        private readonly IValueProvider<Bool> useCustomHttpClientHandler;

        /// <summary>
        /// Holds the subscription made in the constructor; Dispose releases it, which stops flag
        /// changes from reaching the backend provider.
        /// </summary>
        [NotNull]
        private readonly IDisposable useCustomHttpClientHandlerChangeSubscription;

        [NotNull]
        private readonly IFeatureManager featureManager;

        /// <summary>
        /// Backing delegate behind the OperationInvoked accessors; it is raised only through
        /// OnOperationInvoked, so subscriber failures are contained there.
        /// </summary>
        [CanBeNull]
        private event EventHandler<ApiOperationInvokedEventArgs> _operationInvoked;

        public event EventHandler<ApiOperationInvokedEventArgs> OperationInvoked
        {
            add => _operationInvoked += value;
            remove => _operationInvoked -= value;
        }

        public UnifiedSdkApiClient([NotNull] IValueProviderCatalog valueProviderCatalog, [NotNull] IFeatureManager featureManager, [NotNull] ClientMetadata clientMetadata)
        {
            this.clientMetadata = Check.NotNull(clientMetadata, nameof(clientMetadata));
            this.featureManager = Check.NotNull(featureManager, nameof(featureManager));

            this.useCustomHttpClientHandler = valueProviderCatalog.Get<Bool>("partnersdkApi-useCustomHttpClientHandler");
            // From here on, every change of the flag goes through
            // OnUseCustomHttpClientHandlerValueChanged.
            this.useCustomHttpClientHandler.TryObserveValueChanged(OnUseCustomHttpClientHandlerValueChanged, out useCustomHttpClientHandlerChangeSubscription);
        }

        private void OnUseCustomHttpClientHandlerValueChanged(object sender, ValueEventArgs<Bool> eventArgs)
        {
            // While secure streaming is enabled the flag is ignored, and the backend provider
            // keeps whatever handler setting it already has.
            if (!featureManager.IsFeatureEnabled(FeatureKeys.IsSecureStreamingEnabled))
            {
                SdkProvider.BackendProvider.UseCustomHttpClientHandler = (bool)eventArgs.Value;
            }
        }

        /// <summary>
        /// Only ends the flag subscription; event subscribers and the shared backend provider are
        /// left untouched.
        /// </summary>
        public void Dispose()
        {
            useCustomHttpClientHandlerChangeSubscription.Dispose();
        }

        public VpnNodeDiscoveryResultBase ProvideVpnNodes([NotNull] string partnerAccessToken, [CanBeNull] string virtualLocation, Protocol protocol, [CanBeNull] object tag)
        {
            VpnNodeDiscoveryResultBase result = null;
            Exception exception = null;
            ResponseMetadata metadata = null;

            try
            {
                // Applies the same rule as the change handler, but writes only when the current
                // flag differs from the provider's setting. This way each node request starts with
                // the configured handler choice.
                if (SdkProvider.BackendProvider.UseCustomHttpClientHandler != useCustomHttpClientHandler.Value && !featureManager.IsFeatureEnabled(FeatureKeys.IsSecureStreamingEnabled))
                {
                    SdkProvider.BackendProvider.UseCustomHttpClientHandler = (bool)useCustomHttpClientHandler.Value;
                }

                (metadata, result) = GetCredentialsAndCreateVpnNodeDiscoveryResult(partnerAccessToken, virtualLocation, protocol);
            }
            catch (Exception ex)
            {
                exception = ex;
                throw;
            }
            finally
            {
                // The result is assigned only after credentials were fetched and the discovery
                // result was built. A thrown exception, such as a non-OK backend result or an
                // unsupported protocol, leaves it null, so no event is raised.
                if (result != null)
                {
                    // Only fire the OperationInvoked event, if we completed a full backend request
                    var e = new ApiOperationInvokedEventArgs
                    {
                        OperationName = OperationNames.GetVpnNode,
                        Tag = tag,
                        Metadata = metadata
                    };
                    if (exception != null)
                    {
                        e.Exception = exception;
                    }

                    OnOperationInvoked(e);
                }
            }

            return result;
        }

        public async Task<LoginResponse> LoginAsync(PartnerAuthenticationParameters partnerAuthenticationParameters, object tag)
        {
            LoginResponse response = null;
            Exception exception = null;

            try
            {
                // The login request combines the partner access token, the authentication method
                // string and the client's time zone.
                response = await SdkProvider.BackendProvider.LoginAsync(new LoginRequest
                {
                    Token        = partnerAuthenticationParameters.AccessToken,
                    Method       = partnerAuthenticationParameters.AuthenticationMethod.GetAuthenticationString(),
                    TimeZone     = clientMetadata.TimeZone.Value // Please match format: Continent/City,  https://www.joda.org/joda-time/timezones.html
                });
            }
            catch (Exception e)
            {
                exception = e;
                throw;
            }
            finally
            {
                // Any non-null response counts here, whatever its result code; only a thrown call
                // leaves the response null.
                if (response != null)
                {
                    // Note: We still want to count partner requests, which did not succeed, so we do not check for success
                    // Only fire the OperationInvoked event, if we completed a full backend request
                    var e = new ApiOperationInvokedEventArgs
                    {
                       Metadata      = CreateResponseMetadata(response),
                       OperationName = OperationNames.Login,
                       Tag = tag
                    };
                    if (exception != null)
                    {
                        e.Exception = exception;
                    }
                    OnOperationInvoked(e);
                }
            }

            return response;
        }

        /// <summary>
        /// Returns null when the backend response has no metadata. A request URI that cannot be
        /// parsed becomes null instead of failing, and a missing duration becomes TimeSpan.Zero.
        /// The backend request id is copied into Properties under "requestId".
        /// </summary>
        [CanBeNull]
        private static ResponseMetadata CreateResponseMetadata(BackendResponse response)
        {
            ResponseMetadata responseMetadata = null;
            BackendMetadata backendMetadata = response.Metadata;

            if (backendMetadata != null)
            {
                if (!Uri.TryCreate(backendMetadata.RequestUri, UriKind.RelativeOrAbsolute, out Uri requestUri))
                {
                    requestUri = null;
                }

                responseMetadata = new ResponseMetadata
                {
                    Duration = backendMetadata.Duration ?? TimeSpan.Zero,
                    RequestUri = requestUri,
                    StatusCode = backendMetadata.StatusCode
                };

                ((IDictionary<string, object>)responseMetadata.Properties).Add("requestId", backendMetadata.RequestId);
            }

            return responseMetadata;
        }

        [NotNull]
        private static VpnNodeDiscoveryResultBase CreateVpnNodeDiscovery([CanBeNull] string partnerId, Protocol protocol, Credentials credentials)
        {
            // IkeV2 and OpenVpn both map to the Hydra result, WireGuard and IpSec each have their
            // own type. Any other protocol throws NotSupportedException, which propagates out of
            // ProvideVpnNodes.
            switch (protocol)
            {
                case Protocol.IkeV2:
                    return new HydraVpnNodeDiscoveryResult(partnerId, credentials);
                case Protocol.OpenVpn:
                    return new HydraVpnNodeDiscoveryResult(partnerId, credentials);
                case Protocol.WireGuard:
                    return new WireguardVpnNodeDiscoveryResult(partnerId, credentials);
                case Protocol.IpSec:
                    return new IpsecVpnNodeDiscoveryResult(partnerId, credentials);
                default:
                    throw new NotSupportedException($"Unsupported protocol '{protocol}'.");
            }
        }

        [NotNull]
        private (ResponseMetadata, VpnNodeDiscoveryResultBase) GetCredentialsAndCreateVpnNodeDiscoveryResult([NotNull] string partnerAccessToken, [CanBeNull] string virtualLocation, Protocol protocol)
        {
            var response = SdkProvider.BackendProvider.GetCredentials(clientMetadata.PartnerApiCarrierID, partnerAccessToken, virtualLocation, protocol, clientMetadata.ProductVersion.ToString(3), false);
            // Any result other than OK throws with the result code attached, so callers never
            // receive a discovery result built from a failed response.
            if (response.Result != ResponseResult.OK)
            {
                throw new BackendRequestException(response.Result, $"Failed to obtain partner credentials. Response result is '{response.Result}'.");
            }

            return (CreateResponseMetadata(response), CreateVpnNodeDiscovery(clientMetadata.PartnerApiCarrierID, protocol, response.Credentials));
        }

        /// <summary>
        /// Invoking a multicast delegate stops at the first subscriber that throws, so later
        /// subscribers are skipped for that event. The exception is logged and the caller's result
        /// is returned unchanged.
        /// </summary>
        private void OnOperationInvoked(ApiOperationInvokedEventArgs e)
        {
            try
            {
                _operationInvoked?.Invoke(this, e);
            }
            catch (Exception ex)
            {
                // We must not let any exceptions fly through our code when performing a partner API call
                Logger.Error(ex, "Handling the OperationInvoked event from the UnifiedSDK Client failed", "Will continue");
            }
        }
    }
}
