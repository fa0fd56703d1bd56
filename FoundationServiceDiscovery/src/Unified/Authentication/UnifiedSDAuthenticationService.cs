using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Foundation.ServiceDiscovery.Unified.Authentication
{
    /// <summary>
    ///     • Signs in at the unified service discovery's endpoint: posts the partner's access token to
    ///       "auth/partner" and takes the access token and its lifetime in seconds from the answer.
    /// </summary>
    internal sealed class UnifiedSDAuthenticationService : IUnifiedSDAuthenticationService
    {
        private readonly IHttpChannelFactory _channelFactory;

        public UnifiedSDAuthenticationService([NotNull] IHttpChannelFactory channelFactory)
        {
            _channelFactory = Check.NotNull(channelFactory, nameof(channelFactory));
        }

        public async Task<UnifiedSDAuthenticationToken> Authenticate(Uri apiEndpoint, string partnerAccessToken, Reason reason, CancellationToken cancellationToken)
        {
            Check.NotNull(apiEndpoint, nameof(apiEndpoint));
            Check.NotNull(reason, nameof(reason));

            var body = new JObject { ["access_token"] = partnerAccessToken, ["reason"] = reason.Name };
            // Each call creates and disposes its own channel with default parameters, so calls
            // share no connection state.
            using (var channel = _channelFactory.Create(apiEndpoint, new ChannelParameters()))
            using (var content = new StringContent(body.ToString(Formatting.None)))
            {
                content.Headers.ContentType = MediaType.Json;
                // A non-success status throws from EnsureSuccessStatusCode before the body is
                // read, so no token is built from an error answer.
                using (var request = channel.CreateRequest(HttpMethod.Post, "auth/partner", content))
                using (var response = (await request.Invoke(cancellationToken).ConfigureAwait(false)).EnsureSuccessStatusCode())
                {
                    var answer = await response.ReadAsJson().ConfigureAwait(false)
                                 ?? throw new InvalidOperationException("The sign-in answer is empty.");
                    // The expiry is counted from when the answer is read, so it falls a little
                    // after the service's own. For example, expires_in 3600 gives one hour from
                    // now. A missing expires_in gives an expiry of now, so the token is already
                    // due.
                    return new UnifiedSDAuthenticationToken(
                        (string?)answer["access_token"] ?? throw new InvalidOperationException("The sign-in answer has no access token."),
                        DateTime.UtcNow.AddSeconds((double?)answer["expires_in"] ?? 0));
                }
            }
        }
    }
}
