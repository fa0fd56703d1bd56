/*
 * Supplies a tray menu entry that starts a VPN connection. The constructor captures the connection
 * service in a command that calls ConnectAsync with the Tray reason each time the command
 * executes. The other properties return fixed display data: order 21, the VpnSmall icon key and a
 * localized description.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Vpn;
using Suite.Client.Vpn.Connection;

namespace Suite.Client.Vpn.Presentation.ViewModels.Tray
{
    internal class VpnConnectTrayButtonViewModel : ViewModel, IVpnConnectTrayButtonViewModel
    {
        private readonly IPresentationCommand command;

        public VpnConnectTrayButtonViewModel(IConnectionService connectionService)
        {
            Check.NotNull(connectionService, nameof(connectionService));
            
            // The lambda is the only reference this class keeps to the service, so the command is
            // the only path through which the service is called.
            command = new DelegateCommand(() => connectionService.ConnectAsync(VpnConnectionReason.Tray));
        }

        public int Order
        {
            get
            {
                return 21;
            }
        }

        public string IconKey
        {
            get
            {
                return @"VpnSmall";
            }
        }

        public string Description
        {
            get
            {
                return Resources.Resources.VpnConnectDescription;
            }
        }

        public IPresentationCommand Command
        {
            get
            {
                return command;
            }
        }
    }
}
