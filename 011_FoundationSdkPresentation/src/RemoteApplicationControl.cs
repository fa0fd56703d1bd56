using System.Threading;
using System.Threading.Tasks;
using Foundation.Sdk.Ipc;

namespace Foundation.Sdk.Presentation
{
    internal sealed class RemoteApplicationControl
        : IpcEventReceiverService
    {
        private readonly IApplicationControls control;

        // [override IpcEventReceiverService]
        protected override Task<bool> HandleEventSignaled(CancellationToken cancellationToken)
        {
            // Any signaled event asks for a normal shutdown with exit code 0.
            control.Shutdown(0);
            return Task.FromResult(false);
        }
    }
}
