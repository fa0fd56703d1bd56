/*
 * Removes one quarantine entry, the command's Item, through the single-item Remove overload, and
 * completes immediately.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class QuarantineDestroyOneCommandHandler : CommandHandler<QuarantineDestroyOneCommand>
    {
        private readonly IQuarantine _quarantine;

        public QuarantineDestroyOneCommandHandler(IQuarantine quarantine)
        {
            Check.NotNull(quarantine, nameof(quarantine));
            _quarantine = quarantine;
        }

        protected override Task HandleAsync(QuarantineDestroyOneCommand command, ICallerIdentity callerIdentity)
        {
            // Unlike the multi-item destroy handler, no collection is built here. The work is
            // synchronous, so an exception from Remove escapes before any task is returned.
            _quarantine.Remove(command.Item);
            return Task.CompletedTask;
        }
    }
}
