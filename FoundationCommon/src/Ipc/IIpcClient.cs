using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Common.Ipc
{
    /// <summary>
    /// Sends messages to an <see cref="IIpcServer"/> of another process of this program.
    /// </summary>
    public interface IIpcClient
    {
        /// <param name="serverId">The id the server was started with; null for the default server.</param>
        /// <exception cref="System.OperationCanceledException">The server did not take the message before the token was cancelled.</exception>
        Task SendMessageAsync<T>(string? serverId, T message, CancellationToken cancellationToken);
    }
}
