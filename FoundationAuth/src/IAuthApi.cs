using System.Threading.Tasks;
using Foundation.Rpc;
using System.Net.Http;
using System.Security;
using System.Diagnostics.Contracts;

namespace Foundation.Auth
{
    public interface IAuthApi
    {
        /// <summary>
        /// Takes the password as a SecureString rather than a plain string.
        /// </summary>
        Task<IAccountInfo> SignInAsync(string userAlias, SecureString password);

        /// <summary>
        /// Returns account state like sign-in, so a caller can continue the session from the
        /// result.
        /// </summary>
        Task<IAccountInfo> ConfirmEmailAsync(string userAlias);

        /// <summary>
        /// Sign Out
        /// </summary>
        /// <param name="refreshToken">Refresh token for the session.</param>
        Task SignOutAsync(IAuthToken refreshToken);

        /// <summary>
        /// Refresh any tokens that need refreshing.
        /// </summary>
        Task<IAccountInfo> RefreshTokensAsync(SessionTokens sessionTokens);

        /// <summary>
        /// Retrieves a list of dependent users for the given parent.
        /// </summary>
        /// <param name="parentUserId">identifier for the parent user (uid)</param>
        Task<IDependentUser[]> DependentListAsync(IAuthToken accessToken, string parentUserId, string subscription);
    
        /// <summary>
        /// Masquerades as a given dependent user.
        /// </summary>
        /// <param name="parentUserId">identifier for the parent user (uid)</param>
        /// <param name="dependentUserId">identifier for the dependent user to masquerade as (uid)</param>
        Task<SessionTokens> DependentMasqueradeAsync(IAuthToken accessToken, string parentUserId, string dependentUserId);


        /// <summary>
        /// Retrieves a list of family members for a given parent account.
        /// </summary>
        /// <param name="parentUserId">identifier for the parent user (uid)</param>
        Task<IFamilyMember[]> FamilyMemberListAsync(IAuthToken accessToken, string parentUserId);

        /// <summary>
        /// Masquerades as a family member
        /// </summary>
        /// <param name="parentUserId">identifier for the parent user (uid)</param>
        /// <param name="memberId">identifier for the family member user to masquerade as (uid)</param>
        Task<SessionTokens> FamilyMasqueradeAsync(IAuthToken accessToken, string parentUserId, string memberId);
    }

}
