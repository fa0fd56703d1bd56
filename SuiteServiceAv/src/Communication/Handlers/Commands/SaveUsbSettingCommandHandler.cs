/*
 * Handles a command that saves a USB setting by passing the command's Element to the USB manager,
 * synchronously.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class SaveUsbSettingCommandHandler : CommandHandler<SaveUsbSettingCommand>
    {
        private readonly IUsbManager _usbManager;

        public SaveUsbSettingCommandHandler(IUsbManager usbManager)
        {
            Check.NotNull(usbManager, nameof(usbManager));

            _usbManager = usbManager;
        }

        protected override Task HandleAsync(SaveUsbSettingCommand command, ICallerIdentity callerIdentity)
        {
            _usbManager.SaveUsbSetting(command.Element);

            // Saving happens before this return, so any exception from SaveUsbSetting is thrown
            // directly. The completed task only fits the asynchronous handler contract.
            return Task.CompletedTask;
        }
    }
}
