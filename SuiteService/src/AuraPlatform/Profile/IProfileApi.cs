/*
 * Asynchronously fetches a profile response authorized by the given access token.
 */
using System.Threading.Tasks;
using Foundation.Auth;

namespace Suite.Service.AuraPlatform.Profile
{
    internal interface IProfileApi
    {
        Task<ProfileResponse> GetProfileAsync(IAuthToken accessToken);
    }
}
