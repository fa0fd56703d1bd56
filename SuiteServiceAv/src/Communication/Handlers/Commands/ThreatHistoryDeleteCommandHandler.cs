/*
 * Handles a command that deletes threat history entries by handing the command's Items collection
 * to the scan historian in one call, and finishes synchronously.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Av.History;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class ThreatHistoryDeleteCommandHandler : CommandHandler<ThreatHistoryDeleteCommand>
    {
        private readonly IScanHistorian _scanHistorian;

        public ThreatHistoryDeleteCommandHandler(IScanHistorian scanHistorian)
        {
            Check.NotNull(scanHistorian, nameof(scanHistorian));

            _scanHistorian = scanHistorian;
        }

        protected override Task HandleAsync(ThreatHistoryDeleteCommand command, ICallerIdentity callerIdentity)
        {
            // The items are passed as received, with no check for empty or unknown entries.
            // DeleteHistoryItems decides what happens in those cases.
            _scanHistorian.DeleteHistoryItems(command.Items);

            return Task.CompletedTask;
        }
    }
}
