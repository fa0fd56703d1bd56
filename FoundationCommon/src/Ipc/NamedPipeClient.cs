using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Common.Ipc
{
    /// <summary>
    /// Sends each message over a new connection to the server's named pipe.
    /// </summary>
    public sealed class NamedPipeClient : IIpcClient
    {
        public async Task SendMessageAsync<T>(string? serverId, T message, CancellationToken cancellationToken)
        {
            // The message is serialized before connecting, so a serialization failure never takes
            // a pipe instance.
            using var buffer = new MemoryStream();
            IpcServerMessageHandler.Write(buffer, message);

            using var pipe = new NamedPipeClientStream(".", NamedPipeNames.For(serverId), PipeDirection.Out, PipeOptions.Asynchronous);
            // This waits for a free server instance until the token is cancelled.
            await pipe.ConnectAsync(cancellationToken).ConfigureAwait(false);
            // GetBuffer may be longer than the data, so only Length bytes are sent. Closing the
            // pipe marks the end of the message for the server.
            await pipe.WriteAsync(buffer.GetBuffer(), 0, (int)buffer.Length, cancellationToken).ConfigureAwait(false);
            await pipe.FlushAsync(cancellationToken).ConfigureAwait(false);
        }
    }
}
