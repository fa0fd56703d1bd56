/*
 * Accepts an install-update command and starts the updater's installation on a thread-pool task
 * without waiting for it, so the caller's request completes before the update runs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Suite.Common.Communication.Commands;
using Foundation.Annotations;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Foundation.Update;

namespace Suite.Service.Communication.Handlers.Commands
{
    internal sealed class ApplicationUpdateCommandHandler : Handler<Command, InstallApplicationUpdateCommand>, ICommandHandler
    {
        private readonly IUpdater _updater;

        public ApplicationUpdateCommandHandler(IUpdater updater)
            : base()
        {
            _updater = Check.NotNull(updater, nameof(updater));
        }

        public async Task HandleAsync(Command command, ICallerIdentity callerIdentity)
        {
            // Awaiting an already-completed task keeps the method async without suspending. The
            // started task is discarded, so its boolean result and any exception never reach the
            // caller.
            await Task.CompletedTask.ConfigureAwait(false);
#pragma warning disable 4014
            // OK to not await
            Task.Run(StartUpdate);
#pragma warning restore 4014
        }
        
        private async Task<bool> StartUpdate()
        {
            return await _updater.StartUpdateInstall(CancellationToken.None).ConfigureAwait(false);
        }
    }    
}
