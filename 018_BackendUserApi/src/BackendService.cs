/*
 * Forwards each backend call to the static BackendServiceProxy, passing the caller's token or
 * CancellationToken.None when none is given, and runs most of them through RequestResult, which
 * turns any exception into a response with its error details filled in. Connection settings live
 * in static state rather than in the instance: the constructors set the TLS protocol, hand the
 * logger factory to HttpClientManager and the proxy, and give HttpClientManager its base address
 * (and optionally reserve addresses). UseProxy and UseCustomHttpClientHandler copy their values
 * into HttpClientManager, so a change made through one instance is seen by every instance in the
 * process. The address-management methods pass straight through to HttpClientManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Backend.UserApi.Extensions;
using Backend.UserApi.Misc;
using Backend.UserApi.Model.Exceptions;
using Backend.UserApi.Model.Network;
using Backend.UserApi.Parameters;
using Backend.UserApi.Proxies;
using Backend.UserApi.Responses;
using Microsoft.Extensions.Logging;
namespace Backend.UserApi
{
    /// <summary>
    /// A thin client over the backend. Assumes that all the handling of request/response is done by the backend.
    /// Exceptions are gracefully handled here and will only be thrown in case of network errors or incomplete 
    /// requests, otherwise 'Error' property of the responses will have informative details.
    /// All methods throw `BackendApiRequestException` in cases that they encounter input-sanitization errors (e.g. empty access token).
    /// </summary>
    public class BackendService : IBackendService
    {
        /// <summary>
        /// Kept so that UpdateBaseAddress can reset the base address with the same resolver the
        /// constructor used.
        /// </summary>
        private readonly IDnsResolver _dnsResolver;
        /// <summary>
        /// Backing field returned by the UseProxy getter; the setter also writes the value into
        /// HttpClientManager.
        /// </summary>
        private bool _useProxy;
        private bool _useCustomHttpClientHandler;
        public BackendService(Uri baseUri, IDnsResolver resolver, ILoggerFactory loggerFactory)
        {
            _dnsResolver = resolver;
            // ServicePointManager is process-wide, so this TLS 1.2 setting applies to every
            // ServicePointManager-based connection in the process, not only to this client.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // Both static components get the same factory, so their logging goes through whichever
            // factory was registered here.
            HttpClientManager.RegisterLogger(loggerFactory);
            BackendServiceProxy.RegisterLogger(loggerFactory);
            HttpClientManager.SetBaseAddress(baseUri, resolver);
            // Only this constructor asks HttpClientManager to resolve its preset address
            // collection; the reserve-address constructor sets its addresses through SetAddresses
            // and does not make this call.
            HttpClientManager.ResolveAndSafePresetBackendUriCollection();
            // Assigned through the property rather than the field so that
            // HttpClientManager.UseProxy is set as well; writing only _useProxy would leave the
            // manager unchanged.
            UseProxy = true;
        }

        public BackendService(Uri baseUri, IEnumerable<Uri> reserveUris, IDnsResolver resolver,
            ILoggerFactory loggerFactory)
        {
            _dnsResolver = resolver;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            HttpClientManager.RegisterLogger(loggerFactory);
            BackendServiceProxy.RegisterLogger(loggerFactory);
            // The base address and the reserve list are handed over together, with the same
            // resolver that UpdateBaseAddress reuses later.
            HttpClientManager.SetAddresses(baseUri, reserveUris, resolver);
            UseProxy = true;
        }

        public bool UseProxy
        {
            get => _useProxy;
            set
            {
                _useProxy = value;
                HttpClientManager.UseProxy = value;
            }
        }

        /// <summary>
        /// Same pattern as UseProxy: the local field answers the getter and the setter mirrors the
        /// value into HttpClientManager.
        /// </summary>
        public bool UseCustomHttpClientHandler
        {
            get => _useCustomHttpClientHandler;
            set
            {
                _useCustomHttpClientHandler = value;
                HttpClientManager.UseCustomHttpClientHandler = value;
            }
        }

        /// <summary>
        /// Not async, so a null parameters object makes Check.NotNull throw straight to the caller
        /// instead of being folded into the response. The proxy call sits in a lambda so that
        /// RequestResult can catch even an exception thrown synchronously when it starts the
        /// request.
        /// </summary>
        public Task<LoginResponse> LoginAsync(LoginParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            // A null token becomes CancellationToken.None, meaning the request cannot be
            // cancelled.
            return RequestResult(() => BackendServiceProxy.LoginAsync(parameters, token ?? CancellationToken.None));
        }

        public Task<LogoutResponse> LogoutAsync(LogoutParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() => BackendServiceProxy.LogoutAsync(parameters, token ?? CancellationToken.None));
        }

        public Task<VerifyResponse> VerifyAsync(VerifyParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() => BackendServiceProxy.VerifyAsync(parameters, token ?? CancellationToken.None));
        }

        public Task<CredentialsResponse> CredentialsAsync(CredentialsParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() =>
                BackendServiceProxy.CredentialsAsync(parameters, token ?? CancellationToken.None));
        }

        [Obsolete("Use LocationsAsync instead.")]
        public Task<NodesResponse> NodesAsync(NodesParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() => BackendServiceProxy.NodesAsync(parameters, token ?? CancellationToken.None));
        }

        public Task<CountersResponse> CountersAsync(CountersParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() => BackendServiceProxy.CountersAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// Takes no parameters object, so there is no null check; every failure ends up in the
        /// returned response.
        /// </summary>
        public Task<IsVpnResponse> IsVpnAsync(CancellationToken? token = null)
        {
            return RequestResult(() => BackendServiceProxy.IsVpnAsync(token ?? CancellationToken.None));
        }

        public Task<ConfigResponse> ConfigAsync(CancellationToken? token = null)
        {
            return RequestResult(() => BackendServiceProxy.ConfigAsync(token ?? CancellationToken.None));
        }

        public Task<RemainingTrafficResponse> RemainingTrafficAsync(RemainingTrafficParams parameters,
            CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() =>
                BackendServiceProxy.RemainingTrafficAsync(parameters, token ?? CancellationToken.None));
        }

        public Task<RemoteConfigResponse> RemoteConfigAsync(RemoteConfigParams parameters,
            CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() =>
                BackendServiceProxy.RemoteConfigAsync(parameters, token ?? CancellationToken.None));
        }

        public Task<PurchaseResponse> PurchaseAsync(PurchaseParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() => BackendServiceProxy.PurchaseAsync(parameters, token ?? CancellationToken.None));
        }

        public Task<CurrentResponse> CurrentAsync(CurrentParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() => BackendServiceProxy.CurrentAsync(parameters, token ?? CancellationToken.None));
        }

        public Task<ProvideResponse> ProvideAsync(ProvideParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() => BackendServiceProxy.ProvideAsync(parameters, token ?? CancellationToken.None));
        }

        public Task<BypassDomainsResponse> BypassDomainsAsync(BypassDomainsParams parameters,
            CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() =>
                BackendServiceProxy.BypassDomainsAsync(parameters, token ?? CancellationToken.None));
        }

        public Task<NetworkRulesResponse> NetworkRulesAsync(NetworkRulesParams parameters,
            CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() =>
                BackendServiceProxy.NetworkRulesAsync(parameters, token ?? CancellationToken.None));
        }

        public Task<FeedbackResponse> FeedbackAsync(FeedbackParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() => BackendServiceProxy.FeedbackAsync(parameters, token ?? CancellationToken.None));
        }

        public Task<LocationsResponse> LocationsAsync(LocationsParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() => BackendServiceProxy.LocationsAsync(parameters, token ?? CancellationToken.None));
        }

        public Task<WireguardConnectResponse> WireguardConnectAsync(WireguardConnectParams parameters,
            CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() =>
                BackendServiceProxy.WireguardConnectAsync(parameters, token ?? CancellationToken.None));
        }

        public Task<WireguardUpdateResponse> WireguardUpdateAsync(WireguardSessionParams parameters,
            CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return RequestResult(() =>
                BackendServiceProxy.WireguardUpdateAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// Unlike the RequestResult-based calls, this returns a plain bool and calls the proxy
        /// directly inside its own try block.
        /// </summary>
        public async Task<bool> WireguardDisconnectAsync(WireguardSessionParams parameters,
            CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                return await BackendServiceProxy.WireguardDisconnectAsync(parameters, token ?? CancellationToken.None)
                    .ConfigureAwait(false);
            }
            catch
            {
                // Do not throw any exception if the operation failed - as this is a "best effort" operation
                return false;
            }
        }

        /// <summary>
        /// Has no try/catch, so any exception from the proxy, cancellation included, reaches the
        /// caller; this differs from WireguardDisconnectAsync.
        /// </summary>
        public async Task<bool> SendReportingEvent(ReportingParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return await BackendServiceProxy.SendReportingEvent(parameters, token ?? CancellationToken.None)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Get current backend base uri from internal list
        /// </summary>
        /// <returns>Uri for backend url</returns>
        public Uri GetCurrentBackendAddress()
        {
            // Returns whatever address HttpClientManager holds at the time of the call.
            return HttpClientManager.CurrentBaseUri; // return base uri
        }

        /// <summary>
        /// Manually add a new address to the end of the reserve backends
        /// </summary>
        /// <param name="baseUri">The base uri</param>
        public void ResolveAndSafeBackendAddress(Uri baseUri)
        {
            HttpClientManager.ResolveAndSafeBackendUri(baseUri);
        }

        /// <summary>
        /// Manually add a collection of backends to the end of the reserve backends
        /// </summary>
        /// <param name="reserveUris">Collection of backend base uris</param>
        public void ResolveAndSafeBackendAddresses(IEnumerable<Uri> reserveUris)
        {
            // An array is used as it is and any other sequence is copied once; a null argument
            // gives null, so the loop is skipped and the call does nothing.
            var uris = reserveUris as Uri[] ?? reserveUris?.ToArray();
            if (!(uris is null))
            {
                foreach (var item in uris)
                {
                    // Addresses are added one at a time in the order given.
                    HttpClientManager.ResolveAndSafeBackendUri(item);
                }
            }
        }

        /// <summary>
        /// Resolve the default addresses and any manually added ones in a single call
        /// </summary>
        public void ResolveAllStoredAddresses()
        {
            HttpClientManager.ResolveAllStoredAddresses();
        }

        /// <summary>
        /// Update/reset the base backend address
        /// </summary>
        /// <param name="baseUri">The primary address</param>
        public void UpdateBaseAddress(Uri baseUri)
        {
            // Reuses the resolver stored at construction, since this method takes no resolver of
            // its own.
            HttpClientManager.SetBaseAddress(baseUri, _dnsResolver);
        }

        /// <summary>
        /// Validates the supplied response
        /// </summary>
        /// <param name="requestFunc">The function to be validated.</param>
        /// <param name="createResponseInstance">Action to create a new response instance.</param>
        /// <typeparam name="T">The type of the response</typeparam>
        /// <returns>Response</returns>
        private static async Task<T> RequestResult<T>(Func<Task<T>> requestFunc, Func<T> createResponseInstance = null)
            where T : BaseResponse, new()
        {
            // No caller in this class passes a factory, so in practice the placeholder always
            // comes from new T().
            var response = createResponseInstance?.Invoke();
            if (response == null)
            {
                response = new T();
            }

            try
            {
                // On success the placeholder is replaced by the proxy's own response, and a null
                // result is returned as it is; the placeholder is only returned when an exception
                // is caught.
                response = await requestFunc().ConfigureAwait(false);
            }
            catch (AggregateException aggregateException)
            {
                // A BackendApiRequestException is preferred over whatever comes first. For
                // example, inner exceptions [IOException, BackendApiRequestException] give the
                // BackendApiRequestException, while [IOException, TimeoutException] give the
                // IOException.
                var inner = aggregateException.InnerExceptions.FirstOrDefault(p => p is BackendApiRequestException) ??
                            aggregateException.InnerExceptions.FirstOrDefault();
                // inner is null only when the aggregate has no inner exceptions, and then the
                // aggregate itself is recorded.
                if (inner != null)
                {
                    // Provide exception content to each service response
                    response.PopulateErrorResponse(inner);
                }
                else
                {
                    // Unknown, provide exception content to each service response
                    response.PopulateErrorResponse(aggregateException);
                }
            }
            catch (Exception ex)
            {
                // Unknown, provide exception content to each service response
                response.PopulateErrorResponse(ex);
            }

            // The caller always gets a response object here, unless the proxy returned null on
            // success.
            return response; // return response to caller
        }
    }
}
