/*
 * Handles DeleteUsbWhitelistCommand by passing the command's Element and Count unchanged to the
 * USB manager's DeleteUsbWhitelist, then completes at once.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class DeleteUsbWhitelistCommandHandler : CommandHandler<DeleteUsbWhitelistCommand>
    {
        private readonly IUsbManager _usbManager;

        public DeleteUsbWhitelistCommandHandler(IUsbManager usbManager)
        {
            Check.NotNull(usbManager, nameof(usbManager));
            _usbManager = usbManager;
        }
    
        protected override Task HandleAsync(DeleteUsbWhitelistCommand command, ICallerIdentity callerIdentity)
        {
            // The deletion runs synchronously and the returned task is already completed, so any
            // exception is thrown directly from HandleAsync.
            _usbManager.DeleteUsbWhitelist(command.Element, command.Count);
            return Task.CompletedTask;
        }
    }
}
