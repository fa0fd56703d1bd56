using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common;

namespace Foundation.ServiceDiscovery.Unified.Authentication
{
    /// <summary>
    ///     • The access token of the unified service discovery and when it expires (UTC).
    /// </summary>
    public sealed record UnifiedSDAuthenticationToken(string AccessToken, DateTime ExpirationTimeUtc);

    /// <summary>
    ///     • Signs in to the unified service discovery with the partner's access token.
    /// </summary>
    public interface IUnifiedSDAuthenticationService
    {
        Task<UnifiedSDAuthenticationToken> Authenticate(Uri apiEndpoint, string partnerAccessToken, Reason reason, CancellationToken cancellationToken);
    }

    /// <summary>
    ///     • Holds the unified service discovery's access token: signs in when it is missing or about
    ///       to expire, and forgets it on sign-out.
    /// </summary>
    public interface IUnifiedSDAuthenticationStateService
    {
        Task<string> Login(ServiceDiscoveryParameters parameters, CancellationToken cancellationToken);

        Task Logout();
    }
}
