using System.Collections.Generic;
using Foundation.Common;
using Suite.Common.Av;
using Suite.Common.Scheduling;
using Suite.Service.Scheduling;

namespace Suite.Service.Av;

/// <summary>
/// Plans on-demand scans by rule and lists the planned ones.
/// </summary>
public interface IScanScheduler
{
    IScheduledOperation Schedule(OnDemandScanType scanType, IReadOnlyCollection<string> paths, Reason reason, ScheduleRule rule);

    IReadOnlyCollection<IScheduledOperation> GetSchedule(OnDemandScanType scanType);
}
