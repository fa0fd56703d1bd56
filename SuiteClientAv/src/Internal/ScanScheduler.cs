/*
 * Turns scan-scheduling requests into ScheduleScanCommand messages sent through service
 * management, and reads schedules back with ScanScheduleQuery. A one-time schedule gets an
 * absolute time: the current calendar time plus the requested delay. A recurrent schedule uses the
 * start time, period and name exactly as given. Each method swallows
 * ServiceCommunicationException, so an unreachable service fails silently, and GetSchedule then
 * returns an empty sequence. The class keeps no state beyond its two injected services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Time;
using Foundation.Rpc.Client;
using Suite.Common.Av;
using Suite.Common.Av.Communication.Commands;
using Suite.Common.Av.Communication.Queries;
using Suite.Common.Scheduling;

namespace Suite.Client.Av.Internal
{
    internal sealed class ScanScheduler : IScanScheduler
    {
        private readonly IServiceManagement _serviceManagement;
        private readonly ICalendarTimeService _calendarTimeService;

        public ScanScheduler(IServiceManagement serviceManagement, ICalendarTimeService calendarTimeService)
        {
            Check.NotNull(serviceManagement, nameof(serviceManagement));
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));

            _serviceManagement = serviceManagement;
            _calendarTimeService = calendarTimeService;
        }

        /// <summary>
        /// Reason and paths are checked before the try block, so null arguments still throw even
        /// though communication errors do not. For example, at 12:00 with after set to ten minutes,
        /// the rule is Once(12:10).
        /// </summary>
        public void Schedule(OnDemandScanType scanType, IReadOnlyCollection<string> paths, Reason reason, TimeSpan after)
        {
            Check.NotNull(reason, nameof(reason));
            Check.NotNull(paths, nameof(paths));

            try
            {
                var rule = ScheduleRule.Once(_calendarTimeService.GetCurrent() + after);
                // ToArray gives the command its own array, so later changes to the caller's
                // collection do not affect it.
                _serviceManagement.Execute(new ScheduleScanCommand(scanType, rule, paths.ToArray(), reason));
            }
            catch (ServiceCommunicationException)
            {
            }
        }

        /// <summary>
        /// Schedules a scan with no paths and AntivirusReason.Schedule as the reason.
        /// </summary>
        public void Schedule(OnDemandScanType scanType, TimeSpan after)
        {
            Schedule(scanType, Array.Empty<string>(), AntivirusReason.Schedule, after);
        }

        /// <summary>
        /// Execute is called synchronously, so the work is finished before this method returns, and
        /// the returned task is already completed.
        /// </summary>
        public Task ScheduleAsync(OnDemandScanType scanType, IReadOnlyCollection<string> paths, Reason reason, TimeSpan after)
        {
            Check.NotNull(reason, nameof(reason));
            Check.NotNull(paths, nameof(paths));

            try
            {
                var rule = ScheduleRule.Once(_calendarTimeService.GetCurrent() + after);
                _serviceManagement.Execute(new ScheduleScanCommand(scanType, rule, paths.ToArray(), reason));
            }
            catch (ServiceCommunicationException)
            {
            }

            return Task.CompletedTask;
        }

        public void ScheduleRecurrent(OnDemandScanType scanType, IReadOnlyCollection<string> paths, Reason reason, DateTimeOffset startTime, TimeSpan period, string name = "")
        {
            Check.NotNull(reason, nameof(reason));
            Check.NotNull(paths, nameof(paths));

            try
            {
                // The start time is not shifted by the current calendar time, unlike in the
                // one-time overloads.
                var rule = ScheduleRule.Recurrent(startTime, period, name);
                _serviceManagement.Execute(new ScheduleScanCommand(scanType, rule, paths.ToArray(), reason));
            }
            catch (ServiceCommunicationException)
            {
            }
        }

        public IEnumerable<ScheduleRule> GetSchedule(OnDemandScanType scanType)
        {
            try
            {
                // Callers cannot tell an empty schedule from a failed request, because both return
                // an empty sequence.
                var response = _serviceManagement.Request(new ScanScheduleQuery(scanType));
                return response.Schedule;
            }
            catch (ServiceCommunicationException)
            {
                return Enumerable.Empty<ScheduleRule>();
            }
        }
    }
}
