using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using NLog;

namespace Foundation.Common.Ipc
{
    /// <summary>
    /// Receives messages on a named pipe: each connection carries one message, read to its end and
    /// then handled.
    /// </summary>
    public sealed class NamedPipeServer : IIpcServer
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public IIpcServerInstance Start(IpcServerConfiguration configuration)
        {
            Check.NotNull(configuration, nameof(configuration));

            return new Instance(configuration);
        }

        private sealed class Instance : IIpcServerInstance
        {
            private readonly CancellationTokenSource _stop = new CancellationTokenSource();
            private readonly Task[] _listeners;
            private int _disposed;

            public Instance(IpcServerConfiguration configuration)
            {
                var name = NamedPipeNames.For(configuration.ServerId);
                // Each listener owns one pipe instance. The same count is the pipe's instance
                // limit, so all listeners can wait at once.
                var count = Math.Max(1, configuration.MaxConnections);
                _listeners = Enumerable.Range(0, count)
                    .Select(_ => Task.Run(() => ListenAsync(name, count, configuration.MessageHandler, _stop.Token)))
                    .ToArray();
            }

            public void Dispose()
            {
                // Only the first Dispose or DisposeAsync stops the server; later calls return at
                // once.
                if (Interlocked.Exchange(ref _disposed, 1) == 0)
                {
                    _stop.Cancel();
                    // This waits for every listener, including a message being handled; the
                    // handler itself gets no token.
                    Task.WaitAll(_listeners);
                    // The source is disposed only after the listeners end, since they read its
                    // token until then.
                    _stop.Dispose();
                }
            }

            public async ValueTask DisposeAsync()
            {
                if (Interlocked.Exchange(ref _disposed, 1) == 0)
                {
                    _stop.Cancel();
                    await Task.WhenAll(_listeners).ConfigureAwait(false);
                    _stop.Dispose();
                }
            }

            private static async Task ListenAsync(string name, int maxInstances, IpcServerMessageHandler handler, CancellationToken cancellationToken)
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        // A new instance per connection; disposing it after the message frees the
                        // slot for the next client.
                        using var pipe = new NamedPipeServerStream(name, PipeDirection.In, maxInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                        await pipe.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);

                        using var message = new MemoryStream();
                        // The copy reads until the client closes its end, so the message is whole
                        // only after this.
                        await pipe.CopyToAsync(message, 4096, cancellationToken).ConfigureAwait(false);
                        message.Position = 0;
                        // The pipe stays open while the handler runs, so a slow handler holds one
                        // of the instances.
                        await handler.HandleAsync(message).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }
                    catch (Exception e) when (e is IOException || e is System.Runtime.Serialization.SerializationException || e is InvalidCastException)
                    {
                        Logger.Warn(e, "An IPC message on {0} could not be received", name);
                    }
                }
            }
        }
    }
}
