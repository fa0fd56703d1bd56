/*
 * Shuts this application down with exit code 0 when the shutdown IPC event is signaled, passing
 * the request to the application's control interface.
 */
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Ipc;
using Foundation.Sdk.Ipc;

namespace Foundation.Sdk.Presentation
{
    internal sealed class RemoteApplicationControl
        : IpcEventReceiverService
    {
        private readonly IApplicationControls control;

        /// <summary>
        /// Listens for the shutdown event that other programs signal to this process.
        /// </summary>
        public RemoteApplicationControl(IApplicationControls control)
            : base(IpcEventNames.ShutdownApplication)
        {
            this.control = Check.NotNull(control, nameof(control));
        }

        // [override IpcEventReceiverService]
        protected override Task<bool> HandleEventSignaled(CancellationToken cancellationToken)
        {
            // PresentationApplication implements this by invoking Shutdown on its dispatcher, so
            // the request can safely come from the IPC handler.
            control.Shutdown(0);
            return Task.FromResult(false);
        }
    }
}
