/*
 * Passes the quarantine entries in command.Items to Ignore, wrapped in a read-only collection
 * built with the list's count.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class QuarantineIgnoreCommandHandler : CommandHandler<QuarantineIgnoreCommand>
    {
        private readonly IQuarantine _quarantine;

        public QuarantineIgnoreCommandHandler(IQuarantine quarantine)
        {
            Check.NotNull(quarantine, nameof(quarantine));
            _quarantine = quarantine;
        }

        protected override Task HandleAsync(QuarantineIgnoreCommand command, ICallerIdentity callerIdentity)
        {
            // As in the destroy handler, a null Items fails when Count is read, so Ignore is never
            // called.
            _quarantine.Ignore(command.Items.ToReadOnlyCollection(command.Items.Count));
            return Task.CompletedTask;
        }
    }
}
