using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.UnifiedAuthentication.State;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Tunnel;

namespace Foundation.Vpn.Partner
{
    /// <summary>
    /// The locations the partner backend offers the signed-in account.
    /// </summary>
    public sealed class PartnerVpnLocationProvider : IVpnLocationProvider
    {
        /// <summary>
        /// One shared reason marks these logins as system-triggered.
        /// </summary>
        private static readonly Reason LocationsReason = new Reason("VpnLocations", Reason.ReasonTrigger.System);
        private readonly IUnifiedAuthenticationStateService authenticationStateService;

        public PartnerVpnLocationProvider([NotNull] IUnifiedAuthenticationStateService authenticationStateService)
        {
            this.authenticationStateService = Check.NotNull(authenticationStateService, nameof(authenticationStateService));
        }

        public async Task<IReadOnlyList<VpnLocation>> GetLocationsAsync()
        {
            // Each call logs in first to get the access token the backend request needs.
            var state = await authenticationStateService.Login(LocationsReason).ConfigureAwait(false);
            // Locations are asked for the WireGuard protocol, whatever protocol a session later
            // uses.
            var names = await SdkProvider.BackendProvider.GetLocationsAsync(state.AccessToken, Protocol.WireGuard).ConfigureAwait(false);

            // Each name becomes a location; a new array is built on each call.
            return names.Select(name => new VpnLocation(name)).ToArray();
        }
    }
}
