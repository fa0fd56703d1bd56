/*
 * Handles a resume-scan command by forwarding it to the scan controls, with the command's Reason
 * wrapped in ScanActionMetadata.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class ResumeScanCommandHandler : CommandHandler<ResumeScanCommand>
    {
        private readonly IScanControls _scanControls;

        public ResumeScanCommandHandler(IScanControls scanControls)
        {
            Check.NotNull(scanControls, nameof(scanControls));

            _scanControls = scanControls;
        }

        protected override Task HandleAsync(ResumeScanCommand command, ICallerIdentity callerIdentity)
        {
            // The scan controls' task is returned directly, so its completion and any exception
            // flow back to whoever awaits HandleAsync.
            return _scanControls.ResumeScanAsync(new ScanActionMetadata(command.Reason));
        }
    }
}
