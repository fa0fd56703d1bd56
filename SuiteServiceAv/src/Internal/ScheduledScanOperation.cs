/*
 * Pairs a calendar-scheduled operation with the scan schedule item it runs, so the owning
 * scheduler can track the item and drop it. Stale state and stale notifications come from the
 * inner operation, re-emitted as this wrapper. Cancel stops the inner operation and then removes
 * the item through the parent.
 */
using System;
using Foundation.Common.Reactive;
using Suite.Service.Scheduling;

namespace Suite.Service.Av.Internal
{
    internal sealed class ScheduledScanOperation<TScheduleItem> : IScheduledOperation where TScheduleItem : ScanScheduleItem
    {
        private readonly ScanSchedulerBase<TScheduleItem> _parent;
        private readonly IScheduledOperation _calendarScheduledOperation;
        private readonly TScheduleItem _scanScheduleItem;
        private readonly IObservable<IScheduledOperation> _staleObservable;

        public ScheduledScanOperation(ScanSchedulerBase<TScheduleItem> parent,
                                      IScheduledOperation calendarScheduledOperation,
                                      TScheduleItem scanScheduleItem)
        {
            _parent = parent;
            _calendarScheduledOperation = calendarScheduledOperation;
            _scanScheduleItem = scanScheduleItem;

            // Each inner stale notification is mapped to this wrapper, so subscribers receive the
            // same object the parent uses as its dictionary key.
            _staleObservable = _calendarScheduledOperation.StaleObservable.Select(a => this);
        }
        public IObservable<IScheduledOperation> StaleObservable => this._staleObservable;

        public Suite.Common.Scheduling.ScheduleRule Rule => _scanScheduleItem.Rule;
        public TScheduleItem ScanScheduleItem => _scanScheduleItem;
        public bool Stale => this._calendarScheduledOperation.Stale;

        public void Cancel()
        {
            this._calendarScheduledOperation.Cancel();
            // Removal comes after the cancel. The parent disposes the stale subscription and
            // persists the schedule if the item was still present.
            this._parent.RemoveFromStorage(this);
        }
    }
}
