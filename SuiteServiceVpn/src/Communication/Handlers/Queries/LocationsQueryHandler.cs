/*
 * Answers the locations query with the list from the VPN location provider, wrapped in a
 * LocationsResponse.
 */
using System.Threading.Tasks;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Foundation.Vpn;

using Foundation.Annotations;

using Suite.Common.Vpn.Communication.Queries;

namespace Suite.Service.Vpn.Communication.Handlers.Queries
{
    /// <summary>
    /// Handler for the <see cref="LocationsQuery"/>
    /// </summary>
    internal sealed class LocationsQueryHandler : Handler<Query, LocationsQuery>, IQueryHandler
    {
        private readonly IVpnLocationProvider _locationProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocationsQueryHandler"/> class.
        /// </summary>
        /// <param name="locationProvider">Location provider.</param>
        public LocationsQueryHandler(IVpnLocationProvider locationProvider)
        {
            Check.NotNull(locationProvider, nameof(locationProvider));
            _locationProvider = locationProvider;
        }

        /// <inheritdoc />
        public async Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            // The query object is never read, so every query gets the same full list. The provider
            // is asked again on each call, and nothing is cached here.
            var locations = await _locationProvider.GetLocationsAsync().ConfigureAwait(false);
            // The provider's result goes into the response as returned, without filtering or
            // sorting.
            var response = new LocationsResponse
            {
                Locations = locations
            };
            return response;
        }
    }
}
