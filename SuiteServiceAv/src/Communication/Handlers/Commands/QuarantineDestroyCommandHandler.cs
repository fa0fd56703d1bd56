/*
 * Removes the quarantine entries listed in command.Items by passing them to Remove as a read-only
 * collection built with the list's count.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class QuarantineDestroyCommandHandler : CommandHandler<QuarantineDestroyCommand>
    {
        private readonly IQuarantine _quarantine;

        public QuarantineDestroyCommandHandler(IQuarantine quarantine)
        {
            Check.NotNull(quarantine, nameof(quarantine));
            _quarantine = quarantine;
        }

        protected override Task HandleAsync(QuarantineDestroyCommand command, ICallerIdentity callerIdentity)
        {
            // Arguments are evaluated before the extension call, so a null Items throws when Count
            // is read and Remove is never reached.
            _quarantine.Remove(command.Items.ToReadOnlyCollection(command.Items.Count));
            return Task.CompletedTask;
        }
    }
}
