/*
 * Starts an asynchronous check for updates through CheckForUpdates.
 */
using System.Threading.Tasks;

namespace Suite.Client.Av
{
    public interface ISignaturesUpdateService
    {
        Task CheckForUpdates();
    }
}
