/*
 * Keeps a time-ordered queue of activity records and loads it from storage once, in the
 * background. It drops entries older than the configured history depth and saves the list after
 * each change. Initialize starts the load and cancels _cancelTokenSource when the load ends, which
 * acts as a one-shot ready signal that AddActivity, Clear and Dispose wait on first. Every change
 * goes through ModifyItems under _syncObject, which also resets the cached snapshot that
 * Activities returns and raises ActivitiesChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Time;
using Foundation.Composition;
using Suite.Common.Av.Activity;

namespace Suite.Service.Av.Activity
{
    internal class ActivityManager : IActivityProvider, IActivityControls, IInitializable, IDisposable
    {
        private readonly IActivityStorage _activitiesStorage;
        private readonly ICalendarTimeService _calendarTimeService;
        private readonly IActivitySettings _settings;
        private readonly object _syncObject = new object();
        private readonly object _initSyncObject = new object();
        private readonly Queue<ActivityItem> _activitiesHistoryQueue = new Queue<ActivityItem>();
        /// <summary>
        /// Used only as a completion flag for the initial load, never to stop work: cancelled means
        /// the load has finished or failed.
        /// </summary>
        private readonly CancellationTokenSource _cancelTokenSource = new CancellationTokenSource();
        private bool _isDisposed;
        private IReadOnlyCollection<ActivityItem> _activities;

        public event EventHandler ActivitiesChanged;

        public IReadOnlyCollection<ActivityItem> Activities
        {
            get
            {
                lock (_syncObject)
                {
                    // The snapshot array is built on the first read after a change and reused
                    // until ModifyItems resets it. Before the load ends it shows whatever the
                    // queue holds, which may be nothing.
                    return _activities ?? (_activities = _activitiesHistoryQueue.ToArray());
                }
            }
        }

        public ActivityManager(IActivityStorage activitiesStorage, ICalendarTimeService calendarTimeService, IActivitySettings settings)
        {
            Check.NotNull(activitiesStorage, nameof(activitiesStorage));
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));
            Check.NotNull(settings, nameof(settings));

            _activitiesStorage = activitiesStorage;
            _calendarTimeService = calendarTimeService;
            _settings = settings;
        }

        public void Initialize()
        {
            Task.Run(() =>
            {
                try
                {
                    var loadedActivities = _activitiesStorage.Load();

                    // save is false because these items were just read from storage.
                    ModifyItems(() =>
                    {
                        _activitiesHistoryQueue.Clear();
                        
                        foreach (var item in loadedActivities)
                        {
                            _activitiesHistoryQueue.Enqueue(item);
                        }
                    }, save: false);
                }
                finally
                {
                    // In finally so that waiters are released even if Load throws, or if
                    // ModifyItems throws because Dispose already set the flag, in which case the
                    // loaded items are dropped.
                    _cancelTokenSource.Cancel();
                }
            });
        }
        
        public void Dispose()
        {
            lock (_initSyncObject)
            {
                lock (_syncObject)
                {
                    if (_isDisposed)
                    {
                        return;
                    }

                    _isDisposed = true;
                }

                // Waits while holding only _initSyncObject, so the background load can still take
                // _syncObject and finish before the token source is disposed.
                WaitForActivityManagerInit();
                _cancelTokenSource.Dispose();
            }
        }

        public void AddActivity(IEnumerable<(Guid threatId, string executablePath, ActivityType type)> items)
        {
            // Blocks until the initial load ends, so the load's Clear cannot wipe items added
            // here; Initialize must have been called, or this waits forever.
            WaitForActivityManagerInit();

            ModifyItems(() =>
            {
                var currentTime = _calendarTimeService.GetCurrent();

                foreach (var item in items)
                {
                    _activitiesHistoryQueue.Enqueue(new ActivityItem(item.threatId, item.executablePath, item.type, currentTime));
                }
            });
        }

        public void Clear()
        {
            WaitForActivityManagerInit();

            ModifyItems(() => _activitiesHistoryQueue.Clear());
        }

        private void ModifyItems(Action modifyAction, bool save = true)
        {
            lock (_syncObject)
            {
                CheckFlagDisposedAndThrowException();
                modifyAction.Invoke();
                RemoveOldEntries();
                _activities = null;
                
                if (save)
                {
                    // Storage gets a delegate, not a list; reading Activities takes _syncObject
                    // again, which Monitor allows on the same thread.
                    _activitiesStorage.Save(() => Activities);
                }
            }

            // Raised after the lock is released, so handlers run without holding _syncObject.
            ActivitiesChanged.SafeInvoke(this, EventArgs.Empty);
        }

        private void RemoveOldEntries()
        {
            var currentTime = _calendarTimeService.GetCurrent();

            var historyDepth = _settings.HistoryDepth;

            lock (_syncObject)
            {
                while (_activitiesHistoryQueue.Count > 0)
                {
                    // Entries leave from the head while they are older than the depth. With a
                    // 30-day depth on day 40, an entry from day 5 goes (35 < 40); one from day 10
                    // stays (40 is not < 40) and ends the loop, so every entry behind it is
                    // treated as newer.
                    if (_activitiesHistoryQueue.Peek().Timestamp + historyDepth < currentTime)
                    {
                        _activitiesHistoryQueue.Dequeue();
                        continue;
                    }

                    break;
                }
            }
        }

        private void WaitForActivityManagerInit()
        {
            if (_cancelTokenSource.IsCancellationRequested)
            {
                return;
            }

            // Register runs the callback at once if the token was cancelled after the check above,
            // so the wait cannot miss the signal.
            using (var waiter = new ManualResetEvent(initialState: false))
            using (_cancelTokenSource.Token.Register(() => waiter.Set()))
            {
                waiter.WaitOne();
            }
        }

        private void CheckFlagDisposedAndThrowException()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }
    }
}
