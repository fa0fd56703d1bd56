/*
 * Base class for an HTTP client that handles sign-out, token refresh and dependent and family
 * account operations against the Aura platform's auth endpoints. Each public operation follows the
 * same path: convert the incoming token with ToAuthToken, await its endpoint URL from the URL
 * source, build a POST request with a JSON body and an auth header, send it through the base
 * class, then map the JSON reply into domain objects. Errors are translated in two layers. The
 * inner catch maps AuraApiResponseException status codes to SessionTokensException,
 * NotFamilyMemberException or AuthApiException. The outer HandleAuraApiException wraps the
 * remaining request and API failures. Sign-in itself is left to subclasses, which can use
 * GetSignInError to map its failures.
 */
#pragma warning disable CS0649
#pragma warning disable CS0169
#pragma warning disable CS8618
#pragma warning disable CS8602
#pragma warning disable CS8604
#pragma warning disable CS8625
#pragma warning disable CS8629

using System;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.AuraPlatform.Auth.Dto;
using Foundation.Auth;
using Foundation.Common.Web;
using NLog;
using System.Linq;
using Foundation.Common.Extensions;
using System.Globalization;

namespace Foundation.AuraPlatform.Auth
{

  /// <summary>
  /// Holds only read-only injected dependencies, so one instance can serve calls of every
  /// operation; all shared state lives in the two fields below and the static logger.
  /// </summary>
  internal abstract class AuthApi : AuraApiBase, IAuthApi
  {
    /// <summary>
    /// Shared by every instance and subclass; the methods log only their own name and never a token
    /// value.
    /// </summary>
    protected static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Supplies the X-API-KEY header value for the calls that do not carry a user access token
    /// (sign-out and refresh).
    /// </summary>
    private readonly IAuthApiKeyProvider
      apiKeyProvider;

    /// <summary>
    /// Each operation awaits its own endpoint URL from this source before building the request, so
    /// URLs are resolved per call, not at construction.
    /// </summary>
    private readonly IAuthApiUrlsSource
      urlsSource;

    /// <summary>
    /// Implemented by subclasses; GetSignInError below maps sign-in response failures for them.
    /// </summary>
    public abstract Task<IAccountInfo> SignInAsync(string userAlias, SecureString password);

    protected AuthApi(
      IAuraPlatformHttpMessageHandlerFactory httpMessageHandlerFactory,
      IAuthApiKeyProvider apiKeyProvider,
      IAuthApiUrlsSource urlsSource)
      : base(httpMessageHandlerFactory)
    {
      this.apiKeyProvider = Check.NotNull(apiKeyProvider, nameof(apiKeyProvider));
      this.urlsSource = Check.NotNull(urlsSource, nameof(urlsSource));
    }

    protected IAuthApiKeyProvider ApiKeyProvider => apiKeyProvider;

    protected IAuthApiUrlsSource UrlsSource => urlsSource;

    /// <summary>
    /// Posts the refresh token with the API key header; no reply body is read, so success is simply
    /// the absence of an exception.
    /// </summary>
    public virtual async Task SignOutAsync(IAuthToken refreshToken) {
      Logger.Trace(CultureInfo.InvariantCulture, "Executing SignOutAsync");
      var authRefreshToken1 = refreshToken.ToAuthToken();
      var uri = await UrlsSource.GetSignOutUrlAsync().ConfigureAwait(false);
      var httpMessageBuilder2 = new HttpRequestMessageBuilder(HttpMethod.Post, uri);
      // The key is awaited on every call rather than cached in this class.
      var apiKey = await ApiKeyProvider.ApiKey.ConfigureAwait(false);
      var signOutRequest3 = new SignOutRequest(authRefreshToken1.Value);
      var withJsonContent4 = httpMessageBuilder2.WithAuthorizationHeader("X-API-KEY", apiKey).WithJsonContent(signOutRequest3);
      // The request message is disposed only after the awaited lambda finishes, because the await
      // sits inside the using block.
      using (var requestMessage = withJsonContent4.Build())
      {
        // The lambda returns 0 only to fit HandleAuraApiException's Func<Task<T>> signature;
        // sign-out has no result.
        int num1 = await HandleAuraApiException(async () => {
          try
          {
            await SendRequestAsync(requestMessage).ConfigureAwait(false);
            return 0;
          }
          catch (AuraApiResponseException ex)
          {
            // A 401 means the refresh token was rejected, which callers can tell apart from other
            // failures by the SessionTokensException type.
            if (ex.StatusCode == HttpStatusCode.Unauthorized)
              throw new SessionTokensException(ex.Message);
            throw new AuthApiException(ex.Message, ex);
          }
        }).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Exchanges the refresh token for a new access/refresh pair and returns them wrapped in a new
    /// AccountInfo whose only set member is Tokens.
    /// </summary>
    public virtual async Task<IAccountInfo> RefreshTokensAsync(SessionTokens sessionTokens)
    {
      var sessionTokens1 = sessionTokens;
      // Checked before RefreshToken is dereferenced on the next lines.
      Check.NotNull(sessionTokens1, nameof (sessionTokens));
      Logger.Trace(CultureInfo.InvariantCulture, "Executing RefreshTokensAsync");
      var authRefreshToken1 = sessionTokens1.RefreshToken.ToAuthToken();
      var uri = await UrlsSource.GetRefreshTokensUrlAsync().ConfigureAwait(false);
      var httpMessageBuilder2 = new HttpRequestMessageBuilder(HttpMethod.Post, uri);
      var apiKey = await ApiKeyProvider.ApiKey.ConfigureAwait(false);
      var refreshTokenRequest3 = new RefreshTokenRequest(authRefreshToken1.Value);
      // Logs a fixed placeholder so the token itself never reaches the log.
      Logger.Trace(CultureInfo.InvariantCulture, "Request bearer token: <hidden>");
      var withJsonContent4 = httpMessageBuilder2.WithAuthorizationHeader("X-API-KEY", apiKey).WithJsonContent(refreshTokenRequest3);
      using (var requestMessage = withJsonContent4.Build())
        return new AccountInfo { Tokens = await HandleAuraApiException(async () => {
          try
          {
            var refreshTokenResponse = await SendRequestResultAsJsonObjectAsync<RefreshTokenResponse>(requestMessage).ConfigureAwait(false);
            if (refreshTokenResponse == null)
              throw new AuthApiException("Unknown response.");
            // The EliteToken is carried over unchanged from the input. Only the access and refresh
            // tokens are replaced from the response.
            return new SessionTokens(sessionTokens.EliteToken, new AuraAuthToken(refreshTokenResponse.AccessToken), new AuraAuthToken(refreshTokenResponse.RefreshToken));
          }
          catch (AuraApiResponseException ex)
          {
            if (ex.StatusCode == HttpStatusCode.Unauthorized)
              throw new SessionTokensException(ex.Message);
            // Some 400 replies also mean a bad refresh token. The message check is
            // case-insensitive, so "Invalid Refresh Token" becomes a SessionTokensException, while
            // any other 400 becomes AuthApiException.
            if (ex.StatusCode == HttpStatusCode.BadRequest && ex.Message.Contains("refresh token", StringComparison.OrdinalIgnoreCase))
              throw new SessionTokensException(ex.Message);
            throw new AuthApiException(ex.Message, ex);
          }
        }).ConfigureAwait(false) };
    }

    /// <summary>
    /// Not async, so the NotSupportedException is thrown at call time rather than returned as a
    /// faulted task.
    /// </summary>
    public Task<IAccountInfo> ConfirmEmailAsync(string userAlias)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Authenticates with the caller's access token in X-Auth-Token instead of the API key. Parent
    /// id and subscription are sent in the JSON body.
    /// </summary>
    public virtual async Task<IDependentUser[]> DependentListAsync(IAuthToken accessToken, string parentUserId, string subscription)
    {
      Logger.Trace(CultureInfo.InvariantCulture, "Executing DependentListAsync");
      var authAccessToken = accessToken.ToAuthToken();
      var uri = await UrlsSource.GetDependentListUrlAsync().ConfigureAwait(false);
      var requestMessageBuilder1 = new HttpRequestMessageBuilder(HttpMethod.Post, uri);
      var dependentListRequest1 = new DependentListRequest(parentUserId, subscription);
      var withJsonContent = requestMessageBuilder1.WithAuthorizationHeader("X-Auth-Token", authAccessToken.Value)
                                                  .WithJsonContent(dependentListRequest1);
      using (var requestMessage = withJsonContent.Build())
        return await HandleAuraApiException(async () => {
          try
          {
            var requestResultAsJsonObjectAsync = await SendRequestResultAsJsonObjectAsync<DependentListResponse[]>(requestMessage).ConfigureAwait(false);
            if (requestResultAsJsonObjectAsync == null)
              throw new AuthApiException("Unknown response.");
            // The response is a bare array. Each entry is flattened by taking first and last name
            // from its CustomData, and an empty array yields an empty result.
            return requestResultAsJsonObjectAsync.Select(x => new DependentUser(x.UserId, x.ParentUserId, x.Email, x.CustomData.FirstName, x.CustomData.LastName)).ToArray();
          }
          catch (AuraApiResponseException ex)
          {
            if (ex.StatusCode == HttpStatusCode.Unauthorized)
              throw new SessionTokensException(ex.Message);
            throw new AuthApiException(ex.Message, ex);
          }
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Requests tokens that act as the given dependent user; the access token belongs to the parent
    /// making the call.
    /// </summary>
    public virtual async Task<SessionTokens> DependentMasqueradeAsync(
      IAuthToken accessToken, string parentUserId, string dependentUserId)
    {
      Logger.Trace(CultureInfo.InvariantCulture, "Executing DependentMasqueradeAsync");
      var authAccessToken = accessToken.ToAuthToken();
      var uri = await UrlsSource.GetDependentMasqueradeUrlAsync().ConfigureAwait(false);
      var requestMessageBuilder1 = new HttpRequestMessageBuilder(HttpMethod.Post, uri);
      var masqueradeRequest = new DependentMasqueradeRequest(parentUserId, dependentUserId);
      var withJsonContent = requestMessageBuilder1.WithAuthorizationHeader("X-Auth-Token", authAccessToken.Value).WithJsonContent(masqueradeRequest);
      using (var requestMessage = withJsonContent.Build())
        return await HandleAuraApiException(async () => {
          try
          {
            var requestResultAsJsonObjectAsync = await SendRequestResultAsJsonObjectAsync<RefreshTokenResponse>(requestMessage).ConfigureAwait(false);
            if (requestResultAsJsonObjectAsync == null)
              throw new AuthApiException("Unknown response.");
            // The response carries no elite token, so that slot is filled with AuthToken.Invalid.
            // Only the access and refresh tokens are usable.
            return new SessionTokens(AuthToken.Invalid, new AuraAuthToken(requestResultAsJsonObjectAsync.AccessToken), new AuraAuthToken(requestResultAsJsonObjectAsync.RefreshToken));
          }
          catch (AuraApiResponseException ex)
          {
            if (ex.StatusCode == HttpStatusCode.Unauthorized)
              throw new SessionTokensException(ex.Message);
            throw new AuthApiException(ex.Message, ex);
          }
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Same request shape as DependentListAsync, but the body carries only the parent id and the
    /// reply is an object with a Members collection.
    /// </summary>
    public virtual async Task<IFamilyMember[]> FamilyMemberListAsync(IAuthToken accessToken, string parentUserId)
    {
      Logger.Trace(CultureInfo.InvariantCulture, "Executing FamilyMemberListAsync");
      var authAccessToken = accessToken.ToAuthToken();
      var uri = await UrlsSource.GetFamilyMemberListUrlAsync().ConfigureAwait(false);
      var requestMessageBuilder1 = new HttpRequestMessageBuilder(HttpMethod.Post, uri);
      var familyListRequest = new FamilyMemberListRequest(parentUserId);
      var withJsonContent = requestMessageBuilder1.WithAuthorizationHeader("X-Auth-Token", authAccessToken.Value)
                                                  .WithJsonContent(familyListRequest);
      using (var requestMessage = withJsonContent.Build())
        return await HandleAuraApiException(async () => {
          try
          {
            var requestResultAsJsonObjectAsync = await SendRequestResultAsJsonObjectAsync<FamilyMemberListResponse>(requestMessage).ConfigureAwait(false);
            if (requestResultAsJsonObjectAsync == null)
              throw new AuthApiException("Unknown response.");
            // Names come from each member's Profile, unlike the dependent list, which reads
            // CustomData.
            return requestResultAsJsonObjectAsync.Members.Select(x => new FamilyMember(x.UserId, x.Role, x.Profile.FirstName, x.Profile.LastName)).ToArray();
          }
          catch (AuraApiResponseException ex)
          {
            if (ex.StatusCode == HttpStatusCode.Unauthorized)
              throw new SessionTokensException(ex.Message);
            // The message comparison is exact and case-sensitive. Only a 404 whose text is
            // precisely "Not a family member" becomes NotFamilyMemberException; any other 404
            // becomes AuthApiException.
            if (ex.StatusCode == HttpStatusCode.NotFound && ex.Message == "Not a family member")
              throw new NotFamilyMemberException(ex.Message);
            throw new AuthApiException(ex.Message, ex);
          }
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Mirrors DependentMasqueradeAsync for family members and uses the same 401 and 404 mapping as
    /// FamilyMemberListAsync.
    /// </summary>
    public virtual async Task<SessionTokens> FamilyMasqueradeAsync(
      IAuthToken accessToken, string parentUserId, string memberId)
    {
      Logger.Trace(CultureInfo.InvariantCulture, "Executing FamilyMasqueradeAsync");
      var authAccessToken = accessToken.ToAuthToken();
      var uri = await UrlsSource.GetFamilyMasqueradeUrlAsync().ConfigureAwait(false);
      var requestMessageBuilder1 = new HttpRequestMessageBuilder(HttpMethod.Post, uri);
      var masqueradeRequest = new FamilyMasqueradeRequest(parentUserId, memberId);
      var withJsonContent = requestMessageBuilder1.WithAuthorizationHeader("X-Auth-Token", authAccessToken.Value).WithJsonContent(masqueradeRequest);
      using (var requestMessage = withJsonContent.Build())
        return await HandleAuraApiException(async () => {
          try
          {
            var requestResultAsJsonObjectAsync = await SendRequestResultAsJsonObjectAsync<RefreshTokenResponse>(requestMessage).ConfigureAwait(false);
            if (requestResultAsJsonObjectAsync == null)
              throw new AuthApiException("Unknown response.");
            return new SessionTokens(AuthToken.Invalid, new AuraAuthToken(requestResultAsJsonObjectAsync.AccessToken), new AuraAuthToken(requestResultAsJsonObjectAsync.RefreshToken));
          }
          catch (AuraApiResponseException ex)
          {
            if (ex.StatusCode == HttpStatusCode.Unauthorized)
              throw new SessionTokensException(ex.Message);
            if (ex.StatusCode == HttpStatusCode.NotFound && ex.Message == "Not a family member")
              throw new NotFamilyMemberException(ex.Message);
            throw new AuthApiException(ex.Message, ex);
          }
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// The outer translation layer: AuraApiRequestException becomes AuthApiRequestException, and
    /// other AuraApiException becomes AuthApiException. Exceptions of other types, such as those
    /// thrown by the inner catches, pass through unchanged.
    /// </summary>
    protected static async Task<T> HandleAuraApiException<T>(Func<Task<T>> action)
    {
      try
      {
        return await action().ConfigureAwait(false);
      }
      catch (AuraApiRequestException e)
      {
        throw new AuthApiRequestException(e.Message, e);
      }
      catch (AuraApiException ex)
      {
        throw new AuthApiException(ex.Message, ex);
      }
    }

    /// <summary>
    /// Returns the mapped exception instead of throwing it, so the subclass decides where to throw.
    /// Both 404 and 401 become InvalidCredentialsException. A 400 becomes AccountLockedException
    /// only when its message is exactly "Account has been locked", and anything else becomes
    /// AuthApiException.
    /// </summary>
    protected static Exception GetSignInError(AuraApiResponseException e)
    {
      AuthApiException signInError;
      switch (e.StatusCode)
      {
        case HttpStatusCode.NotFound:
          signInError = new InvalidCredentialsException(e.Message, e);
          break;
        case HttpStatusCode.Unauthorized:
          signInError = new InvalidCredentialsException(e.Message, e);
          break;
        case HttpStatusCode.BadRequest:
          signInError = e.Message == "Account has been locked" ? new AccountLockedException(e.Message) : new AuthApiException(e.Message, e);
          break;
        // 429 is the HTTP Too Many Requests status; AuthRequestThrottledException, like
        // AccountLockedException, is built without the original exception as inner.
        case (HttpStatusCode) 429:
          signInError = new AuthRequestThrottledException(e.Message);
          break;
        default:
          signInError = new AuthApiException(e.Message, e);
          break;
      }

      return signInError;
    }
  }
}
