/*
 * Adds one entry to a settings report: the schedule rules for custom scans, excluding Never,
 * joined into a single comma-separated string.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Suite.Common.Av;
using Suite.Service.Tracking;

namespace Suite.Service.Av.Reporting.Settings
{
  internal sealed class AvSettingsReportAppender : ISettingsReportAppender
  {
    private readonly IScanScheduler scanScheduler;

    public AvSettingsReportAppender(IScanScheduler scanScheduler)
    {
      Check.NotNull(scanScheduler, nameof(scanScheduler));

      this.scanScheduler = scanScheduler;
    }

    /// <summary>
    /// Because this method is an iterator, the scheduler is queried only when the caller enumerates
    /// the result. For example, rules A, Never and B produce "A, B", and a schedule that is empty
    /// or all Never produces an empty string.
    /// </summary>
    public IEnumerable<KeyValuePair<string, object>> EnumerateSettings()
    {
      var scheduledScanRules = string.Join(
        ", ",
        scanScheduler.GetSchedule(OnDemandScanType.CustomScan)
                     .Select(operation => operation.Rule)
                     .Where(rule => rule != Suite.Common.Scheduling.ScheduleRule.Never)
                     .Select(rule => rule.ToString()));
      yield return new KeyValuePair<string, object>("scheduled_custom_scan_periods", scheduledScanRules);
    }
  }
}
