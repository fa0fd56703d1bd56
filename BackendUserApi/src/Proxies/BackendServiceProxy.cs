/*
 * Builds and sends each backend user-API call. GetObjectParams turns a parameter object's
 * ParamName-tagged properties into query keys, most calls add a nocache tick value, and the URL is
 * resolved against HttpClientManager.CurrentBaseUri plus a fixed relative path. Most methods hand
 * the task from HttpClientManager to Execute with the matching response mapper. Login, bypass
 * domains, network rules and the WireGuard calls instead await the raw response and pass it, with
 * the Stopwatch's elapsed time, to the mapper's FromResponse. Remote-file and WireGuard calls skip
 * the base URI and build their address through PathHelper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Misc;
using Backend.UserApi.Mappers;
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
        /// These paths have no leading slash, so Uri resolution replaces only what follows the base
        /// URI's last '/'; a base ending in '/' keeps its whole path.
        /// </summary>
        private const string LoginPath = "user/login";
        private const string LogoutPath = "user/logout";
        private const string VerifyPath = "user/verify";
        private const string CredentialsPath = "user/credentials";
        private const string NodesPath = "user/countries";
        private const string CountersPath = "user/counters";
        private const string IsVpnConnectedPath = "user/isVpn";
        private const string UserConfigPath = "user/config";
        private const string RemainingTrafficPath = "user/remainingTraffic";
        private const string RemoteConfigPath = "user/remoteConfig";
        private const string PurchasePath = "user/purchase";
        private const string CurrentUserPath = "user/current";
        private const string ProvidePath = "user/provide";
        private const string FeedbackPath = "user/feedback";
        private const string LocationsPath = "user/locations";

        /// <summary>
        /// Login is the only call here that sends its fields as a form-encoded POST body instead of
        /// query keys.
        /// </summary>
        internal static async Task<LoginResponse> LoginAsync(LoginParams parameters, ILogger logger, CancellationToken token)
        {
            var sw = Stopwatch.StartNew();
            Uri uri = new Uri(HttpClientManager.CurrentBaseUri, LoginPath);
            logger?.LogTrace("Sending request: {Uri}", uri);
            // The using declaration disposes the body only when the method ends, after the awaited
            // post has finished with it.
            using var content = new FormUrlEncodedContent(parameters.SerializeRequest());
            var response = await HttpClientManager.PostAsync(uri, content, token).ConfigureAwait(false);
            // The timer stops before mapping, so the time given to FromResponse covers only the
            // request, not parsing.
            sw.Stop();
            return await LoginParams.ResponseMapper.FromResponse(response, sw.Elapsed).ConfigureAwait(false);
        }


        /// <summary>
        /// This method is not async, so an exception while building the URL is thrown straight to
        /// the caller, while request errors come through the returned task.
        /// </summary>
        internal static Task<LogoutResponse> LogoutAsync(LogoutParams parameters, ILogger logger, CancellationToken token)
        {
            var list = GetObjectParams(parameters);
            // Ticks count 100-ns steps and change from call to call, so each request URL differs
            // and cannot match a cached response.
            list.Add(new QueryKeyValue("nocache", DateTime.Now.Ticks));
            var uri = new Uri(HttpClientManager.CurrentBaseUri, LogoutPath).BuildUrlParameters(list.ToArray());
            logger?.LogTrace("Sending request: {Uri}", uri);
            return HttpClientManager.GetAsync(uri, parameters.AccessToken, token).Execute(LogoutParams.ResponseMapper);
        }


        /// <summary>
        /// Verify sends an empty string in place of an access token; its own properties become the
        /// query.
        /// </summary>
        internal static Task<VerifyResponse> VerifyAsync(VerifyParams parameters, ILogger logger, CancellationToken token)
        {
            var list = GetObjectParams(parameters);
            list.Add(new QueryKeyValue("nocache", DateTime.Now.Ticks));
            Uri uri = new Uri(HttpClientManager.CurrentBaseUri, VerifyPath).BuildUrlParameters(list.ToArray());
            logger?.LogTrace("Sending request: {Uri}", uri);
            return HttpClientManager.GetAsync(uri, string.Empty, token).Execute(VerifyParams.ResponseMapper);
        }


        /// <summary>
        /// WithCertificate becomes cert=true/false, and an unset Country is still passed as a null
        /// country value.
        /// </summary>
        internal static Task<CredentialsResponse> CredentialsAsync(CredentialsParams parameters, ILogger logger, CancellationToken token)
        {
            var list = GetObjectParams(parameters);
            list.Add(new QueryKeyValue("nocache", DateTime.Now.Ticks));
            Uri uri = new Uri(HttpClientManager.CurrentBaseUri, CredentialsPath).BuildUrlParameters(list.ToArray());
            logger?.LogTrace("Sending request: {Uri}", uri);
            return HttpClientManager.GetAsync(uri, parameters.AccessToken, token).Execute(CredentialsParams.ResponseMapper);
        }


        /// <summary>
        /// The token comes from the carrier rather than an AccessToken property, and the mapper is
        /// taken from the instance and not from a static member.
        /// </summary>
        internal static Task<NodesResponse> NodesAsync(NodesParams parameters, ILogger logger, CancellationToken token)
        {
            var list = GetObjectParams(parameters);
            var extra = new List<QueryKeyValue>
            {
                new QueryKeyValue("nocache", DateTime.Now.Ticks)
            };
            list.AddRange(extra);
            Uri uri = new Uri(HttpClientManager.CurrentBaseUri, NodesPath).BuildUrlParameters(list.ToArray());
            logger?.LogTrace("Sending request: {Uri}", uri);
            return HttpClientManager.GetAsync(uri, parameters.Carrier.Token, token).Execute(parameters.ResponseMapper);
        }


        internal static Task<CountersResponse> CountersAsync(CountersParams parameters, ILogger logger, CancellationToken token)
        {
            var list = GetObjectParams(parameters);
            list.Add(new QueryKeyValue("nocache", DateTime.Now.Ticks));
            Uri uri = new Uri(HttpClientManager.CurrentBaseUri, CountersPath).BuildUrlParameters(list.ToArray());
            logger?.LogTrace("Sending request: {Uri}", uri);
            return HttpClientManager.GetAsync(uri, parameters.AccessToken, token).Execute(CountersParams.ResponseMapper);
        }


        /// <summary>
        /// No parameter object is used: the only query key is nocache, added straight to the URI,
        /// and no token is sent.
        /// </summary>
        internal static Task<IsVpnResponse> IsVpnAsync(ILogger logger, CancellationToken token)
        {
            Uri uri = new Uri(HttpClientManager.CurrentBaseUri, IsVpnConnectedPath).AddParameter("nocache", DateTime.Now.Ticks);
            logger?.LogTrace("Sending request: {Uri}", uri);
            return HttpClientManager.GetAsync(uri, string.Empty, token).Execute(new IsVpnResponseMapper());
        }


        /// <summary>
        /// Same shape as IsVpnAsync, with a fresh ConfigResponseMapper per call.
        /// </summary>
        internal static Task<ConfigResponse> ConfigAsync(ILogger logger, CancellationToken token)
        {
            var uri = new Uri(HttpClientManager.CurrentBaseUri, UserConfigPath).AddParameter("nocache", DateTime.Now.Ticks);
            logger?.LogTrace("Sending request: {Uri}", uri);
            return HttpClientManager.GetAsync(uri, string.Empty, token).Execute(new ConfigResponseMapper());
        }


        internal static Task<RemainingTrafficResponse> RemainingTrafficAsync(RemainingTrafficParams parameters, ILogger logger, CancellationToken token)
        {
            // The parameter object's keys come first, then nocache.
            var list = GetObjectParams(parameters);
            list.Add(new QueryKeyValue("nocache", DateTime.Now.Ticks));
            Uri uri = new Uri(HttpClientManager.CurrentBaseUri, RemainingTrafficPath).BuildUrlParameters(list.ToArray());
            logger?.LogTrace("Sending request: {Uri}", uri);
            return HttpClientManager.GetAsync(uri, parameters.AccessToken, token).Execute(RemainingTrafficParams.ResponseMapper);
        }


        internal static Task<RemoteConfigResponse> RemoteConfigAsync(RemoteConfigParams parameters, ILogger logger, CancellationToken token)
        {
            var list = GetObjectParams(parameters);
            // device_type is fixed to windows for every caller, after the object's own keys.
            var extra = new List<QueryKeyValue>
            {
                new QueryKeyValue("device_type", "windows"),
                new QueryKeyValue("nocache", DateTime.Now.Ticks)
            };
            list.AddRange(extra);
            Uri uri = new Uri(HttpClientManager.CurrentBaseUri, RemoteConfigPath).BuildUrlParameters(list.ToArray());
            logger?.LogTrace("Sending request: {Uri}", uri);
            return HttpClientManager.GetAsync(uri, parameters.AccessToken, token).Execute(RemoteConfigParams.ResponseMapper);
        }


        /// <summary>
        /// This is a POST with no body: all data goes in the query string, and the access token is
        /// handed to PostAsync separately.
        /// </summary>
        internal static Task<PurchaseResponse> PurchaseAsync(PurchaseParams parameters, ILogger logger, CancellationToken token)
        {
            var list = GetObjectParams(parameters);
            list.Add(new QueryKeyValue("nocache", DateTime.Now.Ticks));
            Uri uri = new Uri(HttpClientManager.CurrentBaseUri, PurchasePath).BuildUrlParameters(list.ToArray());
            logger?.LogTrace("Sending request: {Uri}", uri);
            return HttpClientManager.PostAsync(uri, parameters.AccessToken, token).Execute(PurchaseParams.ResponseMapper);
        }


        internal static Task<CurrentResponse> CurrentAsync(CurrentParams parameters, ILogger logger, CancellationToken token)
        {
            var list = GetObjectParams(parameters);
            list.Add(new QueryKeyValue("nocache", DateTime.Now.Ticks));
            Uri uri = new Uri(HttpClientManager.CurrentBaseUri, CurrentUserPath).BuildUrlParameters(list.ToArray());
            logger?.LogTrace("Sending request: {Uri}", uri);
            return HttpClientManager.GetAsync(uri, parameters.AccessToken, token).Execute(CurrentParams.ResponseMapper);
        }


        /// <summary>
        /// The query order is the object's keys, then nocache, then the node keys; for example, a
        /// custom location with ProxyOptimal set ends in nocache, location, proxy_optimal.
        /// </summary>
        internal static Task<ProvideResponse> ProvideAsync(ProvideParams parameters, ILogger logger, CancellationToken token)
        {
            var list = GetObjectParams(parameters);
            var extraNodeArgs = GetNodeExtraParams(parameters.VpnNode);
            var extra = new List<QueryKeyValue>
            {
                new QueryKeyValue("nocache", DateTime.Now.Ticks)
            };
            extra.AddRange(extraNodeArgs);
            list.AddRange(extra);
            Uri uri = new Uri(HttpClientManager.CurrentBaseUri, ProvidePath).BuildUrlParameters(list.ToArray());
            logger?.LogTrace("Sending request: {Uri}", uri);
            return HttpClientManager.GetAsync(uri, parameters.AccessToken, token).Execute(ProvideParams.ResponseMapper);
        }


        /// <summary>
        /// The logger and base URI are not used; the file URI comes from the carrier, server name,
        /// a fixed file kind and the hash.
        /// </summary>
        internal static async Task<BypassDomainsResponse> BypassDomainsAsync(BypassDomainsParams parameters, CancellationToken token)
        {
            var sw = Stopwatch.StartNew();

            var param = await HttpClientManager.GetAsync(PathHelper.CreateRemoteFileUri(parameters.Carrier, parameters.ServerName, "bpl", parameters.Hash), token).ConfigureAwait(false);
            sw.Stop();

            return await BypassDomainsParams.ResponseMapper.FromResponse(param, sw.Elapsed).ConfigureAwait(false);
        }


        /// <summary>
        /// The serialized request is posted as a string body, and both the host address and
        /// ResolvedServerAddress go to PostWithAddressAsync.
        /// </summary>
        internal static async Task<WireguardConnectResponse> WireguardConnectAsync(WireguardConnectParams parameters, CancellationToken token)
        {
            var sw = Stopwatch.StartNew();

            var address = PathHelper.CreateRemoteUri(parameters.ServerAddress, "wireguard", "connect");
            using var content = new StringContent(parameters.SerializeRequest());
            var param = await HttpClientManager.PostWithAddressAsync(address, content, parameters.ResolvedServerAddress, token).ConfigureAwait(false);
            sw.Stop();

            return await WireguardConnectParams.ResponseMapper.FromResponse(param, sw.Elapsed).ConfigureAwait(false);
        }


        /// <summary>
        /// Same flow as connect, but with session parameters and the update path; disconnect shares
        /// these parameters.
        /// </summary>
        internal static async Task<WireguardUpdateResponse> WireguardUpdateAsync(WireguardSessionParams parameters, CancellationToken token)
        {
            var sw = Stopwatch.StartNew();

            var address = PathHelper.CreateRemoteUri(parameters.ServerAddress, "wireguard", "update");
            using var content = new StringContent(parameters.SerializeRequest());
            var param = await HttpClientManager.PostWithAddressAsync(address, content, parameters.ResolvedServerAddress, token).ConfigureAwait(false);
            sw.Stop();

            return await WireguardSessionParams.ResponseMapper.FromResponse(param, sw.Elapsed).ConfigureAwait(false);
        }


        /// <summary>
        /// No mapper is used: the response body is read to the end and thrown away, and true is
        /// returned whenever the post and the read finish without throwing.
        /// </summary>
        internal static async Task<bool> WireguardDisconnectAsync(WireguardSessionParams parameters, CancellationToken token)
        {
            var address = PathHelper.CreateRemoteUri(parameters.ServerAddress, "wireguard", "disconnect");
            using var content = new StringContent(parameters.SerializeRequest());
            var message = await HttpClientManager.PostWithAddressAsync(address, content, parameters.ResolvedServerAddress, token).ConfigureAwait(false);
            _ = await message.Content.ReadAsStringAsync(token).ConfigureAwait(false);
            return true;
        }


        /// <summary>
        /// Follows BypassDomainsAsync, but uses ServerAddress and a different file kind.
        /// </summary>
        internal static async Task<NetworkRulesResponse> NetworkRulesAsync(NetworkRulesParams parameters, CancellationToken token)
        {
            var sw = Stopwatch.StartNew();

            var param = await HttpClientManager.GetAsync(PathHelper.CreateRemoteFileUri(parameters.Carrier, parameters.ServerAddress, "cnl", parameters.Hash), token).ConfigureAwait(false);

            return await NetworkRulesParams.ResponseMapper.FromResponse(param, sw.Elapsed).ConfigureAwait(false);
        }


        /// <summary>
        /// Feedback adds no nocache key and, like purchase, posts with all data in the query
        /// string.
        /// </summary>
        internal static Task<FeedbackResponse> FeedbackAsync(FeedbackParams parameters, ILogger logger, CancellationToken token)
        {
            var list = GetObjectParams(parameters);
            var uri = new Uri(HttpClientManager.CurrentBaseUri, FeedbackPath).BuildUrlParameters(list.ToArray());
            _ = uri.BuildUrlParameters(Array.Empty<QueryKeyValue>());
            logger?.LogTrace("Sending request: {Uri}", uri);
            return HttpClientManager.PostAsync(uri, parameters.AccessToken, token).Execute(FeedbackParams.ResponseMapper);
        }


        /// <summary>
        /// Like NodesAsync, it uses the carrier's token and the instance mapper, but adds no
        /// nocache key.
        /// </summary>
        internal static Task<LocationsResponse> LocationsAsync(LocationsParams parameters, ILogger logger, CancellationToken token)
        {
            var list = GetObjectParams(parameters);
            var uri = new Uri(HttpClientManager.CurrentBaseUri, LocationsPath).BuildUrlParameters(list.ToArray());
            logger?.LogTrace("Sending request: {Uri}", uri);
            return HttpClientManager.GetAsync(uri, parameters.Carrier.Token, token).Execute(parameters.ResponseMapper);
        }

        /// <summary>
        /// Maps the node's type to extra query keys. A custom location returns early with location
        /// plus at most one proxy key; any other type gives private_group and/or country; a null or
        /// unmatched node gives an empty list.
        /// </summary>
        private static List<QueryKeyValue> GetNodeExtraParams(VpnNode vpnNode)
        {
            var queryParams = new List<QueryKeyValue>();
            if (vpnNode is VpnCustomLocation vpnCustomLocation)
            {
                queryParams.Add(new QueryKeyValue("location", vpnCustomLocation.ServerRepresentation));
                // ProxyOptimal wins: if it is true, proxy_location is left out even when set, and
                // a null or empty ProxyLocation adds nothing.
                if (vpnCustomLocation.ProxyOptimal)
                {
                    queryParams.Add(new QueryKeyValue("proxy_optimal", vpnCustomLocation.ProxyOptimal));
                }
                else if (!string.IsNullOrEmpty(vpnCustomLocation.ProxyLocation))
                {
                    queryParams.Add(new QueryKeyValue("proxy_location", vpnCustomLocation.ProxyLocation));
                }
                return queryParams;
            }
            else if (vpnNode is VpnPrivateGroup privateGroup)
            {
                queryParams.Add(new QueryKeyValue("private_group", privateGroup.ServerRepresentation));
            }
            // This is a separate if and not an else-if, so a private group that is also a
            // VpnServerCountry gets both private_group and country.
            if (vpnNode is VpnServerCountry loc)
            {
                queryParams.Add(new QueryKeyValue("country", loc.ServerRepresentation));
            }
            return queryParams;
        }

        /// <summary>
        /// Collects the public properties marked with ParamNameAttribute, each paired with its
        /// current value, including nulls and properties that ToString leaves out; properties
        /// without the attribute, such as Carrier, are skipped.
        /// </summary>
        private static List<QueryKeyValue> GetObjectParams(object obj)
        {
            var propertyInfoList = from prop in obj.GetType().GetProperties()
                                   where prop.IsDefined(typeof(ParamNameAttribute))
                                   select prop;
            var list = new List<QueryKeyValue>();
            foreach (var info in propertyInfoList)
            {
                // This cast cannot give null, because the where clause kept only properties that
                // define the attribute.
                var param = (ParamNameAttribute)info.GetCustomAttribute(typeof(ParamNameAttribute));
                list.Add(new QueryKeyValue(param.ParamName, info.GetValue(obj)));
            }
            return list;
        }
    }
}
