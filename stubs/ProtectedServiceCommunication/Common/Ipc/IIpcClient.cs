// Stands in for the SDK's IPC client contract (Calvotor.Sdk.ProtectedService.Communication).
using System.Threading;
using System.Threading.Tasks;

namespace Calvotor.Sdk.ProtectedService.Communication.Common.Ipc
{
    /// <summary>
    /// Sends one request to the protected service and returns its answer.
    /// </summary>
    public interface IIpcClient
    {
        Task<string> SendAsync(string request, CancellationToken cancellationToken);
    }
}
