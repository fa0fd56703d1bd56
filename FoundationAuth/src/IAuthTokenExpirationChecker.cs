/*
 * Tests a token for expiry; the refresh call takes no token.
 */
namespace Foundation.Auth
{
    public interface IAuthTokenExpirationChecker
    {
        bool IsAuthTokenExpired(IAuthToken token);
        void RefreshAuthToken();
    }
}
