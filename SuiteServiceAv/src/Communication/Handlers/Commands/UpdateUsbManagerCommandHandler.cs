/*
 * Applies the USB settings carried in command.USBManager by passing them to the USB manager's
 * UpdateUsbSetting.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal class UpdateUsbManagerCommandHandler : CommandHandler<UpdateUsbManagerCommand>
    {
        private IUsbManager _usbManager;

        public UpdateUsbManagerCommandHandler(IUsbManager usbManager)
        {
            Check.NotNull(usbManager, nameof(usbManager));
            _usbManager = usbManager;
        }
        
        protected override Task HandleAsync(UpdateUsbManagerCommand command, ICallerIdentity callerIdentity)
        {
            // The update is synchronous, so an exception from UpdateUsbSetting propagates straight
            // out of HandleAsync before any task is created.
            _usbManager.UpdateUsbSetting(command.USBManager);
            return Task.CompletedTask;
        }
    }
}
