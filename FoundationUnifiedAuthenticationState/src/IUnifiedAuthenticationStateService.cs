using System.Threading;
using System.Threading.Tasks;
using Foundation.Common;

namespace Foundation.UnifiedAuthentication.State
{
    /// <summary>
    /// The account's partner sign-in: Login reuses the partner token it holds or signs in anew;
    /// Logout drops the tokens.
    /// </summary>
    public interface IUnifiedAuthenticationStateService
    {
        Task<UnifiedAuthenticationState> Login(Reason reason, CancellationToken cancellationToken = default);

        Task Logout();
    }

    /// <summary>
    /// The partner access token; empty when signing in failed.
    /// </summary>
    public sealed record UnifiedAuthenticationState(string AccessToken);
}
