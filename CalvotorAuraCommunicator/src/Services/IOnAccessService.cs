/*
 * Starts on-access scanning with a thread count and a callback, and stops it again.
 */
namespace Calvotor.Aura.Communicator.Services
{
    public interface IOnAccessService
    {
        void Initialize(int threadsCount, ScanCallbackHandler scanCallbackHandler);

        void Uninitialize();
    }
}
