using System;
using System.Threading.Tasks;
using Foundation.Auth;

namespace Foundation.AuraPlatform.Auth.Elite
{
    /// <summary>
    /// The account library's calls. Each blocks until the library answers; a call that fails leaves
    /// its reason in <see cref="LastErrorDescription"/>.
    /// </summary>
    public interface IEliteBackend
    {
        Tuple<bool, EliteStatus> Login(string email, string password);

        Tuple<bool, EliteStatus> ConfirmEmail(string code);

        /// <summary>
        /// Refreshes the session set by <see cref="SetToken"/> with its refresh token.
        /// </summary>
        Tuple<bool, EliteStatus> TokenRefresh(string refreshToken);

        /// <summary>
        /// Moves a session of the earlier product generation over to this one.
        /// </summary>
        Tuple<bool, EliteStatus> ElitePhase1Migration(string refreshToken);

        Tuple<bool, EliteStatus> Status();

        bool ActivateByEmail(string email);

        bool ActivateBySharedLicense(string email, string password);

        bool Logout();

        bool SetToken(string token);

        string DeviceHash();

        string LastErrorDescription();

        Tuple<bool, string> IdentityStatus();

        Tuple<bool, string> IdentityEnroll(string firstName, string lastName, string email);

        Tuple<bool, string> TotalCleanerEnroll();

        Tuple<bool, string> TotalCleanerStatus();

        Tuple<bool, EliteStatus> DeleteAccount();
    }

    /// <summary>
    /// Restores a session the earlier product generation left behind.
    /// </summary>
    public interface IPhase1Session
    {
        Task<EliteStatus> TryRestorePhase1Session(string refreshToken);

        SessionTokens GetStatusTokens(EliteStatus status);

        Task<string?> GetPhase1Token(string key);
    }
}
