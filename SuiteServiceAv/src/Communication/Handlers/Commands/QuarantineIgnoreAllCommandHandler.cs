/*
 * Calls the quarantine's IgnoreAll and completes at once. It reads nothing from the command or the
 * caller identity.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class QuarantineIgnoreAllCommandHandler : CommandHandler<QuarantineIgnoreAllCommand>
    {
        private readonly IQuarantine _quarantine;

        public QuarantineIgnoreAllCommandHandler(IQuarantine quarantine)
        {
            Check.NotNull(quarantine, nameof(quarantine));
            _quarantine = quarantine;
        }

        protected override Task HandleAsync(QuarantineIgnoreAllCommand command, ICallerIdentity callerIdentity)
        {
            // IgnoreAll runs to completion on the calling thread before the completed task is
            // handed back, so its exceptions escape synchronously.
            _quarantine.IgnoreAll();
            return Task.CompletedTask;
        }
    }
}
