// Stands in for the SDK's named-pipe IPC client (Calvotor.Sdk.ProtectedService.Communication).
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Calvotor.Sdk.ProtectedService.Communication.Common.Ipc.NamedPipe
{
    /// <summary>
    /// One connection per request to the protected service's pipe: the request and the answer are
    /// each one UTF-8 line.
    /// </summary>
    public sealed class NamedPipeClient : IIpcClient
    {
        public const string PipeName = "Calvotor.Sdk.ProtectedService";

        public async Task<string> SendAsync(string request, CancellationToken cancellationToken)
        {
            using var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            await pipe.ConnectAsync(cancellationToken).ConfigureAwait(false);

            using var writer = new StreamWriter(pipe, new UTF8Encoding(false), 4096, leaveOpen: true) { AutoFlush = true };
            using var reader = new StreamReader(pipe, Encoding.UTF8, false, 4096, leaveOpen: true);
            await writer.WriteLineAsync(request).ConfigureAwait(false);
            return await reader.ReadLineAsync().ConfigureAwait(false)
                ?? throw new IOException("The protected service closed the pipe without an answer.");
        }
    }
}
