/*
 * Answers the recent-locations query from a stored list of location strings and turns each string
 * into a VpnLocation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Common.Data;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Foundation.Vpn;

using Foundation.Annotations;

using Suite.Common.Vpn.Communication.Queries;

namespace Suite.Service.Vpn.Communication.Handlers.Queries
{
    /// <summary>
    /// Returns the list of recent VPN locations.
    /// </summary>
    internal sealed class RecentLocationsQueryHandler : Handler<Query, RecentLocationsQuery>, IQueryHandler
    {
        private readonly IValueProvider<List<string>> _recentLocationsValueProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="RecentLocationsQueryHandler"/> class.
        /// </summary>
        /// <param name="valueProviderCatalog">The value provider catalog.</param>
        public RecentLocationsQueryHandler(IValueProviderCatalog valueProviderCatalog)
        {
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            // The value provider is looked up once under RecentLocationsKey. Its Value is read
            // again on every query instead of being captured here.
            _recentLocationsValueProvider = valueProviderCatalog.Get<List<string>>(SettingKeys.VpnSettingKeys.RecentLocationsKey);
        }

        /// <inheritdoc />
        public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            // Order is kept and each string becomes one VpnLocation, so an empty list gives an
            // empty response. ToList runs the query now, so the response holds a finished list.
            var locations = _recentLocationsValueProvider.Value.Select(x => new VpnLocation(x)).ToList();
            var response = new RecentLocationsResponse
            {
                RecentLocations = locations
            };

            // The work is synchronous, so an already completed task is returned.
            return Task.FromResult<Response>(response);
        }
    }
}
