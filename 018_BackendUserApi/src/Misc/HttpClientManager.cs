/*
 * Keeps a shared list of backend base addresses with a current index, and sends HTTP GET and POST
 * requests through an HttpClient built and disposed for each call. The address setup methods
 * validate URIs (absolute, http or https only), fill the list and resolve every stored host plus a
 * fixed set of probe hosts, logging and swallowing resolution failures. Sending wraps any
 * exception into BackendApiRequestException carrying elapsed time, request URI and socket error
 * code. When UseCustomHttpClientHandler is on, a POST tries each IPv4 address of the host in turn
 * through a handler pinned to that address. SetBaseAddress or SetAddresses must run before the
 * resolving and connection-check paths, because only they assign DnsResolver.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Backend.UserApi.Model.Exceptions;
using Backend.UserApi.Model.Network;
using Backend.UserApi.Responses;
using Microsoft.Extensions.Logging;


namespace Backend.UserApi.Misc {
    public static partial class HttpClientManager {
        /// <summary>
        /// CurrentBaseUri indexes this list directly with CurrentBaseUriIndex, so the index must
        /// stay within the list's bounds. Only the index setter uses Interlocked; the list is
        /// changed in place by SetBaseAddress, SetAddresses and ResolveAndSafeBackendUri.
        /// </summary>
        internal static readonly List<Uri> BaseAddressesCollection = new List<Uri> ();

        /// <summary>
        /// Turns the unescaped URI user info into bytes before Base64 encoding for the Basic
        /// authorization header.
        /// </summary>
        private static readonly Encoding DefaultEncoding = Encoding.GetEncoding ( "utf-8" );
        /// <summary>
        /// Set as HttpClient.Timeout on every client CreateClient builds, so a request with no
        /// answer after 25 seconds throws and is wrapped as BackendApiRequestException.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds ( 25 );
        /// <summary>
        /// Probe hosts for CheckInternetConnection: the first one that resolves without throwing
        /// ends the check successfully. Both resolve-all methods also resolve them.
        /// </summary>
        private static readonly List<string> GoogleDnsAddresses = new List<string>
        {
            "4.2.2.4",
            "8.8.8.8",
            "8.8.4.4",
            "1.1.1.1"
        };
        /// <summary>
        /// Only ResolveAndSafePresetBackendUriCollection uses these, and it only resolves their
        /// hosts; nothing here adds them to BaseAddressesCollection.
        /// </summary>
        private static readonly List<Uri> PresetBackendAddresses = new List<Uri>
        {
            new Uri ( "http://dev-backend.moscow-sorter.rnd.tellanor.ru:8012/" ),
            new Uri ( "http://alpha-backend.moscow-sorter.rnd.tellanor.ru:8032/" ),
            new Uri ( "http://backend.moscow-sorter.rnd.tellanor.ru:8002/" ),
            new Uri ( "http://beta-backend.moscow-sorter.rnd.tellanor.ru:8022/" )
        };
        /// <summary>
        /// Null until RegisterLogger gets a factory; every log call goes through ?. so logging is
        /// skipped while it is null.
        /// </summary>
        private static ILogger Logger;
        private static int s_currentBaseUriIndex;
        /// <summary>
        /// Assigned only by SetBaseAddress and SetAddresses and dereferenced without a null check,
        /// so resolving paths throw NullReferenceException if neither ran first.
        /// </summary>
        private static IDnsResolver DnsResolver;

        private static bool s_useCustomHttpClientHandler;
        private static bool s_useProxy;

        /// <summary>
        /// Builds a new read-only list on each read, in the order the Rotator yields from the
        /// current index, so callers cannot change the shared list through it.
        /// </summary>
        public static IReadOnlyCollection<Uri> BackendAddresses {
            get {
                var result = new List<Uri> ();
                var rotator = new Rotator<Uri> ( BaseAddressesCollection, CurrentBaseUriIndex );

                foreach ( var item in rotator )
                    result.Add ( item );

                return result.AsReadOnly ();
            }
        }
        internal static bool UseCustomHttpClientHandler { get => s_useCustomHttpClientHandler; set => s_useCustomHttpClientHandler = value; }
        internal static bool UseProxy { get => s_useProxy; set => s_useProxy = value; }
        /// <summary>
        /// The write is atomic through Interlocked.Exchange; the read is a plain field read.
        /// </summary>
        internal static int CurrentBaseUriIndex { get => s_currentBaseUriIndex; set => Interlocked.Exchange ( ref s_currentBaseUriIndex, value ); }
        /// <summary>
        /// Throws ArgumentOutOfRangeException when the list is empty, since the index is then 0 and
        /// there is no element 0.
        /// </summary>
        internal static Uri CurrentBaseUri => BaseAddressesCollection [ CurrentBaseUriIndex ];


        /// <summary>
        /// A null factory sets Logger to null, which turns logging off instead of failing.
        /// </summary>
        public static void RegisterLogger ( ILoggerFactory factory ) =>
            Logger = factory?.CreateLogger ( typeof ( HttpClientManager ).FullName ?? nameof ( HttpClientManager ) );

        public static Task<HttpResponseMessage> PostAsync ( Uri uri, HttpContent content, CancellationToken token ) =>
            PostAsync ( uri, null, content, token );

        public static Task<HttpResponseMessage> PostAsync ( Uri uri, string accessToken, CancellationToken token ) =>
            PostAsync ( uri, accessToken, null, token );

        /// <summary>
        /// Every POST overload ends here, passing null for the two trailing parameters of
        /// PostWithRotationAsync.
        /// </summary>
        public static Task<HttpResponseMessage> PostAsync ( Uri uri, string accessToken, HttpContent content, CancellationToken token ) =>
            PostWithRotationAsync ( uri, accessToken, content, null, null, token );

        public static Task<HttpResponseMessage> GetAsync ( Uri uri, string accessToken, CancellationToken token ) =>
            GetWithRotationAsync ( uri, accessToken, null, null, token );

        /// <summary>
        /// Unlike the overload taking an access token, this goes straight to SendGetAsync with no
        /// address rotation and no pinned IP, so the default handler's name resolution is used.
        /// </summary>
        public static async Task<HttpResponseMessage> GetAsync ( Uri uri, CancellationToken token ) =>
            await SendGetAsync ( uri, null, null, token ).ConfigureAwait ( false );


        /// <summary>
        /// Works in two stages. Unless the custom handler is on, it tries to resolve each probe
        /// host and returns at the first success; failures are logged at debug level and
        /// cancellations ignored. Then it pings the IPv4 addresses of each backend host in Rotator
        /// order and returns on the first successful reply. If every backend fails, the last
        /// captured exception is rethrown; if nothing was captured, as with an empty address list
        /// or hosts without IPv4 addresses, the method returns normally.
        /// </summary>
        public static void CheckInternetConnection () {
            Exception capturedException = null;

            if ( !UseCustomHttpClientHandler )
                foreach ( var host in GoogleDnsAddresses )
                    try {
                        DnsResolver.Resolve ( host, true );
                        return;
                    }
                    #pragma warning disable CA1031 // Не перехватывайте типы исключений общего назначения
                    catch ( OperationCanceledException ) { }
                    catch ( Exception ex ) {
                        Logger?.LogDebug ( ex, "Ошибка разрешения имени " + host );
                    }
                    #pragma warning restore CA1031 // Не перехватывайте типы исключений общего назначения

            using ( var ping = new Ping () ) {
                var backendAddressRotator = new Rotator<Uri> ( BaseAddressesCollection, CurrentBaseUriIndex );

                foreach ( var backendAddress in backendAddressRotator )
                    try {
                        foreach ( var address in DnsResolver.Resolve ( backendAddress.Host ).AddressListIPv4 ) {
                            var reply = ping.Send ( address );

                            if ( reply.Status == IPStatus.Success )
                                return;
                            // A non-success reply for the first address throws here, so the catch
                            // moves on to the next backend without pinging that host's other
                            // addresses.
                            throw new PingException ( string.Format ( "Нет пакетов от бэкенда. Статус: {0}", reply.Status ) );
                        }
                    }
                    catch ( Exception ex ) {
                        capturedException = ex;
                    }

                // ExceptionDispatchInfo keeps the original stack trace, which a plain throw of the
                // stored exception would reset.
                if ( capturedException != null )
                    ExceptionDispatchInfo.Capture ( capturedException ).Throw ();
            }
        }

        /// <summary>
        /// Checks every URI instead of stopping at the first bad one. A UriValidationException
        /// passes through unchanged, while any other exception is wrapped in one that carries its
        /// message; the outer catch collects whatever comes out. If anything was collected, a
        /// single AggregateUriValidationException is thrown holding all of them.
        /// </summary>
        public static void ValidateUris ( IEnumerable<Uri> uris ) {
            var exceptions = new List<Exception> ();

            foreach ( var uri in uris )
                try {
                    try {
                        ValidateUri ( uri );
                    }
                    catch ( UriValidationException ) {
                        throw;
                    }
                    #pragma warning disable CA1031 // Не перехватывайте типы исключений общего назначения
                    catch ( Exception ex ) {
                        throw new UriValidationException ( uri.ToString (), ex.Message, ex );
                    }
                    #pragma warning restore CA1031 // Не перехватывайте типы исключений общего назначения
                }
                catch ( Exception ex ) {
                    exceptions.Add ( ex );
                }

            if ( exceptions.Count > 0 )
                throw new AggregateUriValidationException ( "При проверке Uri произошла ошибка", exceptions );
        }

        public static void ValidateUri ( Uri uri ) {
            if ( !uri.IsAbsoluteUri )
                throw new UriValidationException ( uri.ToString (), "Uri должен быть абсолютным" );

            switch ( uri.Scheme ) {
                case "http":
                case "https":
                    break;
                default:
                    throw new UriValidationException ( uri.ToString (), "Неподдерживаемая схема " + uri.Scheme + ". Поддерживается только \"http\" и \"https\"" );
            }
        }

        /// <summary>
        /// An address not yet in the list is inserted at the current index, so it becomes
        /// CurrentBaseUri and the old current address moves one place on. Example: list [A, B],
        /// index 1, SetBaseAddress(C) gives [A, C, B] with C current. An address already present is
        /// not made current, and the list stays unchanged.
        /// </summary>
        internal static void SetBaseAddress ( Uri baseUri, IDnsResolver resolver ) {
            ValidateUri ( baseUri );
            DnsResolver = resolver;

            if ( BaseAddressesCollection.IndexOf ( baseUri ) < 0 )
                BaseAddressesCollection.Insert ( CurrentBaseUriIndex, baseUri );

            ResolveAllStoredAddresses ();
        }

        /// <summary>
        /// Validation runs before anything changes, so an invalid URI throws and leaves the list
        /// and the resolver as they were. The base comes first, then the reserves with duplicates
        /// dropped: base A with reserves [B, A, C] gives [A, B, C] and index 0.
        /// </summary>
        internal static void SetAddresses ( Uri baseUri, IEnumerable<Uri> reserveUris, IDnsResolver resolver ) {
            var entries = new List<Uri> { baseUri };

            entries.AddRange ( reserveUris );
            ValidateUris ( entries );

            DnsResolver = resolver;

            BaseAddressesCollection.Clear ();
            CurrentBaseUriIndex = 0;
            reserveUris = new [] { baseUri }.Concat ( reserveUris ).Distinct ();
            BaseAddressesCollection.AddRange ( reserveUris );

            ResolveAllStoredAddresses ();
        }

        /// <summary>
        /// Resolves each stored host, then each probe host. Each failure is logged and skipped, so
        /// one bad host does not stop the rest; the results are discarded.
        /// </summary>
        internal static void ResolveAllStoredAddresses () {
            BaseAddressesCollection.ForEach ( o => {
                try {
                    DnsResolver.Resolve ( o.Host );
                }
                #pragma warning disable CA1031 // Не перехватывайте типы исключений общего назначения
                catch ( OperationCanceledException ) { }
                catch ( Exception ex ) {
                    Logger?.LogDebug ( ex, "Ошибка разрешения имени " + o.Host );
                }
                #pragma warning restore CA1031 // Не перехватывайте типы исключений общего назначения
            } );
            GoogleDnsAddresses.ForEach ( o => {
                try {
                    DnsResolver.Resolve ( o );
                }
                #pragma warning disable CA1031 // Не перехватывайте типы исключений общего назначения
                catch ( OperationCanceledException ) { }
                catch ( Exception ex ) {
                    Logger?.LogDebug ( ex, "Ошибка разрешения имени " + o );
                }
                #pragma warning restore CA1031 // Не перехватывайте типы исключений общего назначения
            } );
        }

        /// <summary>
        /// Works like ResolveAllStoredAddresses, but for the preset addresses instead of the stored
        /// ones.
        /// </summary>
        internal static void ResolveAndSafePresetBackendUriCollection () {
            PresetBackendAddresses.ForEach ( o => {
                try {
                    DnsResolver.Resolve ( o.Host );
                }
                #pragma warning disable CA1031 // Не перехватывайте типы исключений общего назначения
                catch ( OperationCanceledException ) { }
                catch ( Exception ex ) {
                    Logger?.LogDebug ( ex, "Ошибка разрешения имени " + o.Host );
                }
                #pragma warning restore CA1031 // Не перехватывайте типы исключений общего назначения
            } );
            GoogleDnsAddresses.ForEach ( o => {
                try {
                    DnsResolver.Resolve ( o );
                }
                #pragma warning disable CA1031 // Не перехватывайте типы исключений общего назначения
                catch ( OperationCanceledException ) { }
                catch ( Exception ex ) {
                    Logger?.LogDebug ( ex, "Ошибка разрешения имени " + o );
                }
                #pragma warning restore CA1031 // Не перехватывайте типы исключений общего назначения
            } );
        }

        /// <summary>
        /// Validation still throws on a bad URI, but a resolution failure is only logged. A new
        /// address is appended at the end, so it becomes a reserve and never replaces the current
        /// address.
        /// </summary>
        internal static void ResolveAndSafeBackendUri ( Uri baseUri ) {
            ValidateUri ( baseUri );

            try {
                DnsResolver.Resolve ( baseUri.Host );
            }
            #pragma warning disable CA1031 // Не перехватывайте типы исключений общего назначения
            catch ( OperationCanceledException ) { }
            catch ( Exception ex ) {
                Logger?.LogDebug ( ex, "Ошибка разрешения имени " + baseUri.Host );
            }
            #pragma warning restore CA1031 // Не перехватывайте типы исключений общего назначения

            if ( BaseAddressesCollection.IndexOf ( baseUri ) < 0 )
                BaseAddressesCollection.Add ( baseUri );
        }

        /// <summary>
        /// With the custom handler, each IPv4 address is tried through a pinned handler, and the
        /// first call that does not throw returns, whatever its status code. If all fail,
        /// BackendAddressBlockedException carries the last error as its inner exception; with no
        /// IPv4 addresses at all it has none. Otherwise the host is resolved in the background and
        /// the request goes through the default handler.
        /// </summary>
        internal static async Task<HttpResponseMessage> PostWithAddressAsync ( Uri uri, HttpContent content, CancellationToken token ) {
            if ( UseCustomHttpClientHandler ) {
                var hostEntry = await DnsResolver.ResolveAsync ( uri.Host ).ConfigureAwait ( false );
                Exception exception = null;

                foreach ( var address in hostEntry.AddressListIPv4 ) {
                    try {
                        return await SendPostAsync ( uri, null, address, content, token ).ConfigureAwait ( false );
                    }
                    catch ( Exception ex ) {
                        exception = ex;
                    }
                }

                if ( exception == null )
                    throw new BackendAddressBlockedException ( "Все сетевые адреса заблокированы: " + uri.Host, uri );
                throw new BackendAddressBlockedException ( "Все сетевые адреса заблокированы: " + uri.Host, uri, exception );
            }

            // The discarded task cannot fault, because ResolveHost catches every exception itself.
            _ = Task.Run ( () => NotifyAllReserveAddresses ( uri ) );

            return await SendPostAsync ( uri, null, null, content, token ).ConfigureAwait ( false );
        }

        private static void NotifyAllReserveAddresses ( Uri uri ) =>
            ResolveHost ( uri.Host );

        private static void ResolveHost ( string host ) {
            try {
                _ = DnsResolver.Resolve ( host );
            }
            #pragma warning disable CA1031 // Не перехватывайте типы исключений общего назначения
            catch ( OperationCanceledException ) { }
            catch ( Exception ex ) {
                Logger?.LogDebug ( ex, "Ошибка разрешения имени " + host );
            }
            #pragma warning restore CA1031 // Не перехватывайте типы исключений общего назначения
        }

        /// <summary>
        /// Steps the rotator until a host entry is obtained, reading FromCache with the custom
        /// handler and resolving otherwise. A null result moves on without recording anything, and
        /// each exception is recorded as BackendApiRequestException. Once the rotator is exhausted,
        /// it throws AggregateException with the recorded errors, or BackendAddressBlockedException
        /// if none were recorded. The list is passed by ref so the caller sees errors added to it.
        /// </summary>
        private static HostEntry ResolveNextHostEntry ( Uri uri, Rotator<Uri> backendAddressRotator, ref List<Exception> aggregateExceptions, bool post ) {
            HostEntry hostEntry = null;

            do {
                if ( !backendAddressRotator.MoveNext () )
                    if ( aggregateExceptions != null )
                        throw new AggregateException ( string.Format ( "Внутренние ошибки: {0}, ", string.Join ( ", ", BaseAddressesCollection ) ) + nameof ( post ) + ": " + post, aggregateExceptions );
                    else
                        throw new BackendAddressBlockedException ( string.Format ( "Резервные сервера не отвечают: {0}, ", string.Join ( ", ", BaseAddressesCollection ) ) + nameof ( post ) + ": " + post, uri );

                try {
                    hostEntry = UseCustomHttpClientHandler ?
                                    hostEntry = DnsResolver.FromCache ( backendAddressRotator.Current.Host ) :
                                    DnsResolver.Resolve ( backendAddressRotator.Current.Host );
                }
                catch ( Exception ex ) {
                    // The socket code comes from the exception itself or, failing that, from its
                    // inner exception; it is null if neither is a SocketException.
                    var metadata = new HttpMetadata { Duration = TimeSpan.Zero, RequestUri = backendAddressRotator.CurrentOrDefault () ?? uri, SocketCode = ( ex as System.Net.Sockets.SocketException )?.SocketErrorCode ?? ( ex.InnerException as System.Net.Sockets.SocketException )?.SocketErrorCode };

                    // On HostNotFound the connection check runs. If it fails,
                    // CleanNetworkErrorCode throws from inside this catch block, which ends the
                    // whole search instead of moving to the next address.
                    if ( metadata.SocketCode == System.Net.Sockets.SocketError.HostNotFound )
                        CleanNetworkErrorCode ( metadata );

                    // Throwing and catching gives the stored exception a stack trace before it
                    // goes into the list.
                    try {
                        throw new BackendApiRequestException ( metadata, ex );
                    }
                    catch ( BackendApiRequestException bex ) {
                        if ( aggregateExceptions == null )
                            aggregateExceptions = new List<Exception> ( 1 ) { bex };
                        else
                            aggregateExceptions.Add ( bex );
                    }
                    catch {
                        throw;
                    }
                }
            } while ( hostEntry == null );

            return hostEntry;
        }

        /// <summary>
        /// If the connection check passes, meta is left unchanged. If it fails, SocketCode is
        /// replaced by the check's socket code, or null when the failure is not a SocketException,
        /// and the error is thrown.
        /// </summary>
        private static void CleanNetworkErrorCode ( HttpMetadata meta ) {
            try {
                CheckInternetConnection ();
            }
            catch ( Exception ex ) {
                meta.SocketCode = ( ex as System.Net.Sockets.SocketException )?.SocketErrorCode;
                throw new BackendApiRequestException ( meta, ex );
            }
        }

        /// <summary>
        /// Every exception, including cancellation through the token, the client timeout and the
        /// NotSupportedException from CreateClient, leaves as BackendApiRequestException. Duration
        /// is measured only on the failure path.
        /// </summary>
        private static async Task<HttpResponseMessage> SendPostAsync ( Uri uri, string accessToken, IPAddress address, HttpContent content, CancellationToken token ) {
            var sw = Stopwatch.StartNew ();

            try {
                using ( var clientHandler = CreateClientHandler ( address ) ) {
                    using ( var client = CreateClient ( clientHandler, uri, accessToken ) ) {
                        return await client.PostAsync ( uri, content, token ).ConfigureAwait ( false );
                    }
                }
            }
            catch ( Exception ex ) {
                sw.Stop ();

                throw new BackendApiRequestException ( new HttpMetadata { Duration = sw.Elapsed, RequestUri = uri, SocketCode = ( ex as System.Net.Sockets.SocketException )?.SocketErrorCode ?? ( ex.InnerException as System.Net.Sockets.SocketException )?.SocketErrorCode }, ex );
            }
        }

        /// <summary>
        /// Same wrapping and timing as SendPostAsync, for GET.
        /// </summary>
        private static async Task<HttpResponseMessage> SendGetAsync ( Uri uri, string accessToken, IPAddress address, CancellationToken token ) {
            var sw = Stopwatch.StartNew ();

            try {
                using ( var clientHandler = CreateClientHandler ( address ) ) {
                    using ( var client = CreateClient ( clientHandler, uri, accessToken ) ) {
                        return await client.GetAsync ( uri, token ).ConfigureAwait ( false );
                    }
                }
            }
            catch ( Exception ex ) {
                sw.Stop ();

                throw new BackendApiRequestException ( new HttpMetadata { Duration = sw.Elapsed, RequestUri = uri, SocketCode = ( ex as System.Net.Sockets.SocketException )?.SocketErrorCode ?? ( ex.InnerException as System.Net.Sockets.SocketException )?.SocketErrorCode }, ex );
            }
        }

        private static HttpClientHandler CreateClientHandler ( IPAddress address ) {
            // A null address gives a plain handler with normal name resolution. Otherwise the
            // custom handler gets a function that ignores its argument and always returns the
            // pinned address.
            HttpClientHandler result = address == null ? new HttpClientHandler () : new CustomHttpClientHandler ( x => address );

            result.UseProxy = UseProxy;

            return result;
        }
        private static HttpClient CreateClient ( HttpClientHandler handler, Uri uri, string accessToken ) {
            var result = new HttpClient ( handler );

            // Both credentials at once are rejected. Callers see this NotSupportedException
            // wrapped in BackendApiRequestException, because it is thrown inside the send methods'
            // try blocks.
            if ( !string.IsNullOrEmpty ( accessToken ) && !string.IsNullOrEmpty ( uri.UserInfo ) )
                throw new NotSupportedException ( "Не поддерживается использование различных методов авторизации" );

            if ( !string.IsNullOrEmpty ( accessToken ) )
                result.SetAuthorizationHeader ( accessToken );

            if ( !string.IsNullOrEmpty ( uri.UserInfo ) )
                result.SetBasicAuthorization ( uri.UserInfo );

            result.Timeout = Timeout;

            return result;
        }

        /// <summary>
        /// Adds an "Authorization: Bearer &lt;token&gt;" default header; empty or null tokens add
        /// nothing.
        /// </summary>
        private static void SetAuthorizationHeader ( this HttpClient client, string accessToken ) {
            if ( string.IsNullOrEmpty ( accessToken ) )
                return;

            #pragma warning disable CA1416 // Проверка совместимости платформы
            client.DefaultRequestHeaders.Add ( "Authorization", "Bearer " + accessToken );
            #pragma warning restore CA1416 // Проверка совместимости платформы
        }
        private static void SetBasicAuthorization ( this HttpClient client, string userInfo ) {
            if ( string.IsNullOrEmpty ( userInfo ) )
                return;

            #pragma warning disable CA1416 // Проверка совместимости платформы
            client.DefaultRequestHeaders.Add ( "Authorization", "Basic " + Convert.ToBase64String ( DefaultEncoding.GetBytes ( Uri.UnescapeDataString ( userInfo ) ) ) );
            #pragma warning restore CA1416 // Проверка совместимости платформы
        }
        /// <summary>
        /// Returns a copy of uri whose host is hostEntry.HostName; scheme, port, path and query
        /// stay as they were.
        /// </summary>
        private static Uri ReplaceHost ( Uri uri, HostEntry hostEntry ) =>
            new UriBuilder ( uri ) {
                                    Host = hostEntry.HostName
                                }.Uri;
    }
}
