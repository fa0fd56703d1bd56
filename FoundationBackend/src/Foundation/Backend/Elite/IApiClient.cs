/*
 * Declares the asynchronous backend API client for sign-in and sign-out, passwords, device
 * linking, purchases and upsells, subscription, bandwidth and service-discovery queries, VPN
 * authentication, redeeming, Google sign-in, support chat and JWT tokens. Every method returns a
 * Task. Many operations come as overload families: a plain form, a form taking a
 * CancellationToken, and for some a form taking a continuation that receives IApiOperationMetadata
 * and returns a Task. OperationInvoked is the only event exposed alongside them.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using Foundation.Backend.Common;
using Foundation.Common.Rpc.Subscription;
using Foundation.Common.Rpc.Authentication.Vpn;
using UnifiedSDK.Core.Model;
using Foundation.Backend.UnifiedSdk.PartnerApiConfiguration;
using Foundation.Common.Rpc.Authentication.Partner;
using UnifiedSDK.Core.RPC.Vpn;
using Foundation.Backend.UnifiedSdk.NodeDiscovery;

namespace Foundation.Backend.Elite
{
    public interface IApiClient
    {
        /// <summary>
        /// Its ApiOperationInvokedEventArgs type is the same one IUnifiedSdkApiClient uses for its
        /// OperationInvoked event.
        /// </summary>
        event EventHandler<ApiOperationInvokedEventArgs> OperationInvoked;

        Task<SubscriptionStatus> SignIn(SignInInfo info);

        /// <summary>
        /// Adds a continuation to the SignInInfo form; the callback takes IApiOperationMetadata and
        /// returns a Task, so it can do asynchronous work itself.
        /// </summary>
        Task<SubscriptionStatus> SignIn(SignInInfo info, Func<IApiOperationMetadata, Task> continuation);

        /// <summary>
        /// Takes a token string instead of SignInInfo and resolves to the same SubscriptionStatus
        /// type.
        /// </summary>
        Task<SubscriptionStatus> SignIn(string token);

        Task<SubscriptionStatus> SignIn(string token, Func<IApiOperationMetadata, Task> continuation);

        /// <summary>
        /// Sign-out also resolves to a SubscriptionStatus, like both sign-in families.
        /// </summary>
        Task<SubscriptionStatus> SignOut();

        Task<SubscriptionStatus> SignOut(Func<IApiOperationMetadata, Task> continuation);

        Task SetPassword(string password);

        Task SetPassword(string password, Func<IApiOperationMetadata, Task> continuation);

        Task PassWatchCreate();

        Task PassWatchCreate(Func<IApiOperationMetadata, Task> continuation);

        /// <summary>
        /// LinkDevice and MagicLinkRequest both take only an email string and both resolve to
        /// DeviceLinkStatus.
        /// </summary>
        Task<DeviceLinkStatus> LinkDevice(string email);

		Task<DeviceLinkStatus> MagicLinkRequest(string email);

        /// <summary>
        /// Takes a plan string with PaymentDetails; this and SubmitUpsellDecision both resolve to a
        /// PurchaseReceipt.
        /// </summary>
        Task<PurchaseReceipt> Purchase(string plan, PaymentDetails details);

        /// <summary>
        /// The bool tells whether the given UpsellProduct is accepted.
        /// </summary>
        Task<PurchaseReceipt> SubmitUpsellDecision(UpsellProduct product, bool accept);

        Task<SubscriptionStatus> QuerySubscription();

        /// <summary>
        /// Queries with a CancellationToken overload keep a tokenless form too, except
        /// QueryVpnAuthentication, which takes the token as a required parameter.
        /// </summary>
        Task<SubscriptionStatus> QuerySubscription(CancellationToken token);

        Task<SubscriptionConfiguration> QuerySubscriptionConfiguration();

        Task<SubscriptionConfiguration> QuerySubscriptionConfiguration(CancellationToken token);

        /// <summary>
        /// Takes a country string and yields a plain string; unlike the other Query methods it has
        /// no CancellationToken overload.
        /// </summary>
        Task<string> QueryServiceDiscovery(string country);

        Task<Bandwidth> QueryBandwidthFor24Hours();

        Task<Bandwidth> QueryBandwidthFor24Hours(CancellationToken token);

        /// <summary>
        /// These four overloads cover every combination of an optional continuation and an optional
        /// CancellationToken.
        /// </summary>
        Task<BandwidthStatus> SubmitBandwidthLimitReached();

        Task<BandwidthStatus> SubmitBandwidthLimitReached(Func<IApiOperationMetadata, Task> continuation);

        Task<BandwidthStatus> SubmitBandwidthLimitReached(CancellationToken token);

        /// <summary>
        /// In the combined form the continuation comes before the token.
        /// </summary>
        Task<BandwidthStatus> SubmitBandwidthLimitReached(Func<IApiOperationMetadata, Task> continuation, CancellationToken token);

        /// <summary>
        /// Takes an id string, returns a bare Task and has no overloads.
        /// </summary>
        Task AcknowledgeImc(string id);

        /// <summary>
        /// Returns the VPN authentication token.
        /// </summary>
        Task<string> QueryVpnAuthenticationToken();

        /// <summary>
        /// Returns the VPN authentication token.
        /// </summary>
        Task<string> QueryVpnAuthenticationToken(CancellationToken token);

        /// <summary>
        /// Redeems a code or giftcard
        /// </summary>
        /// <param name="redeemInfo">Info about the redeemed code</param>
        Task<RedeemStatus> SubmitRedeemRequest(RedeemInfo redeemInfo, CancellationToken cancellationToken);
        /// <summary>
        /// Redeems a code or giftcard
        /// </summary>
        /// <param name="redeemInfo">Info about the redeemed code</param>
        Task<RedeemStatus> SubmitRedeemRequest(RedeemInfo redeemInfo);

        /// <summary>
        /// Link a Google Account to an elite account. 
        /// </summary>
        /// <param name="googleSigninInfo">Google signin info</param>
        Task<GoogleSigninStatus> SubmitGoogleSigninRequest(GoogleSigninInfo googleSigninInfo, CancellationToken cancellationToken);

        /// <summary>
        /// Link a Google Account to an elite account. 
        /// </summary>
        /// <param name="googleSigninInfo">Google signin info</param>
        Task<GoogleSigninStatus> SubmitGoogleSigninRequest(GoogleSigninInfo googleSigninInfo);

        /// <summary>
        /// Queries the VPN authentication credential.
        /// </summary>
        Task<VpnAuthenticationResult> QueryVpnAuthentication(
            VpnAuthenticationTokenType authenticationTokenType,
            object tag,
            CancellationToken cancellationToken);

        /// <summary>
        /// Both forms take SupportChatParameters and resolve to SupportChatConfig; only this one
        /// accepts cancellation.
        /// </summary>
        Task<SupportChatConfig> QuerySupportChatConfig(SupportChatParameters supportChatParameters, CancellationToken token);

        Task<SupportChatConfig> QuerySupportChatConfig(SupportChatParameters supportChatParameters);

        /// <summary>
        /// Another sign-in path that, like SignIn, resolves to a SubscriptionStatus, here built
        /// from AVUserSignInInfo.
        /// </summary>
        Task<SubscriptionStatus> SubmitAVUserSignInRequest(AVUserSignInInfo avUserSignInInfo, CancellationToken token);

        Task<SubscriptionStatus> SubmitAVUserSignInRequest(AVUserSignInInfo avUserSignInInfo);
        /// <summary>
        /// Returns a Jwt Token
        /// </summary>
        Task<EliteToken> GetJwtToken(EliteTokenRequest eliteTokenRequest);
        /// <summary>
        /// Cancellable form of GetJwtToken above.
        /// </summary>
        Task<EliteToken> GetJwtToken(EliteTokenRequest eliteTokenRequest, CancellationToken cancellationToken);

    }
}
