/*
 * Passes the command's WhitelistedUsb value to the USB manager's UpdateWhitelistedUSB and returns
 * a completed task.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class UpdateWhitelistedUsbCommandHandler : CommandHandler<UpdateWhitelistedUSBCommand>
    {
        private readonly IUsbManager _usbManager;

        public UpdateWhitelistedUsbCommandHandler(IUsbManager usbManager)
        {
            Check.NotNull(usbManager, nameof(usbManager));
            _usbManager = usbManager;
        }

        protected override Task HandleAsync(UpdateWhitelistedUSBCommand command, ICallerIdentity callerIdentity)
        {
            // Nothing is awaited. The caller's RPC finishes once this synchronous call returns,
            // and a failure is raised directly rather than through the returned task.
            _usbManager.UpdateWhitelistedUSB(command.WhitelistedUsb);
            return Task.CompletedTask;
        }
    }
}
