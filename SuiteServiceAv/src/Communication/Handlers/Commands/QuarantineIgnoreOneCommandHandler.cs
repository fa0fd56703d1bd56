/*
 * Handles a command to ignore one quarantined item by passing it straight to the quarantine, with
 * no lookup or report, and finishes synchronously.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class QuarantineIgnoreOneCommandHandler : CommandHandler<QuarantineIgnoreOneCommand>
    {
        private readonly IQuarantine _quarantine;

        public QuarantineIgnoreOneCommandHandler(IQuarantine quarantine)
        {
            Check.NotNull(quarantine, nameof(quarantine));

            _quarantine = quarantine;
        }

        protected override Task HandleAsync(QuarantineIgnoreOneCommand command, ICallerIdentity callerIdentity)
        {
            _quarantine.Ignore(command.Item);

            // The work is done before this line, so the already-completed task only satisfies the
            // asynchronous signature.
            return Task.CompletedTask;
        }
    }
}
