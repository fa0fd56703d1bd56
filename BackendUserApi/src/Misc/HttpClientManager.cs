/*
 * Sends GET and POST requests to a list of backend hosts, moving on to the next host when one
 * fails and remembering which host last worked. Public entry points pass through PostAsyncInternal
 * or GetAsyncInternal, except GetAsync(uri, token), which calls GetAsyncCore once with no
 * fallback. The internal methods rewrite the request host, try it, and on a retryable failure call
 * themselves again with the same Rotator until an attempt succeeds or TakeNextAddress runs out of
 * addresses. ResolvedBaseAddressesCollection and CurrentBaseUriIndex are shared static state. The
 * Set and Resolve methods fill them, and each successful request stores its host's position in
 * CurrentBaseUriIndex.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using Backend.UserApi.Model.Exceptions;
using Backend.UserApi.Responses;
using Microsoft.Extensions.Logging;

namespace Backend.UserApi.Misc;

public static class HttpClientManager
{
    /// <summary>
    /// Ordered host list used by every fallback request, and CurrentBaseUriIndex indexes into it.
    /// It must not be empty when CurrentBaseUri or GetCurrentBaseUriIps is read, or the indexer
    /// throws.
    /// </summary>
    internal static readonly List<BaseAddress> ResolvedBaseAddressesCollection = new();

    /// <summary>
    /// Applied as HttpClient.Timeout to each single attempt. A request that falls back across
    /// several hosts or IPs can therefore take a multiple of 25 seconds in total.
    /// </summary>
    private static readonly TimeSpan WaitingTimeBeforeCancelRequest = TimeSpan.FromSeconds(25);
    /// <summary>
    /// Hosts that ResolveAndSafePresetBackendUriCollection appends to the shared list when they are
    /// not already present.
    /// </summary>
    private static readonly List<Uri> PresetBackendUriCollection = new()
    {
        new Uri("https://edge1.example/"),
        new Uri("https://edge2.example/"),
        new Uri("https://edge3.example/"),
        new Uri("https://api.example/"),
    };

    private static int currentBaseUriIndex;

    internal static bool UseCustomHttpClientHandler { get; set; }
    internal static bool UseProxy { get; set; }

    /// <summary>
    /// The setter goes through Interlocked.Exchange, but the getter is a plain read.
    /// </summary>
    internal static int CurrentBaseUriIndex
    {
        get => currentBaseUriIndex;
        set => Interlocked.Exchange(ref currentBaseUriIndex, value);
    }

    internal static Uri CurrentBaseUri => ResolvedBaseAddressesCollection[CurrentBaseUriIndex].Address;

    public static Task<HttpResponseMessage> PostAsync(Uri uri, HttpContent content, CancellationToken token)
    {
        return PostAsync(uri, null, content, token);
    }

    public static Task<HttpResponseMessage> PostAsync(Uri uri, string? accessToken, CancellationToken token)
    {
        return PostAsync(uri, accessToken, null, token);
    }

    public static Task<HttpResponseMessage> PostAsync(Uri uri, string? accessToken, HttpContent? content, CancellationToken token)
    {
        return PostAsyncInternal(uri, accessToken, content, null, null, token);
    }

    public static Task<HttpResponseMessage> GetAsync(Uri uri, string? accessToken, CancellationToken token)
    {
        return GetAsyncInternal(uri, accessToken, null, null, token);
    }

    public static async Task<HttpResponseMessage> GetAsync(Uri uri, CancellationToken token)
    {
        return await GetAsyncCore(uri, null, null, token)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// If baseUri is new, it is inserted at the current index, so CurrentBaseUri now returns it. An
    /// existing entry keeps its position. Insert throws if CurrentBaseUriIndex is greater than the
    /// list count.
    /// </summary>
    internal static void SetBaseAddress(Uri baseUri, ILogger? logger)
    {
        var baseAddress = ResolvedBaseAddressesCollection.FirstOrDefault(x => x.Address.Equals(baseUri));
        if (baseAddress is null)
        {
            baseAddress = new BaseAddress { Address = baseUri };
            ResolvedBaseAddressesCollection.Insert(CurrentBaseUriIndex, baseAddress);
        }

        ResolveAllStoredAddresses(logger);
    }

    /// <summary>
    /// Rebuilds the list with baseUri first, followed by the reserve URIs, with duplicates removed,
    /// and resets the index to 0. An old BaseAddress whose host matches case-insensitively is
    /// reused instead of being recreated.
    /// </summary>
    internal static void SetAddresses(Uri baseUri, IEnumerable<Uri> reserveUris, ILogger? logger)
    {
        var oldAddresses = ResolvedBaseAddressesCollection.ToList();

        ResolvedBaseAddressesCollection.Clear();
        CurrentBaseUriIndex = 0;

        reserveUris = new[] { baseUri }
            .Concat(reserveUris)
            .Distinct();
        ResolvedBaseAddressesCollection.AddRange(
            reserveUris.Select(p => oldAddresses.FirstOrDefault(x => string.Equals(x.Address.Host, p.Host, StringComparison.OrdinalIgnoreCase))
                ?? new BaseAddress { Address = p }));

        ResolveAllStoredAddresses(logger);
    }

    internal static void ResolveAllStoredAddresses(ILogger? logger)
    {
        foreach (var saf in ResolvedBaseAddressesCollection)
        {
            ResolveBackendAddress(saf, logger);
        }
    }

    /// <summary>
    /// Appends each preset URI that is not already in the list, then resolves it.
    /// </summary>
    internal static void ResolveAndSafePresetBackendUriCollection(ILogger? logger)
    {
        foreach (var uri in PresetBackendUriCollection)
        {
            ResolveAndSafeBackendUri(uri, logger);
        }
    }

    internal static void ResolveAndSafeBackendUri(Uri baseUri, ILogger? logger)
    {
        var baseAddress = ResolvedBaseAddressesCollection.FirstOrDefault(x => x.Address.Equals(baseUri));
        if (baseAddress is null)
        {
            baseAddress = new BaseAddress { Address = baseUri };
            ResolvedBaseAddressesCollection.Add(baseAddress);
        }

        ResolveBackendAddress(baseAddress, logger);
    }

    /// <summary>
    /// Returns the current host's resolved IPs, or an empty list when none are resolved yet.
    /// </summary>
    internal static List<IPAddress> GetCurrentBaseUriIps()
    {
        var currentAddress = ResolvedBaseAddressesCollection[CurrentBaseUriIndex];
        if (currentAddress?.IPAddress != null)
        {
            return currentAddress.IPAddress;
        }

        return new List<IPAddress>();
    }

    internal static async Task<HttpResponseMessage> PostWithAddressAsync(Uri uri, HttpContent content, IPAddress address, CancellationToken token)
    {
        return await PostAsyncCore(uri, null, address, content, token)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Logs and swallows resolution errors, so one failing host does not stop
    /// ResolveAllStoredAddresses from resolving the rest.
    /// </summary>
    private static void ResolveBackendAddress(BaseAddress baseAddress, ILogger? logger)
    {
        try
        {
            baseAddress.ResolveIfNecessary();
        }
        catch (Exception ex)
        {
            logger?.LogError(
                "Base URI host resolving error. Host: {Host}, error: {Message}",
                baseAddress.Address.Host, ex.Message);
        }
    }

    /// <summary>
    /// Only the outermost call (rotator null) creates the Rotator, starting at CurrentBaseUriIndex.
    /// Recursive retries pass the same rotator along, so each retry moves on to a later address.
    /// They also carry the exceptions collected so far.
    /// </summary>
    private static async Task<HttpResponseMessage> PostAsyncInternal(
        Uri uri,
        string? accessToken,
        HttpContent? content,
        Rotator<BaseAddress>? backendAddressRotator,
        List<Exception>? aggregateExceptions,
        CancellationToken token)
    {
        bool isInitialCall;
        if (isInitialCall = backendAddressRotator is null)
        {
            backendAddressRotator = new Rotator<BaseAddress>(ResolvedBaseAddressesCollection, CurrentBaseUriIndex);
        }

        try
        {
            // Throws AggregateException with all collected failures once no address is left. This
            // call sits outside the inner try, so that exception leaves the method unwrapped.
            var baseAddress = TakeNextAddress(backendAddressRotator, aggregateExceptions, UseCustomHttpClientHandler);

            uri = PatchAddress(uri, baseAddress);

            try
            {
                if (UseCustomHttpClientHandler)
                {
                    if (baseAddress.IPAddress is null)
                    {
                        throw new BackendAddressBlockedException(
                            $"The host {baseAddress.Address} have no resolved IP addresses.");
                    }

                    // Every resolved IP is tried in turn, and any failure is ignored. If all of
                    // them fail, the blocked exception below has no inner exception, which makes
                    // the catch retry with the next host.
                    foreach (var ipAddress in baseAddress.IPAddress)
                    {
                        try
                        {
                            var response = await PostAsyncCore(uri, accessToken, ipAddress, content, token)
                                .ConfigureAwait(false);

                            // Saving the rotator position makes the next request start at the host
                            // that just worked.
                            CurrentBaseUriIndex = backendAddressRotator.Index;
                            return response;
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                    throw new BackendAddressBlockedException($"The host {baseAddress.Address} have no available IP addresses.");
                }
                else
                {
                    var response = await PostAsyncCore(uri, accessToken, null, content, token)
                        .ConfigureAwait(false);

                    CurrentBaseUriIndex = backendAddressRotator.Index;
                    return response;
                }
            }
            catch (Exception ex) when (ex is BackendAddressBlockedException or BackendApiRequestException)
            {
                var innerException = ex.InnerException;

                // A failure is rethrown instead of retried when the caller cancelled, or when the
                // inner exception is of another kind. For example, an HttpClient timeout surfaces
                // as TaskCanceledException and is rethrown. An HttpRequestException or
                // SocketException inner exception, or no inner exception at all, leads to the next
                // host.
                if (token.IsCancellationRequested
                    || innerException is not null
                    && innerException is not (HttpRequestException or SocketException or BackendAddressBlockedException))
                {
                    ExceptionDispatchInfo.Capture(ex).Throw();
                    throw;
                }

                if (aggregateExceptions is null)
                {
                    aggregateExceptions = new List<Exception>
                    {
                        ex,
                    };
                }
                else
                {
                    aggregateExceptions.Add(ex);
                }

                return await PostAsyncInternal(
                        uri,
                        accessToken,
                        content,
                        backendAddressRotator,
                        aggregateExceptions,
                        token)
                    .ConfigureAwait(false);
            }
            catch (AggregateException ex)
            {
                ExceptionDispatchInfo.Capture(ex).Throw();
                throw;
            }
            catch (Exception ex)
            {
                throw new ApiUnhandledException(ex.Message, ex.InnerException)
                {
                    ApiAddress = uri,
                };
            }
        }
        finally
        {
            // Only the call that created the rotator disposes it, after every nested retry has
            // finished.
            if (isInitialCall)
            {
                backendAddressRotator.Dispose();
            }
        }
    }

    /// <summary>
    /// Without the custom handler, every address is accepted whether or not it resolved. With the
    /// custom handler, unresolved addresses are skipped, because requests must target a concrete
    /// IP.
    /// </summary>
    private static BaseAddress TakeNextAddress(Rotator<BaseAddress> backendAddressRotator, List<Exception>? aggregateExceptions,
        bool useCustomHttpClientHandler)
    {
        BaseAddress? nextAddress = null;

        do
        {
            if (!backendAddressRotator.MoveNext())
            {
                throw new AggregateException("All available backend addresses was blocked.", aggregateExceptions ?? new List<Exception>());
            }

            var tempNextAddress = backendAddressRotator.Current.ResolveIfNecessary();
            if (tempNextAddress.IsResolved || !useCustomHttpClientHandler)
            {
                nextAddress = tempNextAddress;
            }
        }
        while (nextAddress is null);

        return nextAddress;
    }

    /// <summary>
    /// Follows the same rotation, retry and disposal rules as PostAsyncInternal, but sends GET
    /// requests without a body.
    /// </summary>
    private static async Task<HttpResponseMessage> GetAsyncInternal(
        Uri uri,
        string? accessToken,
        Rotator<BaseAddress>? backendAddressRotator,
        List<Exception>? aggregateExceptions,
        CancellationToken token)
    {
        bool isInitialCall;
        if (isInitialCall = backendAddressRotator is null)
        {
            backendAddressRotator = new Rotator<BaseAddress>(ResolvedBaseAddressesCollection, CurrentBaseUriIndex);
        }

        try
        {
            var baseAddress = TakeNextAddress(backendAddressRotator, aggregateExceptions, UseCustomHttpClientHandler);

            uri = PatchAddress(uri, baseAddress);

            try
            {
                if (UseCustomHttpClientHandler)
                {
                    if (baseAddress.IPAddress is null)
                    {
                        throw new BackendAddressBlockedException(
                            $"The host {baseAddress.Address} have no resolved IP addresses.");
                    }

                    foreach (var ipAddress in baseAddress.IPAddress)
                    {
                        try
                        {
                            var response = await GetAsyncCore(uri, accessToken, ipAddress, token)
                                .ConfigureAwait(false);

                            CurrentBaseUriIndex = backendAddressRotator.Index;
                            return response;
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                    throw new BackendAddressBlockedException($"The host {baseAddress.Address} have no available IP addresses.");
                }
                else
                {
                    var response = await GetAsyncCore(uri, accessToken, null, token)
                        .ConfigureAwait(false);

                    CurrentBaseUriIndex = backendAddressRotator.Index;
                    return response;
                }
            }
            catch (Exception ex) when (ex is BackendAddressBlockedException or BackendApiRequestException)
            {
                var innerException = ex.InnerException;

                if (token.IsCancellationRequested
                    || innerException is not null
                    && innerException is not (HttpRequestException or SocketException or BackendAddressBlockedException))
                {
                    ExceptionDispatchInfo.Capture(ex).Throw();
                    throw;
                }

                if (aggregateExceptions is null)
                {
                    aggregateExceptions = new List<Exception>
                    {
                        ex,
                    };
                }
                else
                {
                    aggregateExceptions.Add(ex);
                }

                return await GetAsyncInternal(uri, accessToken, backendAddressRotator, aggregateExceptions, token).ConfigureAwait(false);
            }
            catch (AggregateException ex)
            {
                ExceptionDispatchInfo.Capture(ex).Throw();
                throw;
            }
            catch (Exception ex)
            {
                throw new ApiUnhandledException(ex.Message, ex.InnerException)
                {
                    ApiAddress = uri,
                };
            }
        }
        finally
        {
            if (isInitialCall)
            {
                backendAddressRotator.Dispose();
            }
        }
    }

    /// <summary>
    /// Each call builds and disposes its own handler and client. Any failure is rethrown as
    /// BackendApiRequestException, carrying the elapsed time and the socket error code from the
    /// exception or its inner exception. The callers' retry decision depends on this wrapping.
    /// </summary>
    private static async Task<HttpResponseMessage> PostAsyncCore(
        Uri uri,
        string? accessToken,
        IPAddress? address,
        HttpContent? content,
        CancellationToken token)
    {
        var timer = Stopwatch.StartNew();

        try
        {
            using var handler = CreateHandler(address);

            using var httpClient = CreateHttpClient(handler, accessToken);

            return await httpClient.PostAsync(uri, content, token)
                                    .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            timer.Stop();
            var meta = new HttpMetadata
            {
                Duration = timer.Elapsed,
                RequestUri = uri,
            };

            meta.SocketCode = (ex as SocketException)?.SocketErrorCode ?? (ex.InnerException as SocketException)?.SocketErrorCode;
            throw new BackendApiRequestException(meta, ex);
        }
    }

    private static async Task<HttpResponseMessage> GetAsyncCore(Uri uri, string? accessToken, IPAddress? address, CancellationToken token)
    {
        var timer = Stopwatch.StartNew();

        try
        {
            using var handler = CreateHandler(address);
            using var httpClient = CreateHttpClient(handler, accessToken);

            return await httpClient.GetAsync(uri, token)
                                   .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            timer.Stop();
            var meta = new HttpMetadata
            {
                Duration = timer.Elapsed,
                RequestUri = uri,
            };

            meta.SocketCode = (ex as SocketException)?.SocketErrorCode ?? (ex.InnerException as SocketException)?.SocketErrorCode;
            throw new BackendApiRequestException(meta, ex);
        }
    }

    /// <summary>
    /// When an address is given, the custom handler receives a function that ignores its argument
    /// and always returns that address. The proxy setting is applied in both cases.
    /// </summary>
    private static HttpClientHandler CreateHandler(IPAddress? address)
    {
        HttpClientHandler handler = address is null
            ? new HttpClientHandler()
            : new CustomHttpClientHandler(_ => address);

        handler.UseProxy = UseProxy;
        return handler;
    }

    private static HttpClient CreateHttpClient(HttpClientHandler handler, string? accessToken)
    {
        var httpClient = new HttpClient(handler);

        if (!string.IsNullOrEmpty(accessToken))
        {
            httpClient.AddAuthHeader(accessToken);
        }

        httpClient.Timeout = WaitingTimeBeforeCancelRequest;
        return httpClient;
    }

    /// <summary>
    /// Sends the token with the Bearer scheme. A null or empty token adds no header.
    /// </summary>
    private static void AddAuthHeader(this HttpClient httpClient, string? accessToken)
    {
        if (string.IsNullOrEmpty(accessToken))
        {
            return;
        }

        httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {accessToken}");
    }
        
    private static Uri PatchAddress(Uri oldUri, BaseAddress domain)
    {
        var builder = new UriBuilder(oldUri)
        {
            Host = domain.Address.Host,
        };
        var urlPath = builder.Uri;

        return urlPath;
    }
}
