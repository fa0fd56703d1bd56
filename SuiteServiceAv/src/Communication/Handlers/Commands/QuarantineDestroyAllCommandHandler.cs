/*
 * Calls the quarantine's RemoveAll and completes at once. It reads neither the command's contents
 * nor the caller identity.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class QuarantineDestroyAllCommandHandler : CommandHandler<QuarantineDestroyAllCommand>
    {
        private readonly IQuarantine _quarantine;

        public QuarantineDestroyAllCommandHandler(IQuarantine quarantine)
        {
            Check.NotNull(quarantine, nameof(quarantine));
            _quarantine = quarantine;
        }

        protected override Task HandleAsync(QuarantineDestroyAllCommand command, ICallerIdentity callerIdentity)
        {
            // RemoveAll finishes before the completed task is returned, so an exception surfaces
            // synchronously from HandleAsync instead of through the task.
            _quarantine.RemoveAll();
            return Task.CompletedTask;
        }
    }
}
