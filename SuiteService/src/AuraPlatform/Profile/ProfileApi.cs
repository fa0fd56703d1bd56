/*
 * Fetches a user's Aura profile by deriving the user id from the access token, resolving the
 * profile URL for that id, and posting a JSON request that carries the same id under a bearer
 * authorization header. The response is deserialized by the inherited JSON send helper. A null
 * result and any AuraApiException both surface as ProfileApiException, so callers only have to
 * handle that one type.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Foundation.Annotations;
using Foundation.Auth;
using Foundation.AuraPlatform;
using Foundation.Common.Web;

using NLog;

namespace Suite.Service.AuraPlatform.Profile;

/// <summary>
/// <para>
/// Provides methods to retrieve information about profiles attached to Aura
/// platform user accounts.
/// </para>
/// </summary>
internal sealed class ProfileApi : AuraApiBase, IProfileApi
{
    private static readonly ILogger _s_logger = LogManager.GetCurrentClassLogger();

    private readonly IProfileUrlsSource _urlsSource;
    private readonly IAuthTokenDetailsProvider _tokenDetailsProvider;

    public ProfileApi(
        IProfileHttpMessageHandlerFactory httpMessageHandlerFactory,
        IProfileUrlsSource urlsSource,
        IAuthTokenDetailsProvider tokenDetailsProvider) :
        base(httpMessageHandlerFactory) =>
        (_urlsSource, _tokenDetailsProvider) = (
            Check.NotNull(urlsSource, nameof(urlsSource)),
            Check.NotNull(
                tokenDetailsProvider,
                nameof(tokenDetailsProvider)));

    public async Task<ProfileResponse> GetProfileAsync(
        IAuthToken accessToken)
    {
        _s_logger.Trace($"{nameof(GetProfileAsync)} starting...");

        Check.NotNull(accessToken, nameof(accessToken));

        // The same user id drives both the URL lookup and the request body, so the two always
        // refer to the same account.
        var userId = _tokenDetailsProvider.GetUserId(accessToken);
        var url =
            await _urlsSource.GetProfileUrlAsync(userId).
                ConfigureAwait(continueOnCapturedContext: false);

        var postData = new ProfileRequest { UserId = userId, };
        // The using declaration disposes the request message after the send completes or throws.
        using var request =
            new HttpRequestMessageBuilder(HttpMethod.Post, url).
                WithAuthorizationHeader("Bearer", accessToken.ToString()!).
                WithJsonContent(postData).
                Build();

        try
        {
            var responseDeserializable =
                await SendRequestResultAsJsonObjectAsync<ProfileResponse>(
                        request).
                    ConfigureAwait(continueOnCapturedContext: false);

            // A null deserialization result is turned into an exception rather than returned, so
            // callers never receive a null profile.
            return responseDeserializable ??
                throw new ProfileApiException("The profile response could not be deserialized.");
        }
        catch (AuraApiException e)
        {
            // Keeps the original message and nests the original exception so its details stay
            // available.
            throw new ProfileApiException(e.Message, innerException: e);
        }
    }
}
