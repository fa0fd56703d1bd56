using System;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Backend.Common;
using Foundation.Common.Data;
using Foundation.Common.Rpc.Authentication.Vpn;
using Foundation.Common.Rpc.Subscription;
using Foundation.Common.Web;
using Newtonsoft.Json;

namespace Foundation.UnifiedApi
{
    /// <summary>
    /// Client of the account backend: each call is one JSON request to a resource under the
    /// endpoint, with the account's token and the client metadata; answers that are not a success
    /// throw UnifiedApiException. Every completed call raises OperationInvoked, every failed one
    /// also InvocationFailed.
    /// </summary>
    public sealed class UnifiedApiClient : IApiInvocationFailureObservable, IDisposable
    {
        /// <summary>
        /// Passed once to the channel factory. Updating the base address later does not change it.
        /// </summary>
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(30);
        private readonly IValueProvider<Uri> endpoint;
        private readonly ClientMetadata metadata;
        private readonly IUnifiedApiCustomHeaderInjecting headerInjecting;
        private readonly IHttpChannel channel;
        private readonly object sync = new object();
        /// <summary>
        /// The last address handed to the channel; it is read and written only under sync.
        /// </summary>
        private Uri currentBaseAddress;

        public UnifiedApiClient([NotNull] IValueProvider<Uri> endpoint, [NotNull] IHttpChannelFactory channelFactory, [NotNull] ClientMetadata metadata, [NotNull] IUnifiedApiCustomHeaderInjecting headerInjecting)
        {
            this.endpoint = Check.NotNull(endpoint, nameof(endpoint));
            Check.NotNull(channelFactory, nameof(channelFactory));
            this.metadata = Check.NotNull(metadata, nameof(metadata));
            this.headerInjecting = Check.NotNull(headerInjecting, nameof(headerInjecting));

            // The endpoint is read here only to build the channel. Later values are applied per
            // request in InvokeAsync.
            currentBaseAddress = endpoint.Value;
            channel = channelFactory.Create(currentBaseAddress, new ChannelParameters { Timeout = RequestTimeout });
        }

        public event EventHandler<ApiOperationInvokedEventArgs> OperationInvoked;

        public event EventHandler<ApiOperationInvokedEventArgs> InvocationFailed;

        public Task<SubscriptionStatus> SignIn(SignInInfo info) => SignIn(info, null);

        /// <summary>
        /// The continuation gets the operation metadata after a successful answer is read and
        /// before OperationInvoked. It is never run for a failed call.
        /// </summary>
        public Task<SubscriptionStatus> SignIn(SignInInfo info, Func<IApiOperationMetadata, Task> continuation) =>
            InvokeAsync<SubscriptionStatus>("auth/signin", info, continuation, CancellationToken.None);

        public Task<SubscriptionStatus> SignIn(string token) => SignIn(token, null);

        public Task<SubscriptionStatus> SignIn(string token, Func<IApiOperationMetadata, Task> continuation) =>
            InvokeAsync<SubscriptionStatus>("auth/signin/token", new { token }, continuation, CancellationToken.None);

        public Task<SubscriptionStatus> SignOut() => SignOut(null);

        public Task<SubscriptionStatus> SignOut(Func<IApiOperationMetadata, Task> continuation) =>
            InvokeAsync<SubscriptionStatus>("auth/signout", null, continuation, CancellationToken.None);

        public Task SetPassword(string password) => SetPassword(password, null);

        public Task SetPassword(string password, Func<IApiOperationMetadata, Task> continuation) =>
            InvokeAsync<object>("account/password", new { password }, continuation, CancellationToken.None);

        public Task PassWatchCreate(Func<IApiOperationMetadata, Task> continuation) =>
            InvokeAsync<object>("passwatch/create", null, continuation, CancellationToken.None);

        public Task<DeviceLinkStatus> LinkDevice(string email) =>
            InvokeAsync<DeviceLinkStatus>("device/link", new { email }, null, CancellationToken.None);

        public Task<DeviceLinkStatus> MagicLinkRequest(string email) =>
            InvokeAsync<DeviceLinkStatus>("auth/magiclink", new { email }, null, CancellationToken.None);

        public Task<PurchaseReceipt> Purchase(string plan, PaymentDetails details) =>
            InvokeAsync<PurchaseReceipt>("subscription/purchase", new { plan, details }, null, CancellationToken.None);

        public Task<PurchaseReceipt> SubmitUpsellDecision(UpsellProduct product, bool accept) =>
            InvokeAsync<PurchaseReceipt>("subscription/upsell", new { product, accept }, null, CancellationToken.None);

        public Task<SubscriptionStatus> QuerySubscription() => QuerySubscription(CancellationToken.None);

        public Task<SubscriptionStatus> QuerySubscription(CancellationToken token) =>
            InvokeAsync<SubscriptionStatus>("subscription/status", null, null, token);

        public Task<SubscriptionConfiguration> QuerySubscriptionConfiguration() => QuerySubscriptionConfiguration(CancellationToken.None);

        public Task<SubscriptionConfiguration> QuerySubscriptionConfiguration(CancellationToken token) =>
            InvokeAsync<SubscriptionConfiguration>("subscription/configuration", null, null, token);

        /// <summary>
        /// An empty answer body yields null rather than throwing.
        /// </summary>
        public async Task<string> QueryServiceDiscovery(string country) =>
            (await InvokeAsync<ServiceDiscoveryAnswer>("servicediscovery", new { country }, null, CancellationToken.None).ConfigureAwait(false))?.Content;

        public Task<Bandwidth> QueryBandwidthFor24Hours() => QueryBandwidthFor24Hours(CancellationToken.None);

        public Task<Bandwidth> QueryBandwidthFor24Hours(CancellationToken token) =>
            InvokeAsync<Bandwidth>("bandwidth/24h", null, null, token);

        public Task<BandwidthStatus> SubmitBandwidthLimitReached() => SubmitBandwidthLimitReached(null, CancellationToken.None);

        public Task<BandwidthStatus> SubmitBandwidthLimitReached(Func<IApiOperationMetadata, Task> continuation) => SubmitBandwidthLimitReached(continuation, CancellationToken.None);

        public Task<BandwidthStatus> SubmitBandwidthLimitReached(CancellationToken token) => SubmitBandwidthLimitReached(null, token);

        public Task<BandwidthStatus> SubmitBandwidthLimitReached(Func<IApiOperationMetadata, Task> continuation, CancellationToken token) =>
            InvokeAsync<BandwidthStatus>("bandwidth/limitreached", null, continuation, token);

        public Task AcknowledgeImc(string id) =>
            InvokeAsync<object>("imc/acknowledge", new { id }, null, CancellationToken.None);

        public Task<string> QueryVpnAuthenticationToken() => QueryVpnAuthenticationToken(CancellationToken.None);

        /// <summary>
        /// Asks for the JWT type and returns only its Jwt. The result is null when the answer body
        /// is empty.
        /// </summary>
        public async Task<string> QueryVpnAuthenticationToken(CancellationToken token) =>
            (await QueryVpnAuthentication(VpnAuthenticationTokenType.JWT, null, token).ConfigureAwait(false))?.Jwt;

        /// <summary>
        /// The tag goes into the event args unchanged. The tracking service ignores any call whose
        /// tag is not a UnifiedAuthenticationAttemptID.
        /// </summary>
        public Task<VpnAuthenticationResult> QueryVpnAuthentication(VpnAuthenticationTokenType authenticationTokenType, object tag, CancellationToken cancellationToken) =>
            InvokeAsync<VpnAuthenticationResult>("vpn/authentication", new { type = authenticationTokenType.ToString() }, null, cancellationToken, tag);

        public Task<RedeemStatus> SubmitRedeemRequest(RedeemInfo redeemInfo) => SubmitRedeemRequest(redeemInfo, CancellationToken.None);

        public Task<RedeemStatus> SubmitRedeemRequest(RedeemInfo redeemInfo, CancellationToken cancellationToken) =>
            InvokeAsync<RedeemStatus>("subscription/redeem", redeemInfo, null, cancellationToken);

        public Task<GoogleSigninStatus> SubmitGoogleSigninRequest(GoogleSigninInfo googleSigninInfo) => SubmitGoogleSigninRequest(googleSigninInfo, CancellationToken.None);

        public Task<GoogleSigninStatus> SubmitGoogleSigninRequest(GoogleSigninInfo googleSigninInfo, CancellationToken cancellationToken) =>
            InvokeAsync<GoogleSigninStatus>("auth/google", googleSigninInfo, null, cancellationToken);

        public Task<SupportChatConfig> QuerySupportChatConfig(SupportChatParameters supportChatParameters) => QuerySupportChatConfig(supportChatParameters, CancellationToken.None);

        public Task<SupportChatConfig> QuerySupportChatConfig(SupportChatParameters supportChatParameters, CancellationToken token) =>
            InvokeAsync<SupportChatConfig>("support/chat", supportChatParameters, null, token);

        public Task<SubscriptionStatus> SubmitAVUserSignInRequest(AVUserSignInInfo avUserSignInInfo) => SubmitAVUserSignInRequest(avUserSignInInfo, CancellationToken.None);

        public Task<SubscriptionStatus> SubmitAVUserSignInRequest(AVUserSignInInfo avUserSignInInfo, CancellationToken token) =>
            InvokeAsync<SubscriptionStatus>("auth/signin/av", avUserSignInInfo, null, token);

        public Task<EliteToken> GetJwtToken(EliteTokenRequest eliteTokenRequest) => GetJwtToken(eliteTokenRequest, CancellationToken.None);

        public Task<EliteToken> GetJwtToken(EliteTokenRequest eliteTokenRequest, CancellationToken cancellationToken) =>
            InvokeAsync<EliteToken>("auth/jwt", eliteTokenRequest, null, cancellationToken);

        /// <summary>
        /// Only the channel is disposed; event subscribers stay attached.
        /// </summary>
        public void Dispose() => channel.Dispose();

        private async Task<T> InvokeAsync<T>(string resource, object body, Func<IApiOperationMetadata, Task> continuation, CancellationToken cancellationToken, object tag = null)
        {
            // Taken before the endpoint read and the lock, so Duration includes the time spent
            // waiting for sync.
            var started = DateTime.UtcNow;
            // Read once per call, so the request and args.Address use the same base even if the
            // provider changes mid-call.
            var baseAddress = endpoint.Value;

            // The endpoint moves to another domain when the antiblocking rotation cycles it.
            lock (sync)
            {
                // Uri's == compares addresses, not references, so an equal but new Uri does not
                // touch the channel.
                if (baseAddress != currentBaseAddress)
                {
                    channel.UpdateBaseAddress(baseAddress);
                    currentBaseAddress = baseAddress;
                }
            }

            var args = new ApiOperationInvokedEventArgs
            {
                OperationName = resource,
                Resource = resource,
                Tag = tag,
                Address = new Uri(baseAddress, resource)
            };

            try
            {
                // A null body is sent as the empty JSON object "{}", never as an empty payload.
                using var content = new StringContent(body == null ? "{}" : JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                using var request = channel.CreateRequest(HttpMethod.Post, resource, content);

                // The injected headers are a per-request snapshot and are added before the fixed
                // headers below.
                foreach (var header in headerInjecting.GetHeaders())
                {
                    request.WithHeader(header.Key, header.Value);
                }

                // The token is read anew for every request. A missing provider, null or empty
                // token sends no Authorization header.
                var token = metadata.AuthorizationToken?.Value;
                if (!string.IsNullOrEmpty(token))
                {
                    request.WithHeader("Authorization", "Bearer " + token);
                }

                // A missing version or device id is sent as an empty header rather than omitted.
                request.WithHeader("X-Client-Version", metadata.ProductVersion?.ToString() ?? string.Empty);
                request.WithHeader("X-Device-Id", metadata.DeviceId ?? string.Empty);
                // Without a set language, the current UI culture's two-letter code is sent, for
                // example "en".
                request.WithHeader("Accept-Language", metadata.Language ?? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);

                using var response = await request.Invoke(cancellationToken).ConfigureAwait(false);
                // Metadata, status and duration are filled before the status check, so failure
                // events carry them too.
                args.Metadata = response.Metadata;
                args.StatusCode = response.StatusCode;
                args.Duration = DateTime.UtcNow - started;

                if (!response.IsSuccessStatusCode)
                {
                    // When the error body reads as null, the code falls back to
                    // CoreErrorCodeUnknown (1). The message then names the resource and status,
                    // for example "The request 'auth/jwt' failed with 500.".
                    var error = await response.Deserialize<ErrorAnswer>().ConfigureAwait(false);
                    throw new UnifiedApiException(error?.Code ?? (int)ErrorCode.CoreErrorCodeUnknown, resource, error?.Message ?? $"The request '{resource}' failed with {(int)response.StatusCode}.", response.Metadata);
                }

                var result = await response.Deserialize<T>().ConfigureAwait(false);

                // A throwing continuation sends the call down the failure path, even though the
                // backend answered with success.
                if (continuation != null)
                {
                    await continuation(args).ConfigureAwait(false);
                }

                OperationInvoked?.Invoke(this, args);
                return result;
            }
            catch (Exception exception) when (!(exception is OperationCanceledException))
            {
                // Cancellation is not caught, so a cancelled call raises neither event and
                // propagates unchanged.
                args.Exception = exception;
                // Keeps the duration measured at the response if one arrived. Otherwise it
                // measures up to the failure.
                args.Duration ??= DateTime.UtcNow - started;
                // A failed call raises both events, OperationInvoked first.
                OperationInvoked?.Invoke(this, args);
                InvocationFailed?.Invoke(this, args);

                // Backend errors keep their type. Anything else is wrapped in ApiChannelException
                // with the response metadata, which is null if no response arrived. That covers
                // transport, deserialization and continuation failures.
                if (exception is UnifiedApiException)
                {
                    throw;
                }

                throw new ApiChannelException($"The request '{resource}' failed: {exception.Message}", args.Metadata, exception);
            }
        }

        /// <summary>
        /// Shape of an error answer's body. A body without "code" reads as 0.
        /// </summary>
        private sealed class ErrorAnswer
        {
            [JsonProperty("code")]
            public int Code { get; set; }

            [JsonProperty("message")]
            public string Message { get; set; }
        }

        private sealed class ServiceDiscoveryAnswer
        {
            [JsonProperty("content")]
            public string Content { get; set; }
        }
    }
}
