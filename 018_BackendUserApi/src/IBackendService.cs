/*
 * Declares the contract for a backend client. Most operations take a parameters object and a
 * nullable CancellationToken, and return a typed response task. Two properties let callers switch
 * proxy use and a custom HTTP handler on or off. The last group of members manages the backend
 * base address, either by resolving and saving one address or a set of reserve addresses, or by
 * replacing the base address without resolution.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Backend.UserApi.Parameters;
using Backend.UserApi.Responses;

// ReSharper disable ArrangeNamespaceBody

namespace Backend.UserApi
{
    public interface IBackendService
    {
        /// <summary>
        /// Both flags are settable, so callers can change transport choices after construction.
        /// </summary>
        bool UseProxy { get; set; }
        bool UseCustomHttpClientHandler { get; set; }

        /// <summary>
        /// Because the token is nullable, callers may pass null instead of CancellationToken.None.
        /// </summary>
        Task<LoginResponse> LoginAsync(LoginParams parameters, CancellationToken? token
        );

        Task<LogoutResponse> LogoutAsync(LogoutParams parameters, CancellationToken? token
        );

        Task<VerifyResponse> VerifyAsync(VerifyParams parameters, CancellationToken? token
        );

        Task<CredentialsResponse> CredentialsAsync(CredentialsParams parameters, CancellationToken? token
        );

        /// <summary>
        /// Calls still compile but raise an obsolete warning that points callers to LocationsAsync.
        /// </summary>
        [Obsolete("Use LocationsAsync instead.")]
        Task<NodesResponse> NodesAsync(NodesParams parameters, CancellationToken? token
        );

        Task<CountersResponse> CountersAsync(CountersParams parameters, CancellationToken? token
        );

        /// <summary>
        /// Like ConfigAsync, this takes no parameters object, only the token.
        /// </summary>
        Task<IsVpnResponse> IsVpnAsync(CancellationToken? token
        );

        Task<ConfigResponse> ConfigAsync(CancellationToken? token
        );

        Task<RemainingTrafficResponse> RemainingTrafficAsync(RemainingTrafficParams parameters, CancellationToken? token
        );

        Task<RemoteConfigResponse> RemoteConfigAsync(RemoteConfigParams parameters, CancellationToken? token
        );

        Task<PurchaseResponse> PurchaseAsync(PurchaseParams parameters, CancellationToken? token
        );

        Task<CurrentResponse> CurrentAsync(CurrentParams parameters, CancellationToken? token
        );

        Task<ProvideResponse> ProvideAsync(ProvideParams parameters, CancellationToken? token
        );

        Task<BypassDomainsResponse> BypassDomainsAsync(BypassDomainsParams parameters, CancellationToken? token
        );

        Task<NetworkRulesResponse> NetworkRulesAsync(NetworkRulesParams parameters, CancellationToken? token
        );

        Task<FeedbackResponse> FeedbackAsync(FeedbackParams parameters, CancellationToken? token
        );
        
        Task<LocationsResponse> LocationsAsync(LocationsParams parameters, CancellationToken? token
        );
        
        /// <summary>
        /// Connect takes WireguardConnectParams, while update and disconnect share
        /// WireguardSessionParams.
        /// </summary>
        Task<WireguardConnectResponse> WireguardConnectAsync(
            WireguardConnectParams parameters,
            CancellationToken? token
        );
        
        Task<WireguardUpdateResponse> WireguardUpdateAsync(
            WireguardSessionParams parameters,
            CancellationToken? token
        );
        
        /// <summary>
        /// Returns only a bool, like SendReportingEvent, so callers get no response detail.
        /// </summary>
        Task<bool> WireguardDisconnectAsync(
            WireguardSessionParams parameters,
            CancellationToken? token
        );
        
        Task<bool> SendReportingEvent(
            ReportingParams parameters,
            CancellationToken? token
        );

        /// <summary>
        /// Gets the current working url.
        /// </summary>
        /// <returns></returns>
        Uri GetCurrentBackendAddress();

        /// <summary>
        /// Single-address form of ResolveAndSafeBackendAddresses.
        /// </summary>
        void ResolveAndSafeBackendAddress(Uri baseUri);
        
        /// <summary>
        /// Takes a sequence of reserve URIs rather than the single base URI.
        /// </summary>
        void ResolveAndSafeBackendAddresses(IEnumerable<Uri> reserveUris);
        
        /// <summary>
        /// Resolve ip and safe all stored backend urls
        /// </summary>
        void ResolveAllStoredAddresses();
        
        /// <summary>
        /// Update base uri without resolving ip address and safe to storage.
        /// </summary>
        void UpdateBaseAddress(Uri baseUri);
    }
}
