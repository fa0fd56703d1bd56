/*
 * Plans on-demand scans: one-off scans after a delay, recurring scans from a start time at a fixed
 * period with an optional name, and a query listing the schedule rules for a scan type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Common;
using Suite.Common.Av;
using Suite.Common.Scheduling;
using Reason = Foundation.Common.Reason;

namespace Suite.Client.Av
{
    public interface IScanScheduler
    {
        /// <summary>
        /// Takes the same inputs as ScheduleAsync but returns void, so callers cannot await it or
        /// observe its completion.
        /// </summary>
        void Schedule(OnDemandScanType scanType, IReadOnlyCollection<string> paths, Reason reason, TimeSpan after);

        Task ScheduleAsync(OnDemandScanType scanType, IReadOnlyCollection<string> paths, Reason reason, TimeSpan after);

        /// <summary>
        /// Plans one scan of the type's own locations, started by the schedule, after the delay.
        /// </summary>
        void Schedule(OnDemandScanType scanType, TimeSpan after);

        void ScheduleRecurrent(OnDemandScanType scanType, IReadOnlyCollection<string> paths, Reason reason, DateTimeOffset startTime, TimeSpan period, string name = "");

        IEnumerable<ScheduleRule> GetSchedule(OnDemandScanType scanType);
    }
}
