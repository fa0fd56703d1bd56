/*
 * Wraps a UnifiedApiClient behind the IApiClient interface and forwards each public operation
 * except Dispose to it unchanged. The constructor builds the inner client from the configuration's
 * endpoint and metadata, then installs an antiblocking domain rotator session on it. Events the
 * inner client raises are re-raised from this wrapper. Dispose undoes the setup: it uninstalls the
 * rotator session, detaches the event relay and disposes the inner client.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Backend.Antiblocking;
using Foundation.Backend.Common;
using Foundation.Common.Rpc.Authentication.Vpn;
using Foundation.Common.Rpc.Subscription;
using Foundation.Common.Web;
using Foundation.ServiceDiscovery.Configuration.Gpr;
using Foundation.UnifiedApi;
using JetBrains.Annotations;
using CanBeNullAttribute = JetBrains.Annotations.CanBeNullAttribute;

namespace Foundation.Backend.Elite
{
    internal sealed class ApiClient : IApiClient
    {
        /// <summary>
        /// The default endpoint sequences are copied into arrays once, when the type is
        /// initialized, so every reader shares one snapshot.
        /// </summary>
        internal static readonly Uri[] DefaultDirectEndpoints = UApi.Default.Endpoints.Direct.ToArray();

        internal static readonly Uri[] DefaultBypassEndpoints = UApi.Default.Endpoints.Bypass.ToArray();

        /// <summary>
        /// The client that does all the real work; this instance creates it and disposes it in
        /// Dispose.
        /// </summary>
        private readonly UnifiedApiClient _unifiedApiClient;

        /// <summary>
        /// Kept after construction so Dispose can give the session back to the same rotator that
        /// issued it.
        /// </summary>
        private readonly IAntiblockingDomainRotator _antiblockingDomainRotator;

        /// <summary>
        /// The session returned by Install; it is passed back to Uninstall when the client is
        /// disposed.
        /// </summary>
        private IAntiblockingDomainRotatorSession _antiblockingDomain;

        public ApiClient(
            IApiClientConfigurationInternal configuration,
            IHttpChannelFactory channelFactory,
            IAntiblockingDomainRotator domainRotator,
            IUnifiedApiCustomHeaderInjecting apiCustomHeaderInjecting)
        {
            // The rotator is checked and stored first; configuration and the header injector are
            // checked next because the inner client is built from them.
            _antiblockingDomainRotator = Check.NotNull(domainRotator, nameof(domainRotator));

            Check.NotNull(configuration, nameof(configuration));
            Check.NotNull(apiCustomHeaderInjecting, nameof(apiCustomHeaderInjecting));

            // CreateMetadata is called once here, so the inner client keeps the metadata produced
            // at construction time.
            _unifiedApiClient = new UnifiedApiClient(
                configuration.Endpoint,
                channelFactory,
                configuration.CreateMetadata(),
                apiCustomHeaderInjecting);

            // Install needs the finished inner client, so it must come after construction; the
            // configuration's DomainCycler is handed to the rotator with it.
            _antiblockingDomain = _antiblockingDomainRotator.Install(_unifiedApiClient, configuration.DomainCycler);
            // The event relay is attached last, once the rotator session is in place.
            _unifiedApiClient.OperationInvoked += OnOperationInvoked;
        }

        /// <summary>
        /// Subscribers receive this wrapper as the sender, never the inner client, even though the
        /// inner client raises the event.
        /// </summary>
        public event EventHandler<ApiOperationInvokedEventArgs> OperationInvoked;

        /// <summary>
        /// The null-conditional invoke means an event raised while nobody is subscribed is dropped
        /// without an exception.
        /// </summary>
        private void OnOperationInvoked(object sender, ApiOperationInvokedEventArgs e) =>
            OperationInvoked?.Invoke(this, e);

        public Task<SubscriptionStatus> SignIn(SignInInfo info) => _unifiedApiClient.SignIn(info);
        
        /// <summary>
        /// Continuation overloads pass the callback to the inner client unchanged; this wrapper
        /// never calls it itself.
        /// </summary>
        public Task<SubscriptionStatus> SignIn(SignInInfo info, Func<IApiOperationMetadata, Task> continuation) =>
            _unifiedApiClient.SignIn(info, continuation);

        /// <summary>
        /// The token may be null and is forwarded as is.
        /// </summary>
        public Task<SubscriptionStatus> SignIn([CanBeNull] string token) => _unifiedApiClient.SignIn(token);

        public Task<SubscriptionStatus> SignIn([CanBeNull] string token, Func<IApiOperationMetadata, Task> continuation) =>
            _unifiedApiClient.SignIn(token, continuation);

        public Task<SubscriptionStatus> SignOut() => _unifiedApiClient.SignOut();

        public Task<SubscriptionStatus> SignOut(Func<IApiOperationMetadata, Task> continuation) =>
            _unifiedApiClient.SignOut(continuation);
        
        public Task SetPassword([CanBeNull] string password) => _unifiedApiClient.SetPassword(password);

        public Task SetPassword([CanBeNull] string password, Func<IApiOperationMetadata, Task> continuation) =>
            _unifiedApiClient.SetPassword(password, continuation);
        
        /// <summary>
        /// The parameterless form passes an explicit null continuation to the inner client's single
        /// PassWatchCreate method.
        /// </summary>
        public Task PassWatchCreate() => _unifiedApiClient.PassWatchCreate(null);

        public Task PassWatchCreate(Func<IApiOperationMetadata, Task> continuation) =>
            _unifiedApiClient.PassWatchCreate(continuation);

        public Task<DeviceLinkStatus> LinkDevice(string email) => _unifiedApiClient.LinkDevice(email);
        
        public Task<DeviceLinkStatus> MagicLinkRequest(string email) =>
            _unifiedApiClient.MagicLinkRequest(email);
        
        public Task<PurchaseReceipt> Purchase(string plan, PaymentDetails details) =>
            _unifiedApiClient.Purchase(plan, details);
        
        public Task<PurchaseReceipt> SubmitUpsellDecision(UpsellProduct product, bool accept) =>
            _unifiedApiClient.SubmitUpsellDecision(product, accept);

        public Task<SubscriptionStatus> QuerySubscription() => _unifiedApiClient.QuerySubscription();

        /// <summary>
        /// Overloads that take a CancellationToken forward it, and the ones without a token call
        /// the inner overloads that have no token parameter.
        /// </summary>
        public Task<SubscriptionStatus> QuerySubscription(CancellationToken token) =>
            _unifiedApiClient.QuerySubscription(token);

        public Task<SubscriptionConfiguration> QuerySubscriptionConfiguration() =>
            _unifiedApiClient.QuerySubscriptionConfiguration();

        public Task<SubscriptionConfiguration> QuerySubscriptionConfiguration(CancellationToken token) =>
            _unifiedApiClient.QuerySubscriptionConfiguration(token);

        public Task<string> QueryServiceDiscovery(string country) =>
            _unifiedApiClient.QueryServiceDiscovery(country);

        public Task<Bandwidth> QueryBandwidthFor24Hours() =>
            _unifiedApiClient.QueryBandwidthFor24Hours();

        public Task<Bandwidth> QueryBandwidthFor24Hours(CancellationToken token) =>
            _unifiedApiClient.QueryBandwidthFor24Hours(token);

        public Task<BandwidthStatus> SubmitBandwidthLimitReached() =>
            _unifiedApiClient.SubmitBandwidthLimitReached();

        /// <summary>
        /// The four SubmitBandwidthLimitReached overloads cover each pairing of continuation and
        /// cancellation token, and each maps to the inner overload with the same shape.
        /// </summary>
        public Task<BandwidthStatus> SubmitBandwidthLimitReached(Func<IApiOperationMetadata, Task> continuation) =>
            _unifiedApiClient.SubmitBandwidthLimitReached(continuation);

        public Task<BandwidthStatus> SubmitBandwidthLimitReached(CancellationToken token) =>
            _unifiedApiClient.SubmitBandwidthLimitReached(token);

        public Task<BandwidthStatus> SubmitBandwidthLimitReached(Func<IApiOperationMetadata, Task> continuation, CancellationToken token) =>
            _unifiedApiClient.SubmitBandwidthLimitReached(continuation, token);

        public Task AcknowledgeImc(string id) => _unifiedApiClient.AcknowledgeImc(id);

        public Task<string> QueryVpnAuthenticationToken() => _unifiedApiClient.QueryVpnAuthenticationToken();

        public Task<string> QueryVpnAuthenticationToken(CancellationToken token) =>
            _unifiedApiClient.QueryVpnAuthenticationToken(token);

        /// <summary>
        /// The tag is passed through as an untyped object; this wrapper neither reads nor changes
        /// it.
        /// </summary>
        public Task<VpnAuthenticationResult> QueryVpnAuthentication(VpnAuthenticationTokenType authenticationTokenType,
            object tag,
            CancellationToken cancellationToken) =>
            _unifiedApiClient.QueryVpnAuthentication(authenticationTokenType, tag, cancellationToken);

        public void Dispose()
        {
            // The session is uninstalled while the inner client is still alive, so the rotator can
            // release it before the client is disposed.
            _antiblockingDomainRotator.Uninstall(_antiblockingDomain);
            if (_unifiedApiClient != null)
            {
                // The handler is detached before disposal, so any OperationInvoked raised while
                // the inner client shuts down is not relayed to subscribers.
                _unifiedApiClient.OperationInvoked -= OnOperationInvoked;
                _unifiedApiClient.Dispose();
            }
        }

        /// <summary>
        /// The redeem, Google sign-in, support chat and AV sign-in pairs each offer a form with a
        /// cancellation token and one without, and both forms forward straight through.
        /// </summary>
        public Task<RedeemStatus> SubmitRedeemRequest(RedeemInfo redeemInfo, CancellationToken cancellationToken) =>
            _unifiedApiClient.SubmitRedeemRequest(redeemInfo, cancellationToken);

        public Task<RedeemStatus> SubmitRedeemRequest(RedeemInfo redeemInfo) =>
            _unifiedApiClient.SubmitRedeemRequest(redeemInfo);

        public Task<GoogleSigninStatus> SubmitGoogleSigninRequest(GoogleSigninInfo googleSigninInfo,
            CancellationToken cancellationToken) =>
            _unifiedApiClient.SubmitGoogleSigninRequest(googleSigninInfo, cancellationToken);

        public Task<GoogleSigninStatus> SubmitGoogleSigninRequest(GoogleSigninInfo googleSigninInfo) =>
            _unifiedApiClient.SubmitGoogleSigninRequest(googleSigninInfo);

        public Task<SupportChatConfig> QuerySupportChatConfig(SupportChatParameters supportChatParameters) =>
            _unifiedApiClient.QuerySupportChatConfig(supportChatParameters);

        public Task<SupportChatConfig> QuerySupportChatConfig(SupportChatParameters supportChatParameters,
            CancellationToken token) =>
            _unifiedApiClient.QuerySupportChatConfig(supportChatParameters, token);

        public Task<SubscriptionStatus> SubmitAVUserSignInRequest(AVUserSignInInfo avUserSignInInfo) =>
            _unifiedApiClient.SubmitAVUserSignInRequest(avUserSignInInfo);

        public Task<SubscriptionStatus> SubmitAVUserSignInRequest(AVUserSignInInfo avUserSignInInfo, CancellationToken token) =>
            _unifiedApiClient.SubmitAVUserSignInRequest(avUserSignInInfo, token);

        /// <summary>
        /// The JWT request goes to the inner client's GetJwtToken, and the EliteToken it returns is
        /// passed back unchanged.
        /// </summary>
        public Task<EliteToken> GetJwtToken(EliteTokenRequest eliteTokenRequest) =>
            _unifiedApiClient.GetJwtToken(eliteTokenRequest);

        public Task<EliteToken> GetJwtToken(EliteTokenRequest eliteTokenRequest, CancellationToken cancellationToken) =>
            _unifiedApiClient.GetJwtToken(eliteTokenRequest, cancellationToken);
    }    
}
