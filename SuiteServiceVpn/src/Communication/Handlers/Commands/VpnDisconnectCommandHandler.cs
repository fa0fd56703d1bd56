/*
 * Handles the disconnect command by passing its reason to the connection service's
 * DisconnectAsync.
 */
using System.Threading.Tasks;
using Foundation.Rpc;
using Foundation.Rpc.Server;

using Foundation.Annotations;

using Suite.Common.Vpn.Communication.Commands;
using Suite.Service.Vpn.Connection;

namespace Suite.Service.Vpn.Communication.Handlers.Commands
{
    /// <summary>
    /// Handler for the <see cref="VpnDisconnectCommand"/>.
    /// </summary>
    internal sealed class VpnDisconnectCommandHandler : Handler<Command, VpnDisconnectCommand>, ICommandHandler
    {
        private readonly IVpnConnectionService _vpnConnectionService;

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnDisconnectCommandHandler"/> class.
        /// </summary>
        /// <param name="vpnConnectionService">The VPN connection service.</param>
        public VpnDisconnectCommandHandler(IVpnConnectionService vpnConnectionService)
        {
            Check.NotNull(vpnConnectionService, nameof(vpnConnectionService));
            _vpnConnectionService = vpnConnectionService;
        }

        /// <inheritdoc />
        public async Task HandleAsync(Command command, ICallerIdentity callerIdentity)
        {
            // AsHandleable yields the typed VpnDisconnectCommand, whose Reason is forwarded.
            var vpnDisconnectCommand = AsHandleable(command);
            // Unlike the connect handler, this handler maps no exception to a fault, so any
            // failure from DisconnectAsync reaches the caller unchanged. The caller identity plays
            // no part.
            await _vpnConnectionService.DisconnectAsync(vpnDisconnectCommand.Reason)
                .ConfigureAwait(false);
        }
    }
}
