/*
 * Decides at startup whether this process is the first instance for a given instance id. If
 * LimitSingleInstance reports that another instance is running, the guard sends this process's raw
 * command line to that instance over IPC, waiting at most five seconds. It then disposes the limit
 * object and returns null. Otherwise it returns a SingleInstanceScope, which takes over the limit
 * object and starts an IPC server so that later instances can reach this one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Ipc;
using Foundation.Common.Threading;
using Microsoft.Extensions.Logging;

namespace Foundation.Sdk.SingleInstance
{
    /// <summary>
    /// Prevents the program from starting multiple instances. An instance
    /// can output its command line to the first instance through ipc.
    /// </summary>
    internal sealed class SingleInstanceGuard : ISingleInstanceGuard
    {
        private readonly ILogger<SingleInstanceGuard> _logger;
        private readonly RawCommandLine _commandLine;
        private readonly IIpcServer _ipcServer;
        private readonly IIpcClient _ipcClient;

        private static readonly TimeSpan _ipcRequestTimeout = TimeSpan.FromSeconds(5);

        public SingleInstanceGuard
            (
                ILogger<SingleInstanceGuard> logger,
                RawCommandLine commandLine,
                IIpcServer ipcServer,
                IIpcClient ipcClient
            )
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(commandLine, nameof(commandLine));
            Check.NotNull(ipcServer, nameof(ipcServer));
            Check.NotNull(ipcClient, nameof(ipcClient));

            _logger = logger;
            _commandLine = commandLine;
            _ipcServer = ipcServer;
            _ipcClient = ipcClient;
        }

        public async Task<ISingleInstanceScope> TryOpenSingleInstanceScopeAsync(string? instanceId)
        {
            var limitSingleInstance = new LimitSingleInstance(instanceId);
            if (limitSingleInstance.IsAnotherInstanceRunning())
            {
                _logger.LogInformation("An instance of the application is already running! InstanceId={InstanceId}", instanceId);

                try
                {
                    try
                    {
                        // The source cancels after five seconds, so an unresponsive first instance
                        // delays startup by at most that long. The cancellation is caught below
                        // and only logged.
                        using var ts = new CancellationTokenSource(_ipcRequestTimeout);
                        await _ipcClient.SendMessageAsync(instanceId, _commandLine, ts.Token).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        _logger.LogWarning("Failed to connect to the first instance through ipc. InstanceId={InstanceId}", instanceId);
                    }
                }
                finally
                {
                    // The limit object is released whether the send succeeds, times out or throws,
                    // because this process will not run as the single instance.
                    limitSingleInstance.Dispose();
                }

                return null;
            }

            // Ownership of limitSingleInstance passes to the scope, which disposes it.
            return new SingleInstanceScope(limitSingleInstance, _ipcServer);
        }
    }
}
