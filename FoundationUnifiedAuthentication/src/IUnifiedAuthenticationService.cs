using System;
using System.Threading.Tasks;
using Foundation.Common;

namespace Foundation.UnifiedAuthentication
{
    /// <summary>
    /// Signs the account in to the partner backend with its VPN token.
    /// </summary>
    public interface IUnifiedAuthenticationService
    {
        Task<UnifiedAuthenticationResult> Authenticate(Reason reason);
    }

    public sealed record UnifiedAuthenticationResult(string AccessToken);

    /// <summary>
    /// Joins the tracked steps of one authentication attempt.
    /// </summary>
    public readonly record struct UnifiedAuthenticationAttemptID(Guid Value);

    public enum TrackingEventType
    {
        Auth,
        PartnerStatus,
        VpnRoutes
    }

    public enum AuthenticationBackend
    {
        Elite,
        Partner
    }

    /// <summary>
    /// Which side an error came from.
    /// </summary>
    public enum ErrorType
    {
        Client,
        Server
    }
}
