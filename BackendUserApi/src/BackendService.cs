/*
 * Wraps backend HTTP endpoints in async methods that return typed response objects. Each endpoint
 * method checks its parameters with Check.NotNull, then passes a lambda that calls the matching
 * BackendServiceProxy method to BackendRequestAsync. BackendRequestAsync awaits the lambda and
 * turns any exception into error fields on the response instead of letting it propagate. Base and
 * reserve addresses, their resolution, and the proxy and handler switches are forwarded to
 * HttpClientManager members reached through the type name, so that state is shared rather than
 * kept per instance. A constructor sets the TLS protocol and base address that later requests rely
 * on.
 */
namespace Backend.UserApi;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Backend.UserApi.Model.Exceptions;
using Backend.UserApi.Misc;
using Backend.UserApi.Parameters;
using Backend.UserApi.Proxies;
using Backend.UserApi.Responses;
using HttpMetadata = Responses.HttpMetadata;

using Microsoft.Extensions.Logging;

public class BackendService : IBackendService {
    /// <summary>
    /// Optional and may be null; it is passed to most proxy calls and to HttpClientManager.
    /// </summary>
    private readonly ILogger? logger;
    /// <summary>
    /// Local copies of the flags pushed to HttpClientManager; the getters return these copies, so a
    /// change made directly on HttpClientManager is not reflected here.
    /// </summary>
    private bool useProxy;
    private bool useCustomHttpClientHandler;

    /// <summary>
    /// Delegates with a null logger.
    /// </summary>
    public BackendService(Uri baseUri) : this(baseUri, null) {}

    public BackendService(Uri baseUri, ILogger? logger)
    {
        this.logger = logger;
        // ServicePointManager.SecurityProtocol is a process-wide setting, so constructing any
        // instance forces TLS 1.2 for ServicePointManager-based connections in the whole process.
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        HttpClientManager.SetBaseAddress(baseUri, logger);
        HttpClientManager.ResolveAndSafePresetBackendUriCollection(logger);
        // Goes through the property setter, so HttpClientManager.UseProxy is switched on as well;
        // callers turn it off afterwards with UseProxy = false.
        UseProxy = true;
    }

    /// <summary>
    /// Registers a primary address plus optional reserve addresses in one SetAddresses call;
    /// reserveUris may be null, and how that is handled is left to HttpClientManager.
    /// </summary>
    public BackendService(Uri baseUri, IEnumerable<Uri>? reserveUris, ILogger? logger)
    {
        this.logger = logger;
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        HttpClientManager.SetAddresses(baseUri, reserveUris, logger);
        UseProxy = true;
    }

    /// <summary>
    /// Setting this writes both the local field and HttpClientManager.UseProxy, so the value
    /// affects every request routed through HttpClientManager, not only this instance.
    /// </summary>
    public bool UseProxy { get => useProxy; set { useProxy = value; HttpClientManager.UseProxy = value; }
    }

    /// <summary>
    /// Same mirroring as UseProxy: the setter stores the value locally and forwards it to
    /// HttpClientManager.UseCustomHttpClientHandler.
    /// </summary>
    public bool UseCustomHttpClientHandler
    {
        get => useCustomHttpClientHandler;
        set
        {
            useCustomHttpClientHandler = value;
            HttpClientManager.UseCustomHttpClientHandler = value;
        }
    }

    /// <summary>
    /// This pattern is shared by the endpoint methods. A null parameters object throws
    /// ArgumentNullException synchronously, before any task exists. Otherwise the request runs
    /// inside BackendRequestAsync, so failures come back as an error-populated LoginResponse.
    /// </summary>
    public Task<LoginResponse> LoginAsync(LoginParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        // A null token is replaced by CancellationToken.None, so leaving it out means the request
        // cannot be cancelled from here.
        return BackendRequestAsync(() => BackendServiceProxy.LoginAsync(parameters, logger, token ?? CancellationToken.None));
    }

    public Task<LogoutResponse> LogoutAsync(LogoutParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.LogoutAsync(parameters, logger, token ?? CancellationToken.None));
    }

    public Task<VerifyResponse> VerifyAsync(VerifyParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.VerifyAsync(parameters, logger, token ?? CancellationToken.None));
    }

    public Task<CredentialsResponse> CredentialsAsync(CredentialsParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.CredentialsAsync(parameters, logger, token ?? CancellationToken.None));
    }

    public Task<NodesResponse> NodesAsync(NodesParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.NodesAsync(parameters, logger, token ?? CancellationToken.None));
    }

    public Task<CountersResponse> CountersAsync(CountersParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.CountersAsync(parameters, logger, token ?? CancellationToken.None));
    }

    /// <summary>
    /// Takes no parameters object, so there is no null check before the call goes to
    /// BackendRequestAsync.
    /// </summary>
    public Task<IsVpnResponse> IsVpnAsync(CancellationToken? token = default)
    {
        return BackendRequestAsync(() => BackendServiceProxy.IsVpnAsync(logger, token ?? CancellationToken.None));
    }

    public Task<ConfigResponse> ConfigAsync(CancellationToken? token = default)
    {
        return BackendRequestAsync(() => BackendServiceProxy.ConfigAsync(logger, token ?? CancellationToken.None));
    }

    public Task<RemainingTrafficResponse> RemainingTrafficAsync(RemainingTrafficParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.RemainingTrafficAsync(parameters, logger, token ?? CancellationToken.None));
    }

    public Task<RemoteConfigResponse> RemoteConfigAsync(RemoteConfigParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.RemoteConfigAsync(parameters, logger, token ?? CancellationToken.None));
    }

    public Task<PurchaseResponse> PurchaseAsync(PurchaseParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.PurchaseAsync(parameters, logger, token ?? CancellationToken.None));
    }

    public Task<CurrentResponse> CurrentAsync(CurrentParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.CurrentAsync(parameters, logger, token ?? CancellationToken.None));
    }

    public Task<ProvideResponse> ProvideAsync(ProvideParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.ProvideAsync(parameters, logger, token ?? CancellationToken.None));
    }

    public Task<BypassDomainsResponse> BypassDomainsAsync(BypassDomainsParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.BypassDomainsAsync(parameters, token ?? CancellationToken.None));
    }

    public Task<NetworkRulesResponse> NetworkRulesAsync(NetworkRulesParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.NetworkRulesAsync(parameters, token ?? CancellationToken.None));
    }

    public Task<FeedbackResponse> FeedbackAsync(FeedbackParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.FeedbackAsync(parameters, logger, token ?? CancellationToken.None));
    }

    public Task<LocationsResponse> LocationsAsync(LocationsParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.LocationsAsync(parameters, logger, token ?? CancellationToken.None));
    }

    public Task<WireguardConnectResponse> WireguardConnectAsync(WireguardConnectParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.WireguardConnectAsync(parameters, token ?? CancellationToken.None));
    }

    public Task<WireguardUpdateResponse> WireguardUpdateAsync(WireguardSessionParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        return BackendRequestAsync(() => BackendServiceProxy.WireguardUpdateAsync(parameters, token ?? CancellationToken.None));
    }

    /// <summary>
    /// Returns a bool instead of a response object and bypasses BackendRequestAsync, so any
    /// exception from the proxy, including cancellation, yields false. The null check sits outside
    /// the try and is not caught. Because this method is async, its ArgumentNullException surfaces
    /// through the returned task rather than at the call.
    /// </summary>
    public async Task<bool> WireguardDisconnectAsync(WireguardSessionParams parameters, CancellationToken? token = default)
    {
        Check.NotNull(parameters, nameof(parameters));
        try
        {
            return await BackendServiceProxy.WireguardDisconnectAsync(parameters, token ?? CancellationToken.None).ConfigureAwait(false);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Reads HttpClientManager.CurrentBaseUri, which is shared state rather than a value stored by
    /// this instance.
    /// </summary>
    public Uri GetCurrentBackendAddress()
    {
        return HttpClientManager.CurrentBaseUri;
    }

    /// <summary>
    /// May return null; the result comes straight from HttpClientManager.GetCurrentBaseUriIps.
    /// </summary>
    public IEnumerable<IPAddress>? GetCurrentBackendAddressIps()
    {
        return HttpClientManager.GetCurrentBaseUriIps();
    }

    public void ResolveAndSafeBackendAddress(Uri baseUri)
    {
        HttpClientManager.ResolveAndSafeBackendUri(baseUri, logger);
    }

    /// <summary>
    /// A null sequence is a no-op. Otherwise each URI is passed separately to
    /// ResolveAndSafeBackendUri in enumeration order, and an exception from one call stops the loop
    /// for the rest.
    /// </summary>
    public void ResolveAndSafeBackendAddresses(IEnumerable<Uri>? reserveUries)
    {
        if (reserveUries == null)
        {
            return;
        }
        foreach (var uri in reserveUries)
        {
            HttpClientManager.ResolveAndSafeBackendUri(uri, logger);
        }
    }

    public void ResolveAllStoredAddresses()
    {
        HttpClientManager.ResolveAllStoredAddresses(logger);
    }

    /// <summary>
    /// Changes the shared base address through SetBaseAddress without calling
    /// ResolveAndSafePresetBackendUriCollection, unlike the two-argument constructor.
    /// </summary>
    public void UpdateBaseAddress(Uri baseUri)
    {
        HttpClientManager.SetBaseAddress(baseUri, logger);
    }

    /// <summary>
    /// Runs one request and always returns a T. On success this is the proxy's result. On failure
    /// it is a fresh instance, from createResponseInstance if given or else new T(), with Exception
    /// and Metadata filled in, plus error fields for BaseBackendResponse subclasses. The new()
    /// constraint is what makes the fallback instance possible.
    /// </summary>
    private static async Task<T> BackendRequestAsync<T>(Func<Task<T>> requestFunc, Func<T>? createResponseInstance = null) where T : BaseResponse, new()
    {
        // Created before the request so the catch blocks have an object to fill; if the request
        // succeeds, this instance is discarded.
        var response = createResponseInstance?.Invoke() ?? new T();
        try
        {
            response = await requestFunc.Invoke().ConfigureAwait(false);
        }
        catch (BackendApiRequestException ex)
        {
            PopulateErrorResponse(response, ex);
        }
        catch (AggregateException aex)
        {
            // Only the first inner exception is inspected, and it fills in the error only when it
            // is a BackendApiRequestException.
            if (aex.InnerExceptions.FirstOrDefault() is BackendApiRequestException ex)
            {
                PopulateErrorResponse(response, ex);
            }
        }
        catch (Exception ex)
        {
            // Other exceptions carry no HTTP metadata, so an empty HttpMetadata is attached; its
            // null StatusCode makes RequestSucceeded false.
            response.Exception = ex;
            response.Metadata = new HttpMetadata();
            if (response is BaseBackendResponse backendResponse)
            {
                // Removes the text ", see inner exception" from the message. The shortened message
                // becomes both RawResult and Error, and SetError also sets DeserializingSucceeded
                // to false.
                var message = ex.Message.Replace(", see inner exception", string.Empty);
                backendResponse.RawResult = message;
                backendResponse.SetError(message);
            }
        }
        return response;
    }

    /// <summary>
    /// Stores the wrapped exception's InnerException, not the wrapper itself, as Exception, and
    /// copies the wrapper's Metadata so status and socket details survive.
    /// </summary>
    private static void PopulateErrorResponse(BaseResponse response, BackendApiRequestException ex)
    {
        response.Exception = ex.InnerException;
        response.Metadata = ex.Metadata;
        // A socket code other than null or Success is prefixed with its name and numeric value.
        // For example, SocketCode ConnectionRefused with message "x" gives
        // "SocketError(ConnectionRefused:10061): x".
        var message = ex.Metadata.SocketCode is not (null or SocketError.Success)
            ? $"SocketError({ex.Metadata.SocketCode}:{(int)ex.Metadata.SocketCode.Value}): {ex.Message}"
            : ex.Message;
        var error = message;
        if (response is BaseBackendResponse backendResponse)
        {
            backendResponse.SetError(error);
            // RawResult keeps the unprefixed ex.Message while Error gets the possibly prefixed
            // one, and Result is derived by ex.ToResponseResult().
            backendResponse.RawResult = ex.Message;
            backendResponse.Result = ex.ToResponseResult();
        }
    }
}
