/*
 * Keeps one recurring antivirus scan schedule, either full or quick, and hands scheduling to the
 * injected scan scheduler. Each scan type has its own operation field, and a NullOperation fills
 * the field whenever no scan of that type is scheduled. Setting either schedule under the lock
 * cancels both operations, so setting one schedule also clears the other. Initialize adopts
 * recurring operations the scheduler already holds, so the getters report schedules made earlier.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common.Reactive;
using Foundation.Composition;
using Suite.Common.Av;
using Suite.Common.Scheduling;
using Suite.Service.Scheduling;

namespace Suite.Service.Av.Internal
{
    internal sealed class PeriodicScanSettings : IPeriodicScanSettings, IInitializable
    {
        private readonly object _lock;
        private readonly IScanScheduler _scanScheduler;
        /// <summary>
        /// The current operation for each scan type. It is never null, which lets the getters and
        /// Cancel run without null checks.
        /// </summary>
        private IScheduledOperation _fullScanOperation;
        private IScheduledOperation _quickScanOperation;
        private List<string> _paths;

        /// <summary>
        /// Placeholder for "nothing scheduled": its rule is Never, it is never stale, and
        /// cancelling it does nothing.
        /// </summary>
        private sealed class NullOperation : IScheduledOperation
        {
            public IObservable<IScheduledOperation> StaleObservable => Observable.Empty<IScheduledOperation>();
            public ScheduleRule Rule => ScheduleRule.Never;
            public bool Stale => false;
            public void Cancel()
            {
            }
        }

        public PeriodicScanSettings([NotNull] IScanScheduler scanScheduler)
        {
            _paths = new List<string>();
            Check.NotNull(scanScheduler, nameof(scanScheduler));

            _scanScheduler = scanScheduler;
            _lock = new object();
            _fullScanOperation = new NullOperation();
            _quickScanOperation = new NullOperation();
        }

        public IReadOnlyCollection<string> Paths
        {
            get { return new ReadOnlyCollection<string>(_paths); }
            // Copies the input, so later changes to the caller's collection have no effect.
            // Operations that are already scheduled keep the paths they were given; only schedules
            // set afterwards use the new paths.
            set { _paths = value.ToList(); }
        }

        public ScheduleRule FullScanSchedule
        {
            get
            {
                // Returns ScheduleRule.Never when no scan of this type is scheduled.
                lock (_lock) return _fullScanOperation.Rule;
            }
            set
            {
                lock (_lock)
                {
                    // Cancelling both operations clears the quick schedule too, so the two scan
                    // types are never scheduled at once.
                    _fullScanOperation.Cancel();
                    _quickScanOperation.Cancel();
                    _quickScanOperation = new NullOperation();
                    // A rule of Never only clears the schedule and makes no scheduler call.
                    _fullScanOperation = value == ScheduleRule.Never ? new NullOperation() : _scanScheduler.Schedule(OnDemandScanType.Full, Paths.ToArray(), AntivirusReason.Schedule, value);
                }
            }
        }

        public ScheduleRule QuickScanSchedule
        {
            get
            {
                lock (_lock) return _quickScanOperation.Rule;
            }
            set
            {
                lock (_lock)
                {
                    // Mirrors the full-scan setter: setting the quick schedule drops any full-scan
                    // schedule.
                    _fullScanOperation.Cancel();
                    _quickScanOperation.Cancel();
                    _fullScanOperation = new NullOperation();
                    _quickScanOperation = value == ScheduleRule.Never ? new NullOperation() : _scanScheduler.Schedule(OnDemandScanType.Quick, Paths.ToArray(), AntivirusReason.Schedule, value);
                }
            }
        }

        public void Initialize()
        {
            // Takes the first recurrent operation of each type and skips one-off entries. If there
            // is none, the NullOperation is used.
            _fullScanOperation = _scanScheduler.GetSchedule(OnDemandScanType.Full).FirstOrDefault(operation => operation.Rule.IsRecurrent()) ?? new NullOperation();
            _quickScanOperation = _scanScheduler.GetSchedule(OnDemandScanType.Quick).FirstOrDefault(operation => operation.Rule.IsRecurrent()) ?? new NullOperation();
        }
    }
}
