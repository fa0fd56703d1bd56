/*
 * Handles a USB whitelist command by passing the command's Element and UsbName together to the USB
 * manager's SetUsbWhitelist, and finishes synchronously.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class SetUsbWhitelistCommandHandler : CommandHandler<SetUsbWhitelistCommand>
    {
        private readonly IUsbManager _usbManager;

        public SetUsbWhitelistCommandHandler(IUsbManager usbManager)
        {
            Check.NotNull(usbManager, nameof(usbManager));

            _usbManager = usbManager;
        }

        protected override Task HandleAsync(SetUsbWhitelistCommand command, ICallerIdentity callerIdentity)
        {
            _usbManager.SetUsbWhitelist(command.Element, command.UsbName);

            // SetUsbWhitelist has returned before this line, so nothing is awaited. The completed
            // task only fits the handler contract.
            return Task.CompletedTask;
        }
    }
}
