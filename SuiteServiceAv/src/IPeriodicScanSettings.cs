using System.Collections.Generic;
using Suite.Common.Scheduling;

namespace Suite.Service.Av;

/// <summary>
/// The recurring full and quick scan schedules and the paths they scan.
/// </summary>
public interface IPeriodicScanSettings
{
    IReadOnlyCollection<string> Paths { get; set; }

    ScheduleRule FullScanSchedule { get; set; }

    ScheduleRule QuickScanSchedule { get; set; }
}
