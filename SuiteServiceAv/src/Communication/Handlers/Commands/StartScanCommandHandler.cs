/*
 * Handles a start-scan command by forwarding three things to the scan controls: the scan type, the
 * paths converted to an array, and the Reason wrapped in ScanActionMetadata.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class StartScanCommandHandler : CommandHandler<StartScanCommand>
    {
        private readonly IScanControls _scanControls;

        public StartScanCommandHandler(IScanControls scanControls)
        {
            Check.NotNull(scanControls, nameof(scanControls));

            _scanControls = scanControls;
        }

        protected override Task HandleAsync(StartScanCommand command, ICallerIdentity callerIdentity)
        {
            // The returned task is the scan controls' own, so the handler finishes when
            // StartScanAsync does.
            return _scanControls.StartScanAsync(command.ScanType, command.ScanPaths.ToArray(command.ScanPaths.Count), new ScanActionMetadata(command.Reason));
        }
    }
}
