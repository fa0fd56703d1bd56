/*
 * Drives a shutdown confirmation dialog. ShutdownCommand disconnects the VPN, giving the UI as the
 * reason, and then closes the dialog with true. CancelCommand closes it with false and leaves the
 * connection as it is. Both commands are built once in the constructor.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Vpn;
using Suite.Client.Vpn.Connection;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    internal class ShutdownDialogViewModel : DialogViewModel, IShutdownDialogViewModel
    {
        private readonly IConnectionService connectionService;
        private readonly IAsyncPresentationCommand shutdownCommand;
        private readonly IPresentationCommand cancelCommand;

        public ShutdownDialogViewModel(IConnectionService connectionService)
        {
            this.connectionService = connectionService;
            shutdownCommand = new AsyncCommand(ShutdownCommandHandler);
            cancelCommand = new DelegateCommand(CancelCommandHandler);
        }

        public IAsyncPresentationCommand ShutdownCommand => shutdownCommand;

        public IPresentationCommand CancelCommand => cancelCommand;

        private async Task ShutdownCommandHandler()
        {
            // Close runs only after the disconnect completes; if DisconnectAsync throws, Close is
            // not reached and the dialog stays open.
            await connectionService.DisconnectAsync(VpnConnectionReason.UI).ConfigureAwait(false);
            Close(true);
        }

        private void CancelCommandHandler()
        {
            Close(false);
        }
    }
}
