/*
 * Fetches profile info with an access token, and through the second overload for a given client
 * identity.
 */
using System.Threading.Tasks;
using Foundation.Auth;
using Suite.Common.Account;

namespace Suite.Service.Account
{
    public interface IProfileInfoService
    {
        Task<ProfileInfo> GetProfileInfo(IAuthToken accessToken);

        Task<ProfileInfo> GetProfileInfo(ClientIdentity clientIdentity, IAuthToken accessToken);
    }
}
