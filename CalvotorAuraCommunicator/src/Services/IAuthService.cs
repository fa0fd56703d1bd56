/*
 * Logs the user in or out, each call returning a success flag.
 */
namespace Calvotor.Aura.Communicator.Services
{
    public interface IAuthService
    {
        bool Login();
        bool Logout();
    }
}
