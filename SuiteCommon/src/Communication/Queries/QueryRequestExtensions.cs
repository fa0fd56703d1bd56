using System.Threading.Tasks;

using Foundation.Rpc;
using Foundation.Rpc.Client;

namespace Suite.Common.Communication.Queries
{
    /// <summary>
    /// Sends each query for the response its handler returns.
    /// </summary>
    public static class QueryRequestExtensions
    {
        /// <summary>
        /// Each overload fixes the response type passed to the generic RequestAsync, so callers do
        /// not name it themselves.
        /// </summary>
        public static Task<ApplicationUpdateSettingsResponse> RequestAsync(this ICommandQueryChannel channel, ApplicationUpdateSettingsQuery query)
        {
            return channel.RequestAsync<ApplicationUpdateSettingsResponse>(query);
        }

        public static Task<ClientSettingsResponse> RequestAsync(this ICommandQueryChannel channel, ClientSettingsQuery query)
        {
            return channel.RequestAsync<ClientSettingsResponse>(query);
        }

        public static Task<DependentUserProfileResponse> RequestAsync(this ICommandQueryChannel channel, DependentUserProfileQuery query)
        {
            return channel.RequestAsync<DependentUserProfileResponse>(query);
        }

        public static Task<DependentUsersResponse> RequestAsync(this ICommandQueryChannel channel, DependentUsersQuery query)
        {
            return channel.RequestAsync<DependentUsersResponse>(query);
        }

        /// <summary>
        /// This delete query is answered with EliteStatusResponse, the same response type as
        /// EliteStatusQuery.
        /// </summary>
        public static Task<EliteStatusResponse> RequestAsync(this ICommandQueryChannel channel, EliteDeleteAccountQuery query)
        {
            return channel.RequestAsync<EliteStatusResponse>(query);
        }

        public static Task<EliteDeviceHashResponse> RequestAsync(this ICommandQueryChannel channel, EliteDeviceHashQuery query)
        {
            return channel.RequestAsync<EliteDeviceHashResponse>(query);
        }

        public static Task<EliteStatusResponse> RequestAsync(this ICommandQueryChannel channel, EliteStatusQuery query)
        {
            return channel.RequestAsync<EliteStatusResponse>(query);
        }

        public static Task<IdentityStatusResponse> RequestAsync(this ICommandQueryChannel channel, IdentityStatusQuery query)
        {
            return channel.RequestAsync<IdentityStatusResponse>(query);
        }

        public static Task<InstallationInfoResponse> RequestAsync(this ICommandQueryChannel channel, InstallationInfoQuery query)
        {
            return channel.RequestAsync<InstallationInfoResponse>(query);
        }
    }
}
