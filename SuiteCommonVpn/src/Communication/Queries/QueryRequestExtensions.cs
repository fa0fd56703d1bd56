using System.Threading.Tasks;

using Foundation.Rpc;
using Foundation.Rpc.Client;

namespace Suite.Common.Vpn.Communication.Queries
{
    /// <summary>
    /// Sends each query for the response its handler returns.
    /// </summary>
    public static class QueryRequestExtensions
    {
        /// <summary>
        /// Each overload fixes the response type for its query type, so a query cannot be paired
        /// with the wrong response.
        /// </summary>
        public static Task<LocationsResponse> RequestAsync(this ICommandQueryChannel channel, LocationsQuery query)
        {
            return channel.RequestAsync<LocationsResponse>(query);
        }

        public static Task<RecentLocationsResponse> RequestAsync(this ICommandQueryChannel channel, RecentLocationsQuery query)
        {
            return channel.RequestAsync<RecentLocationsResponse>(query);
        }

        public static Task<VpnSettingsResponse> RequestAsync(this ICommandQueryChannel channel, VpnSettingsQuery query)
        {
            return channel.RequestAsync<VpnSettingsResponse>(query);
        }
    }
}
