/*
 * Keeps a stored set of scan schedule items in step with calendar jobs that start antivirus scans.
 * Initialize reads the stored items and passes each one to Schedule. Schedule adds the item to an
 * in-memory set, registers a calendar callback, wraps the result in a ScheduledScanOperation and
 * subscribes to its stale notifications. When an operation goes stale or is cancelled,
 * RemoveFromStorage disposes that subscription and drops the item. Each change to the set is
 * written back to the stored value on a thread-pool task, and one lock object guards all of the
 * shared collections.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Extensions;
using Foundation.Common.Reactive;
using Foundation.Common.Threading;
using Foundation.Composition;
using NLog;
using Suite.Service.Account.Auth;
using Suite.Service.Scheduling;

namespace Suite.Service.Av.Internal
{
    /// <summary>
    /// Derived classes supply per-run metadata through GetScanActionMetadata and can veto runs by
    /// overriding CanStartScan.
    /// </summary>
    internal abstract class ScanSchedulerBase<TScanScheduleItem> : IInitializable, IDisposable
        where TScanScheduleItem : ScanScheduleItem
    {
        private readonly ICalendarScheduler _calendarScheduler;
        private readonly IScanControls _scanControls;
        private readonly IEngineManager _engineManager;
        private readonly IOnDemandScanStateProvider _onDemandScanStateProvider;
        /// <summary>
        /// Holds the stored schedule. Initialize reads it once, and PersistScheduleCore replaces
        /// the whole array.
        /// </summary>
        private readonly Valuable<TScanScheduleItem[]> _scheduleValuable;
        /// <summary>
        /// The bool returned by Add and Remove decides whether the schedule is persisted, so an
        /// item that is already present or already absent causes no write.
        /// </summary>
        private readonly HashSet<TScanScheduleItem> _scanScheduleItems;
        private readonly ISuiteAuthService _authService;
        /// <summary>
        /// Maps each operation to its stale-notification subscription, so the subscription can be
        /// disposed when the operation is removed or the scheduler is disposed.
        /// </summary>
        private readonly Dictionary<ScheduledScanOperation<TScanScheduleItem>, IDisposable> ScheduledOperations;
        /// <summary>
        /// Guards both collections and the snapshot taken when persisting.
        /// </summary>
        private readonly object _syncRoot;
        private readonly ILogger _logger;

        protected abstract ScanActionMetadata GetScanActionMetadata(TScanScheduleItem scheduleItem);

        protected ScanSchedulerBase(ICalendarScheduler calendarScheduler,
                                    IEngineManager engineManager,
                                    IScanControls scanControls,
                                    IOnDemandScanStateProvider onDemandScanStateProvider,
                                    ISuiteAuthService authService,
                                    Valuable<TScanScheduleItem[]> scheduleValuable)
        {
            Check.NotNull(calendarScheduler, nameof(calendarScheduler));
            Check.NotNull(engineManager, nameof(engineManager));
            Check.NotNull(scanControls, nameof(scanControls));
            Check.NotNull(onDemandScanStateProvider, nameof(onDemandScanStateProvider));
            Check.NotNull(scheduleValuable, nameof(scheduleValuable));
            Check.NotNull(authService, nameof(authService));

            _logger = LogManager.GetLogger(GetType().Name);
            _calendarScheduler = calendarScheduler;
            _scanControls = scanControls;
            _onDemandScanStateProvider = onDemandScanStateProvider;
            _scheduleValuable = scheduleValuable;
            _engineManager = engineManager;
            _authService = authService;

            _syncRoot = new object();
            _scanScheduleItems = new HashSet<TScanScheduleItem>();
            ScheduledOperations = new Dictionary<ScheduledScanOperation<TScanScheduleItem>, IDisposable>();
        }

        protected ILogger Logger => _logger;

        public void Initialize()
        {
            // Scheduling a stored item adds it back to the set. An item that is already stale is
            // removed again at once, which persists a shorter array.
            var items = _scheduleValuable.Value;

            foreach (var item in items)
            {
                Schedule(item);
            }

            if (items.Length > 0)
            {
                _logger.Trace(CultureInfo.InvariantCulture, "Schedules loaded: {0}", string.Join(", ", items.Select(item => item.ToString())));
            }
        }

        #region Schedule handling

        public void RemoveFromStorage(ScheduledScanOperation<TScanScheduleItem> scheduledScanOperation)
        {
            lock (_syncRoot)
            {
                // The lookup comes before Remove, so a second removal of the same operation
                // (through the stale notification and then Cancel) finds no entry and writes
                // nothing.
                if (ScheduledOperations.TryGetValue(scheduledScanOperation, out var subscription))
                {
                    subscription.Dispose();
                }

                ScheduledOperations.Remove(scheduledScanOperation);

                if (_scanScheduleItems.Remove(scheduledScanOperation.ScanScheduleItem))
                {
                    PersistSchedule();
                }
            }
        }

        public void Dispose()
        {
            lock (_syncRoot)
            {
                // Only the stale subscriptions are disposed here. The calendar operations
                // themselves are not cancelled.
                ScheduledOperations.Values.DisposeAll();
            }
        }

        /// <summary>
        /// The default lets every scheduled run go ahead.
        /// </summary>
        protected virtual bool CanStartScan() => true;

        protected ScheduledScanOperation<TScanScheduleItem> Schedule(TScanScheduleItem scheduleItem)
        {
            lock (_syncRoot)
            {
                // Persist only when the item was not already in the set.
                if (_scanScheduleItems.Add(scheduleItem))
                {
                    PersistSchedule();
                }
            }

            // The callback runs each time the rule fires, and it is registered outside the lock.
            var calendarScheduledOperation = _calendarScheduler.Schedule(scheduleItem.Rule, async cancellationToken =>
            {
                _logger.Trace("Checking if subscription active");

                // The subscription is checked on every run, not once at scheduling time.
                var state = await _authService.GetAuthStateAsync().ConfigureAwait(false);
                if (!state.Subscription.IsActive)
                {
                    _logger.Trace("Skipping schedule, user doesn't have active subscription");
                    return;
                }

                if (!CanStartScan())
                {
                    _logger.Trace("Skipping schedule, CanStartScan() is false");
                    return;
                }

                // Wait for engines to get started properly and to not be in use to avoid "scan engines failed to start" error
                while (true)
                {
                    await this._engineManager.WaitStateAsync(EngineState.Started, cancellationToken).ConfigureAwait(false);

                    if (this._onDemandScanStateProvider.State == AvOnDemandScanState.Inactive)
                    {
                        break;
                    }

                    this._logger.Trace("Scan currently in progress {state}, waiting", this._onDemandScanStateProvider.State);

                    // Waits for the next state change. Both conditions are then checked again, and
                    // if the engines stopped in the meantime, the loop goes back to waiting for
                    // Started.
                    await TaskServices.WaitForEventAsync<ValueEventArgs<AvOnDemandScanState>>(
                                           handler => this._onDemandScanStateProvider.StateChanged += handler,
                                           handler => this._onDemandScanStateProvider.StateChanged -= handler,
                                           cancellationToken)
                                      .ConfigureAwait(false);

                    // Example: a running scan finishes, the state turns Inactive and the engines
                    // are still Started, so the loop exits. Any other outcome loops again.
                    if (this._engineManager.State == EngineState.Started &&
                        this._onDemandScanStateProvider.State == AvOnDemandScanState.Inactive)
                    {
                        break;
                    }
                }

                _logger.Trace("Engines started, starting scheduled job now");

                // Metadata is built fresh for each run from the derived class.
                ScanActionMetadata metadata = GetScanActionMetadata(scheduleItem);

                try
                {
                    await _scanControls.StartScanAsync(scheduleItem.ScanType, scheduleItem.ScanPaths, metadata, true).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error while starting scan");
                    // Rethrown after logging, so the failure still reaches the calendar scheduler.
                    throw;
                }
            });

            var scheduledOperation = new ScheduledScanOperation<TScanScheduleItem>(this, calendarScheduledOperation, scheduleItem);

            lock (_syncRoot)
            {
                // The method group binds to the private RemoveFromStorage(IScheduledOperation)
                // overload, which filters by type.
                this.ScheduledOperations.Add(scheduledOperation, scheduledOperation.StaleObservable.Subscribe(RemoveFromStorage));
            }

            // An operation that is already stale when created is removed at once, dropping its
            // item from the set and from the stored schedule.
            if (scheduledOperation.Stale)
            {
                this.RemoveFromStorage(scheduledOperation);
            }

            return scheduledOperation;
        }

        protected IReadOnlyCollection<IScheduledOperation> GetSchedule(Func<ScheduledScanOperation<TScanScheduleItem>, bool> filter)
        {
            lock (_syncRoot)
            {
                // The filtered keys are copied into an array under the lock, so callers can
                // enumerate them without holding it. The trace below lists every item, not only
                // the filtered ones.
                var operations = ScheduledOperations.Keys.Where(filter).ToArray();

                if (_logger.IsTraceEnabled && _scanScheduleItems.Count > 0)
                {
                    _logger.Trace(CultureInfo.InvariantCulture, "Returning registered scheduled operations: {0}", string.Join(", ", _scanScheduleItems.Select(item => item.ToString())));
                }

                return operations;
            }
        }

        private void RemoveFromStorage(IScheduledOperation scheduledOperation)
        {
            // Only operations of this scheduler's type are removed. Any other IScheduledOperation
            // is ignored.
            if (scheduledOperation is ScheduledScanOperation<TScanScheduleItem> scheduledScanOperation)
            {
                RemoveFromStorage(scheduledScanOperation);
            }
        }

        private void PersistSchedule()
        {
            // The write is not awaited, and PersistScheduleCore takes the lock itself. Callers
            // inside the lock therefore do not wait for the write. The snapshot reflects the set
            // when the task runs, not when it was requested.
            Task.Run(PersistScheduleCore);
        }

        private void PersistScheduleCore()
        {
            lock (_syncRoot)
            {
                _scheduleValuable.Value = _scanScheduleItems.ToArray();
            }
        }

        #endregion

    }
}
