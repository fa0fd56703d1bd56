/*
 * Handles the settings-update command by copying its SecureWirelessConnections flag onto the VPN
 * settings service.
 */
using System.Threading.Tasks;
using Foundation.Rpc;
using Foundation.Rpc.Server;

using Foundation.Annotations;

using Suite.Common.Vpn.Communication.Commands;
using Suite.Service.Vpn.Settings;

namespace Suite.Service.Vpn.Communication.Handlers.Commands
{
    /// <summary>
    /// Handler for the <see cref="UpdateVpnSettingsCommand"/>
    /// </summary>
    internal sealed class UpdateVpnSettingsCommandHandler : Handler<Command, UpdateVpnSettingsCommand>, ICommandHandler
    {
        private readonly IVpnSettingsService _vpnSettingsService;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateVpnSettingsCommandHandler"/> class.
        /// </summary>
        /// <param name="vpnSettingsService">The VPN settings service.</param>
        public UpdateVpnSettingsCommandHandler(IVpnSettingsService vpnSettingsService)
        {
            Check.NotNull(vpnSettingsService, nameof(vpnSettingsService));
            _vpnSettingsService = vpnSettingsService;
        }

        /// <inheritdoc />
        public async Task HandleAsync(Command command, ICallerIdentity callerIdentity)
        {
            // AsHandleable turns the general Command into the typed UpdateVpnSettingsCommand so
            // that its fields can be read.
            var updateVpnSettingsCommand = AsHandleable(command);

            // Only this one setting is copied, and the caller identity is not consulted.
            _vpnSettingsService.SecureWirelessConnections = updateVpnSettingsCommand.SecureWirelessConnections;

            // The update itself is synchronous; awaiting an already completed task only lets the
            // method keep its async signature.
            await Task.CompletedTask.ConfigureAwait(false);
        }
    }
}
