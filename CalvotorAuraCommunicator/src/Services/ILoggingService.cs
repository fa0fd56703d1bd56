/*
 * Turns debug logging on or off, each call returning a success flag.
 */
namespace Calvotor.Aura.Communicator.Services
{
    public interface ILoggingService
    {
        bool EnableDebugLogging();
        bool DisableDebugLogging();
    }
}
