using System.Threading.Tasks;
using Foundation.Rpc;
using Foundation.Rpc.Server;

using Foundation.Annotations;

using Suite.Common.Vpn.Communication.Queries;
using Suite.Service.Vpn.Settings;

namespace Suite.Service.Vpn.Communication.Handlers.Queries
{
    /// <summary>
    /// Returns the current VPN settings.
    /// </summary>
    internal sealed class VpnSettingsQueryHandler : Handler<Query, VpnSettingsQuery>, IQueryHandler
    {
        private readonly IVpnSettingsService _vpnSettingsService;

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnSettingsQueryHandler"/> class.
        /// </summary>
        /// <param name="vpnSettingsService">The VPN settings service.</param>
        public VpnSettingsQueryHandler(IVpnSettingsService vpnSettingsService)
        {
            // A null service would only surface on the first query, so it is rejected at
            // construction.
            Check.NotNull(vpnSettingsService, nameof(vpnSettingsService));
            _vpnSettingsService = vpnSettingsService;
        }

        /// <inheritdoc />
        public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            // The setting is read at request time, so the response shows the value as it stands
            // when the query arrives, including changes made by the update command.
            var response = new VpnSettingsResponse
            {
                SecureWirelessConnections = _vpnSettingsService.SecureWirelessConnections
            };
            return Task.FromResult<Response>(response);
        }
    }
}
