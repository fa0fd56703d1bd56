/*
 * Declares async lookups of dependent users and their profiles, and masquerading as one to obtain
 * session tokens, each authorized by an access token.
 */
using System.Threading.Tasks;
using Foundation.Common;
using Foundation.Auth;
using Suite.Common.Account;

namespace Suite.Service.Account
{
    public interface IDependentUserService
    {
        /// <summary>
        /// Each method returns its value paired with a bool flag.
        /// </summary>
        Task<(DependentUser[], bool)> GetDependentUsersAsync(IAuthToken accessToken, string subscription);
        Task<(DependentUserProfile, bool)> GetDependentUserProfileAsync(IAuthToken accessToken, string dependentUserId);
        Task<(SessionTokens, bool)> MasqueradeAsync(IAuthToken accessToken, string dependentUserId);
    }
}
