/*
 * Holds the single-instance limit for the life of the first instance. It also runs an IPC server
 * named by the instance id and configured with maxConnections set to 1. Each RawCommandLine
 * received from a later instance is raised as the SecondInstanceStart event. Synchronous or
 * asynchronous disposal releases the limit and then stops the server.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Ipc;
using Foundation.Common.Threading;

namespace Foundation.Sdk.SingleInstance
{
    /// <summary>
    /// Limits the scope of a single process instance.
    /// </summary>
    internal sealed class SingleInstanceScope : ISingleInstanceScope, INotifySecondInstance, IAsyncDisposable, IDisposable
    {
        private readonly LimitSingleInstance _limitSingleInstance;
        private readonly IIpcServer _ipcServer;
        private readonly IIpcServerInstance _ipcServerInstance;

        /// <summary>
        /// If there are no subscribers, a received command line is dropped.
        /// </summary>
        public event EventHandler<ValueEventArgs<RawCommandLine>>? SecondInstanceStart;

        public SingleInstanceScope
            (
                [NotNull] LimitSingleInstance limitSingleInstance,
                [NotNull] IIpcServer ipcServer
            )
        {
            Check.NotNull(limitSingleInstance, nameof(limitSingleInstance));
            Check.NotNull(ipcServer, nameof(ipcServer));

            _limitSingleInstance = limitSingleInstance;
            _ipcServer = ipcServer;

            var configuration = new IpcServerConfiguration(
                limitSingleInstance.InstanceId,
                new IpcServerMessageHandler<RawCommandLine>(OnMessageReceived),
                maxConnections: 1
            );

            // The server starts in the constructor, so the scope listens as soon as it exists.
            _ipcServerInstance = _ipcServer.Start(configuration);
        }

        public async ValueTask DisposeAsync()
        {
            _limitSingleInstance.Dispose();
            await _ipcServerInstance.DisposeAsync().ConfigureAwait(false);
        }

        public void Dispose()
        {
            _limitSingleInstance.Dispose();
            _ipcServerInstance.Dispose();
        }

        private Task OnMessageReceived(RawCommandLine commandLine)
        {
            // Subscribers run synchronously on the calling thread, so the returned task is already
            // complete once they all return.
            SecondInstanceStart?.Invoke(this, new ValueEventArgs<RawCommandLine>(commandLine));
            return Task.CompletedTask;
        }
    }
}
