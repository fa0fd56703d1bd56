/*
 * Supplies a tray menu entry that ends the VPN connection. The constructor captures the connection
 * service in a command that calls DisconnectAsync with the Tray reason each time the command
 * executes. The other properties return fixed display data.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Vpn;
using Suite.Client.Vpn.Connection;

namespace Suite.Client.Vpn.Presentation.ViewModels.Tray
{
    internal class VpnDisconnectTrayButtonViewModel : ViewModel, IVpnDisconnectTrayButtonViewModel
    {
        private readonly IPresentationCommand command;

        public VpnDisconnectTrayButtonViewModel(IConnectionService connectionService)
        {
            Check.NotNull(connectionService, nameof(connectionService));
            
            command = new DelegateCommand(() => connectionService.DisconnectAsync(VpnConnectionReason.Tray));
        }

        public int Order
        {
            get
            {
                // 22 follows the connect entry's 21. The two entries share the VpnSmall icon and
                // differ only in this order, their command and their description.
                return 22;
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
                return Resources.Resources.VpnDisconnectDescription;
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
