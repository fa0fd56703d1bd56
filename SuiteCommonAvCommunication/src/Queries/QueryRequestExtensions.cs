using System.Threading.Tasks;

using Foundation.Rpc;
using Foundation.Rpc.Client;

namespace Suite.Common.Av.Communication.Queries
{
    /// <summary>
    /// Sends each query for the response its handler returns.
    /// </summary>
    public static class QueryRequestExtensions
    {
        /// <summary>
        /// Overloads are chosen by the query's static type, so a query held as a base type does not
        /// reach these. Each overload fixes the response type for one query.
        /// </summary>
        public static Task<AttachedUSBResponse> RequestAsync(this ICommandQueryChannel channel, AttachedUSBQuery query)
        {
            return channel.RequestAsync<AttachedUSBResponse>(query);
        }

        public static Task<AvDriversStatesResponse> RequestAsync(this ICommandQueryChannel channel, AvDriversStatesQuery query)
        {
            return channel.RequestAsync<AvDriversStatesResponse>(query);
        }

        public static Task<AvSettingsResponse> RequestAsync(this ICommandQueryChannel channel, AvSettingsQuery query)
        {
            return channel.RequestAsync<AvSettingsResponse>(query);
        }

        public static Task<MachineProtectionStateResponse> RequestAsync(this ICommandQueryChannel channel, MachineProtectionStateQuery query)
        {
            return channel.RequestAsync<MachineProtectionStateResponse>(query);
        }

        public static Task<ScanHistoryResponse> RequestAsync(this ICommandQueryChannel channel, ScanHistoryQuery query)
        {
            return channel.RequestAsync<ScanHistoryResponse>(query);
        }

        public static Task<SystemDrivesResponse> RequestAsync(this ICommandQueryChannel channel, SystemDrivesQuery query)
        {
            return channel.RequestAsync<SystemDrivesResponse>(query);
        }

        public static Task<ThreatsHistoryResponse> RequestAsync(this ICommandQueryChannel channel, ThreatsHistoryQuery query)
        {
            return channel.RequestAsync<ThreatsHistoryResponse>(query);
        }

        /// <summary>
        /// This query returns a drive count response, not the attached USB list.
        /// </summary>
        public static Task<AttachedUSBDrivesCountResponse> RequestAsync(this ICommandQueryChannel channel, UnfilteredAttachedUSBQuery query)
        {
            return channel.RequestAsync<AttachedUSBDrivesCountResponse>(query);
        }

        public static Task<UsbManagerResponse> RequestAsync(this ICommandQueryChannel channel, UsbManagerQuery query)
        {
            return channel.RequestAsync<UsbManagerResponse>(query);
        }

        /// <summary>
        /// Shares AttachedUSBResponse with AttachedUSBQuery, so both results are read the same way.
        /// </summary>
        public static Task<AttachedUSBResponse> RequestAsync(this ICommandQueryChannel channel, WhitelistedUsbQuery query)
        {
            return channel.RequestAsync<AttachedUSBResponse>(query);
        }

        /// <summary>
        /// The only synchronous method here, so the caller waits until the schedule response
        /// arrives.
        /// </summary>
        public static ScanScheduleResponse Request(this ICommandQueryChannel channel, ScanScheduleQuery query)
        {
            return channel.Request<ScanScheduleResponse>(query);
        }
    }
}
