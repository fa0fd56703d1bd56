/*
 * Pauses the scan by wrapping the reason carried in the command in a new ScanActionMetadata and
 * passing it to the scan controls.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class PauseScanCommandHandler : CommandHandler<PauseScanCommand>
    {
        private readonly IScanControls _scanControls;

        public PauseScanCommandHandler(IScanControls scanControls)
        {
            Check.NotNull(scanControls, nameof(scanControls));
            _scanControls = scanControls;
        }

        protected override Task HandleAsync(PauseScanCommand command, ICallerIdentity callerIdentity)
        {
            // A fresh metadata object is built on every call. Its task is returned unawaited, so
            // completion and faults flow back to the caller.
            return _scanControls.PauseScanAsync(new ScanActionMetadata(command.Reason));
        }
    }
}
