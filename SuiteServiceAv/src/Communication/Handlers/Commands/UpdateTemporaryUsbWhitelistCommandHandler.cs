/*
 * Forwards the command's TemporaryList to the USB manager's UpdateTemporaryUsbWhitelist and
 * completes immediately. It reads no other field of the command.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class UpdateTemporaryUsbWhitelistCommandHandler :
        CommandHandler<UpdateTemporaryUsbWhitelistCommand>
    {
        private readonly IUsbManager _usbManager;

        public UpdateTemporaryUsbWhitelistCommandHandler(IUsbManager usbManager)
        {
            Check.NotNull(usbManager, nameof(usbManager));
            _usbManager = usbManager;
        }
        
        protected override Task HandleAsync(UpdateTemporaryUsbWhitelistCommand command, ICallerIdentity callerIdentity)
        {
            // The list is passed on as received, with no copying or checks in this handler, so any
            // checks on its contents belong to the USB manager.
            _usbManager.UpdateTemporaryUsbWhitelist(command.TemporaryList);
            return Task.CompletedTask;
        }
    }
}
