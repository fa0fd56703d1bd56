/*
 * Registers and unregisters the device under an access token, with synchronous checks of
 * registration and skip status.
 */
using System.Threading.Tasks;
using Foundation.Auth;

namespace Suite.Service.Account
{
    public interface IDeviceService
    {
        Task RegisterDeviceAsync(IAuthToken accessToken);

        Task UnregisterDeviceAsync(IAuthToken accessToken);

        bool IsDeviceRegistered(IAuthToken accessToken);

        bool ShouldSkipDeviceRegister();
    }
}
