/*
 * Handles a stop-scan command by forwarding its Reason, wrapped in ScanActionMetadata, to the scan
 * controls.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class StopScanCommandHandler : CommandHandler<StopScanCommand>
    {
        private readonly IScanControls _scanControls;

        public StopScanCommandHandler(IScanControls scanControls)
        {
            Check.NotNull(scanControls, nameof(scanControls));

            _scanControls = scanControls;
        }

        protected override Task HandleAsync(StopScanCommand command, ICallerIdentity callerIdentity)
        {
            // Returning the task unawaited passes StopScanAsync's completion and failures straight
            // to whoever awaits the handler.
            return _scanControls.StopScanAsync(new ScanActionMetadata(command.Reason));
        }
    }
}
