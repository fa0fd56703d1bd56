/*
 * Builds HTTP requests to the backend user API and turns each reply into a typed response object.
 * Most methods follow one pattern: gather query pairs from the parameter object's ParamName-tagged
 * properties with ToParametersComponent, add extra pairs such as a tick stamp, resolve a path
 * against HttpClientManager.CurrentBaseUri, then send the request through HttpClientManager and
 * pass it to Execute with a mapper. The WireGuard calls are different: they post a serialized body
 * to a per-server URI and map the raw response together with the measured elapsed time. The class
 * shares one static logger, which stays null, and logging is skipped, until RegisterLogger sets
 * it.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Backend.UserApi.Attributes;
using Backend.UserApi.Exceptions;
using Backend.UserApi.Extensions;
using Backend.UserApi.Log;
using Backend.UserApi.Mappers;
using Backend.UserApi.Misc;
using Backend.UserApi.Model.Nodes;
using Backend.UserApi.Parameters;
using Backend.UserApi.RemoteFiles;
using Backend.UserApi.Responses;
using Microsoft.Extensions.Logging;

namespace Backend.UserApi.Proxies
{
    internal static class BackendServiceProxy
    {
        /// <summary>
        /// Set only by RegisterLogger; every log call uses ?. so a missing logger just drops the
        /// debug lines.
        /// </summary>
        private static ILogger? logger;

        /// <summary>
        /// A null factory leaves the logger null rather than throwing, and this turns logging off
        /// again if it was on.
        /// </summary>
        internal static void RegisterLogger(ILoggerFactory factory)
        {
            logger = factory?.CreateLogger(typeof(BackendServiceProxy).FullName ?? "BackendServiceProxy");
        }

        /// <summary>
        /// This method is async and awaited, not returning the task directly, because the form
        /// content is disposed when the method exits. Without the await, the content could be
        /// disposed while the post is still in flight.
        /// </summary>
        internal static async Task<LoginResponse> LoginAsync(LoginParams parameters, CancellationToken token)
        {
            var url = new Uri(HttpClientManager.CurrentBaseUri, $"/v{UserApiConst.ApiMajorVersionMin}/login");
            logger?.LogDebug("Method: {url}", url);
            using FormUrlEncodedContent content =  new(parameters.SerializeRequest());

            return await HttpClientManager.PostAsync(url, content, token).Execute<LoginResponse>(url, LoginParams.ResponseMapper).ConfigureAwait(false);
        }

        internal static Task<LogoutResponse> LogoutAsync(LogoutParams parameters, CancellationToken token)
        {
            var logoutParamList = parameters.ToParametersComponent();
            // Adds the current local time in ticks as an extra query pair, so two otherwise
            // identical calls produce different URLs. Most GET and POST builders below do the
            // same.
            logoutParamList.Add(new QueryKeyValue("ticks", DateTime.Now.Ticks));
            
            // Unlike login and verify, this path has no version prefix.
            var url = new Uri(HttpClientManager.CurrentBaseUri, "/signout").BuildUrlParameters(logoutParamList.ToArray());
            logger?.LogDebug("Method: {url}", url);
            
            return HttpClientManager.GetAsync(url, parameters.AccessToken, token).Execute<LogoutResponse>(url, LogoutParams.ResponseMapper);
        }

        internal static Task<VerifyResponse> VerifyAsync(VerifyParams parameters, CancellationToken token)
        {
            var verifyParamList = parameters.ToParametersComponent();
            verifyParamList.Add(new QueryKeyValue("ticks", DateTime.Now.Ticks));
            
            var url = new Uri(HttpClientManager.CurrentBaseUri, $"/v{UserApiConst.ApiMajorVersionMin}/verify").BuildUrlParameters(verifyParamList.ToArray());
            logger?.LogDebug("Method: {url}", url);

            // The empty string is passed where other calls pass the caller's access token.
            return HttpClientManager.GetAsync(url, string.Empty, token).Execute<VerifyResponse>(url, VerifyParams.ResponseMapper);
        }

        internal static Task<CredentialsResponse> CredentialsAsync(CredentialsParams parameters, CancellationToken token)
        {
            var credentialsParamList = parameters.ToParametersComponent();
            credentialsParamList.Add(new QueryKeyValue("ticks", DateTime.Now.Ticks));
            
            var url = new Uri(HttpClientManager.CurrentBaseUri, $"/v{UserApiConst.ApiMajorVersionMin}/credentials").BuildUrlParameters(credentialsParamList.ToArray());
            logger?.LogDebug("Method: {url}",url);
            
            return HttpClientManager.GetAsync(url, parameters.AccessToken, token).Execute<CredentialsResponse>(url, CredentialsParams.ResponseMapper);
        }

        /// <summary>
        /// Takes its mapper from the parameter instance rather than a static mapper on the params
        /// type, as LocationsAsync also does.
        /// </summary>
        [Obsolete("Use LocationsAsync instead.")]
        internal static Task<NodesResponse> NodesAsync(NodesParams parameters, CancellationToken token)
        {
            var nodesParams = parameters.ToParametersComponent();
            var additionalParams = new List<QueryKeyValue>()
            {
                new("ticks", DateTime.Now.Ticks)
            };
            nodesParams.AddRange(additionalParams);
            
            var url = new Uri(HttpClientManager.CurrentBaseUri, $"/v{UserApiConst.ApiMajorVersionMin}/nodes/ipv4").BuildUrlParameters(nodesParams.ToArray());
            logger?.LogDebug("Method: {url}", url);

            // Execute gets the URL as well as the mapper, so it can use the request address when
            // it builds the response.
            return HttpClientManager.GetAsync(url, parameters.AccessToken, token).Execute<NodesResponse>(url, parameters.ResponseMapper);
        }

        internal static Task<CountersResponse> CountersAsync(CountersParams parameters, CancellationToken token)
        {
            var countersParameters = parameters.ToParametersComponent();
            countersParameters.Add(new QueryKeyValue("ticks", DateTime.Now.Ticks));
            
            var url = new Uri(HttpClientManager.CurrentBaseUri, "/vpns/counters/nodes").BuildUrlParameters(countersParameters.ToArray());
            logger?.LogDebug("Method: {url}", url);
            
            return HttpClientManager.GetAsync(url, parameters.AccessToken, token).Execute<CountersResponse>(url, CountersParams.ResponseMapper);
        }
        
        internal static Task<IsVpnResponse> IsVpnAsync(CancellationToken token)
        {
            // Takes no parameter object, so the tick stamp is the only query pair.
            var url = new Uri(HttpClientManager.CurrentBaseUri, "/vpnonly/ipv4").AddParameter("ticks", DateTime.Now.Ticks);
            logger?.LogDebug("Method: {url}", url);

            return HttpClientManager.GetAsync(url, string.Empty, token).Execute<IsVpnResponse>(url, new IsVpnResponseMapper());
        }

        internal static Task<ConfigResponse> ConfigAsync(CancellationToken token)
        {
            // The platform segment "android" is fixed in the path here, while RemoteConfigAsync
            // sends it as an "os" query pair.
            var url = new Uri(HttpClientManager.CurrentBaseUri, $"/config/v{UserApiConst.ApiMajorVersionMin}/android").AddParameter("ticks", DateTime.Now.Ticks);
            logger?.LogDebug("Method: {url}", url);
            
            return HttpClientManager.GetAsync(url, string.Empty, token).Execute<ConfigResponse>(url, new ConfigResponseMapper());
        }
        
        internal static Task<RemainingTrafficResponse> RemainingTrafficAsync(RemainingTrafficParams parameters, CancellationToken token)
        {
            var trafficParameters = parameters.ToParametersComponent();
            trafficParameters.Add(new QueryKeyValue("ticks", DateTime.Now.Ticks));
            
            var url = new Uri(HttpClientManager.CurrentBaseUri, "/traffic").BuildUrlParameters(trafficParameters.ToArray());
            logger?.LogDebug("Method: {url}", url);
            
            return HttpClientManager.GetAsync(url, parameters.AccessToken, token).Execute<RemainingTrafficResponse>(url, RemainingTrafficParams.ResponseMapper);
        }

        internal static Task<RemoteConfigResponse> RemoteConfigAsync(RemoteConfigParams parameters, CancellationToken token)
        {
            var remoteConfigParams = parameters.ToParametersComponent();
            var additionalParams = new List<QueryKeyValue>()
            {
                new("os", "android"),
                new("ticks", DateTime.Now.Ticks)
            };
            remoteConfigParams.AddRange(additionalParams);

            var url = new Uri(HttpClientManager.CurrentBaseUri, "/config/remote").BuildUrlParameters(remoteConfigParams.ToArray());
            logger?.LogDebug("Method: {url}", url);

            return HttpClientManager.GetAsync(url, parameters.AccessToken, token).Execute<RemoteConfigResponse>(url, RemoteConfigParams.ResponseMapper);
        }

        internal static Task<PurchaseResponse> PurchaseAsync(PurchaseParams parameters, CancellationToken token)
        {
            var purchaseParameters = parameters.ToParametersComponent();
            purchaseParameters.Add(new QueryKeyValue("ticks", DateTime.Now.Ticks));
            
            var url = new Uri(HttpClientManager.CurrentBaseUri, $"/v{UserApiConst.ApiMajorVersionMin}/purchase").BuildUrlParameters(purchaseParameters.ToArray());
            logger?.LogDebug("Method: {url}", url);

            // This post has no body: the purchase data travels in the query string built above,
            // and the token goes in the same argument position used for the access token in the
            // GET calls.
            return HttpClientManager.PostAsync(url, parameters.AccessToken, token).Execute<PurchaseResponse>(url, PurchaseParams.ResponseMapper);
        }
        
        internal static Task<CurrentResponse> CurrentAsync(CurrentParams parameters, CancellationToken token)
        {
            var currentParameters = parameters.ToParametersComponent();
            currentParameters.Add(new QueryKeyValue("ticks", DateTime.Now.Ticks));

            var url = new Uri(HttpClientManager.CurrentBaseUri, "/current").BuildUrlParameters(currentParameters.ToArray());
            logger?.LogDebug("Method: {url}", url);
            
            return HttpClientManager.GetAsync(url, parameters.AccessToken, token).Execute<CurrentResponse>(url, CurrentParams.ResponseMapper);
        }

        internal static Task<ProvideResponse> ProvideAsync(ProvideParams parameters, CancellationToken token)
        {
            var provideParams = parameters.ToParametersComponent();
            // The node decides which server-selection pairs are added; see
            // CreateServerRepresentation for which key each node kind maps to.
            var serverRepresentation = CreateServerRepresentation(parameters.VpnNode);
            var additionalParams = new List<QueryKeyValue>()
            {
                new("ticks", DateTime.Now.Ticks),
            };
            // The final order is the parameter object's own pairs, then ticks, then the server
            // pairs.
            additionalParams.AddRange(serverRepresentation);
            provideParams.AddRange(additionalParams);
            
            var url = new Uri(HttpClientManager.CurrentBaseUri, $"/v{UserApiConst.ApiMajorVersionMin}/provide").BuildUrlParameters(provideParams.ToArray());
            logger?.LogDebug("Method: {url}",url);

            return HttpClientManager.GetAsync(url, parameters.AccessToken, token).Execute<ProvideResponse>(url, ProvideParams.ResponseMapper);
        }

        internal static Task<BypassDomainsResponse> BypassDomainsAsync(BypassDomainsParams parameters, CancellationToken token)
        {
            // Fetches a remote file instead of an API path. The URI comes from PathHelper using
            // the carrier, the server name, a file suffix and a hash, and it gets no base URI, no
            // tick stamp and no access token.
            var url = PathHelper.CreateRemoteFileUri(parameters.CarrierId, parameters.ServerName, ".byclosed.txt", parameters.Hash);
            logger?.LogDebug("Method: {url}",url);
            
            return HttpClientManager.GetAsync(url, token)!.Execute<BypassDomainsResponse>(url, BypassDomainsParams.ResponseMapper);
        }

        internal static async Task<WireguardConnectResponse> WireguardConnectAsync(WireguardConnectParams parameters, CancellationToken token)
        {
            // The stopwatch covers URI building, serialization and the post, up to the point where
            // PostWithAddressAsync completes. The elapsed time is passed to the mapper with the
            // response.
            var sw = Stopwatch.StartNew();
            var url = new Uri(parameters.Server, "wg-connect");
            using StringContent content = new(parameters.SerializeRequest());
            logger?.LogDebug("Method: {url}",url);

            var response = await HttpClientManager.PostWithAddressAsync(url, content, token).ConfigureAwait(false);
            sw.Stop();
            return await WireguardConnectParams.ResponseMapper.FromResponse(response, sw.Elapsed).ConfigureAwait(false);
        }

        internal static async Task<WireguardUpdateResponse> WireguardUpdateAsync(WireguardSessionParams parameters, CancellationToken token)
        {
            var sw = Stopwatch.StartNew();
            var url = new Uri(parameters.Server, "wg-update");

            using StringContent content = new(parameters.SerializeRequest());
            logger?.LogDebug("Method: {url}",url);
            var response = await HttpClientManager.PostWithAddressAsync(url, content, token).ConfigureAwait(false);
            sw.Stop();

            return await WireguardSessionParams.ResponseMapper.FromResponse(response, sw.Elapsed).ConfigureAwait(false);
        }

        internal static async Task<bool> WireguardDisconnectAsync(WireguardSessionParams parameters, CancellationToken token)
        {
            var url = new Uri(parameters.Server, "wg-disconnect");

            using StringContent content = new(parameters.SerializeRequest());
            logger?.LogDebug("Method: {url}",url);
            var response = await HttpClientManager.PostWithAddressAsync(url, content, token).ConfigureAwait(false);
            // The body is read and discarded. The method returns true whenever the post and the
            // read complete, whatever the status code, so failures reach the caller only as
            // exceptions.
            _ = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            
            return true;
        }

        internal static async Task<bool> SendReportingEvent(ReportingParams parameters, CancellationToken token)
        {
            // Posts the caller's ready-made URI and content as given. Logging happens after the
            // send, so a request that throws is never logged.
            var response = await HttpClientManager.PostWithAddressAsync(parameters.RequestUri, parameters.Content, token).ConfigureAwait(false);
            logger?.LogDebug("Method: {Url}.", parameters.RequestUri);

            // Success means any 2xx status; the body is not read.
            return response.IsSuccessStatusCode;
        }

        internal static Task<NetworkRulesResponse> NetworkRulesAsync(NetworkRulesParams parameters, CancellationToken token)
        {
            var remoteFileUrl = PathHelper.CreateRemoteFileUri(parameters.CarrierId, parameters.ServerAddress, ".brc.txt", parameters.Hash);
            logger?.LogDebug("Method: {url}",remoteFileUrl);

            // Follows the same remote-file path as BypassDomainsAsync, but uses the ".brc.txt"
            // suffix and the server address.
            return HttpClientManager.GetAsync(remoteFileUrl, token)!.Execute<NetworkRulesResponse>(remoteFileUrl, NetworkRulesParams.ResponseMapper);
        }

        internal static Task<FeedbackResponse> FeedbackAsync(FeedbackParams parameters, CancellationToken token)
        {
            var feedbackParams = parameters.ToParametersComponent();
            // No tick stamp is added here or in LocationsAsync, so identical parameters give
            // identical URLs.
            var url = new Uri(HttpClientManager.CurrentBaseUri, "/feedback").BuildUrlParameters(feedbackParams.ToArray());

            logger?.LogDebug("Method: {url}",url);

            return HttpClientManager.PostAsync(url, parameters.AccessToken, token).Execute<FeedbackResponse>(url, FeedbackParams.ResponseMapper);
        }

        internal static Task<LocationsResponse> LocationsAsync(LocationsParams parameters, CancellationToken token)
        {
            var locationsParams = parameters.ToParametersComponent();
            
            var url = new Uri(HttpClientManager.CurrentBaseUri, $"/v{UserApiConst.ApiMajorVersionMin}/locations").BuildUrlParameters(locationsParams.ToArray());
            logger?.LogDebug("Method: {url}",url);

            return HttpClientManager.GetAsync(url, parameters.AccessToken, token).Execute<LocationsResponse>(url, parameters.ResponseMapper);
        }

        /// <summary>
        /// A custom location returns early with "groupid" and at most one proxy pair. ProxyOptimal
        /// wins over ProxyLocation, so a location with ProxyOptimal true and ProxyLocation "de"
        /// sends groupid and proxyoptimal only. Otherwise the private-group and country checks each
        /// add their own key if they match. A node that matches none of these types yields an empty
        /// list.
        /// </summary>
        private static List<QueryKeyValue> CreateServerRepresentation(VpnNode o)
        {
            var representation = new List<QueryKeyValue>();

            if (o is VpnCustomLocation customLocation)
            {
                representation.Add(new QueryKeyValue("groupid", customLocation.ServerRepresentation));
                if (customLocation.ProxyOptimal)
                {
                    representation.Add(new QueryKeyValue("proxyoptimal", customLocation.ProxyOptimal));
                }
                else if (!string.IsNullOrEmpty(customLocation.ProxyLocation))
                {
                    representation.Add(new QueryKeyValue("proxylocation",customLocation.ProxyLocation));
                }

                return representation;
            }

            if (o is VpnPrivateGroup privateGroup)
            {
                representation.Add(new QueryKeyValue("svrnm", privateGroup.ServerRepresentation));
            }

            if (o is VpnServerCountry country)
            {
                representation.Add(new QueryKeyValue("group", country.ServerRepresentation));
            }
            
            return representation;
        }
        
        /// <summary>
        /// Turns an object into query pairs by reflection: each public property marked with
        /// ParamNameAttribute becomes one pair, keyed by the attribute's ParamName, with the
        /// property's current value, which may be null. Pairs appear in the order GetProperties
        /// returns them. Unmarked properties, such as AccessToken where it is not tagged, are left
        /// out.
        /// </summary>
        private static List<QueryKeyValue> ToParametersComponent(this object o)
        {
            var parametersObj = o.GetType().GetProperties().Where(prop => Attribute.IsDefined(prop, typeof(ParamNameAttribute)));
            var paramsList = new List<QueryKeyValue>();
            
            foreach (var prop in parametersObj)
            {
                var attribute = prop.GetCustomAttribute<ParamNameAttribute>();
                // The null-forgiving operator relies on the IsDefined filter above, which
                // guarantees the attribute is present.
                paramsList.Add(new QueryKeyValue(attribute!.ParamName, prop.GetValue(o)));
            }

            return paramsList;
        }
    }
}
