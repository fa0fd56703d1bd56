/*
 * Tracks whether the engine's data counts as current and raises IsUpToDateChanged whenever that
 * flag flips. The flag is recomputed from the engine info's last update time, the updater's state
 * and the current calendar time. Recomputation happens on each updater start, completion, failure
 * or cancellation, on engine info changes, and on a periodic timer. Initialize must be called
 * after construction: it subscribes to these events, computes the initial state and only then
 * starts the timer. Dispose unsubscribes and tears the timer down once.
 */
using System;
using System.Threading;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.Update;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Common.Time;
using Foundation.Composition;
using Microsoft.Extensions.Logging;

namespace Calvotor.Scanner.Update
{
    [ContainerScoped]
    internal class SecurityProductStateProvider : ISecurityProductStateProvider, IInitializable, IDisposable
    {
        private readonly ILogger _logger;

        private readonly IEngineConfig _engineConfig;

        private readonly IEngineUpdater _engineUpdater;

        private readonly ICalendarTimeService _calendarTimeService;

        private readonly IEngineInfoProvider _engineInfoProvider;

        /// <summary>
        /// Created stopped, with an infinite due time and period, so no check can run before
        /// Initialize arms it with UpdateCheckInterval. From then on, expiry is rechecked even if
        /// no event arrives.
        /// </summary>
        private readonly Timer _timer;

        /// <summary>
        /// Only Dispose takes this lock, so concurrent Dispose calls unsubscribe and release the
        /// timer just once.
        /// </summary>
        private readonly object _syncRoot = new object();

        private bool _disposed;

        private bool _isUpToDate;

        private bool _isUpdateInProgress;

        public event EventHandler<ValueEventArgs<bool>> IsUpToDateChanged;

        public bool IsUpToDate
        {
            get => _isUpToDate;
            private set
            {
                // Only an actual change is logged and raised, so repeated recomputations that give
                // the same result stay silent.
                if (_isUpToDate != value)
                {
                    _isUpToDate = value;

                    _logger.LogDebug("IsUpToDate = {isUpToDate}.", _isUpToDate);
                    IsUpToDateChanged.SafeInvoke(this, new ValueEventArgs<bool>(value));
                }
            }
        }

        private bool IsUpdateInProgress
        {
            get => _isUpdateInProgress;
            set
            {
                if (_isUpdateInProgress != value)
                {
                    _isUpdateInProgress = value;

                    _logger.LogTrace("IsUpdateInProgress = {isUpdateInProgress}.", _isUpdateInProgress);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityProductStateProvider"/> class.
        /// </summary>
        public SecurityProductStateProvider(ILogger<SecurityProductStateProvider> logger, IEngineConfig engineConfig, IEngineUpdater engineUpdater, ICalendarTimeService calendarTimeService,
            IEngineInfoProvider engineInfoProvider)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(engineConfig, nameof(engineConfig));
            Check.NotNull(engineUpdater, nameof(engineUpdater));
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));
            Check.NotNull(engineInfoProvider, nameof(engineInfoProvider));

            _logger = logger;
            _engineConfig = engineConfig;
            _engineUpdater = engineUpdater;
            _calendarTimeService = calendarTimeService;
            _engineInfoProvider = engineInfoProvider;

            _timer = new Timer(DoUpdateStateCheck, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        public void Initialize()
        {
            _engineUpdater.UpdateStarted += OnUpdateStarted;
            // All four updater events share one handler because each of them can change the
            // updater's state, and with it the in-progress flag.
            _engineUpdater.UpdateCompleted += OnUpdateStarted;
            _engineUpdater.UpdateFailed += OnUpdateStarted;
            _engineUpdater.UpdateCanceled += OnUpdateStarted;

            _engineInfoProvider.EngineInfoChanged += OnEngineInfoChanged;

            // The in-progress flag is refreshed first because UpdateIsUpToDate reads it.
            CheckIsUpdateInProgress();
            UpdateIsUpToDate();

            _timer.Change(_engineConfig.UpdateCheckInterval, _engineConfig.UpdateCheckInterval);
        }

        public void Dispose()
        {
            lock (_syncRoot)
            {
                if (_disposed)
                    return;

                _disposed = true;

                _engineUpdater.UpdateStarted -= OnUpdateStarted;
                _engineUpdater.UpdateCompleted -= OnUpdateStarted;
                _engineUpdater.UpdateFailed -= OnUpdateStarted;
                _engineUpdater.UpdateCanceled -= OnUpdateStarted;

                _engineInfoProvider.EngineInfoChanged -= OnEngineInfoChanged;

                _timer.DisposeAndWait();
            }
        }

        private void UpdateIsUpToDate()
        {
            var updatedAt = _engineInfoProvider.EngineInfo.UpdatedAt;
            _logger.LogDebug("{method}: UpdatedAt = {updatedAt}, IsUpdateInProgress = {isUpdateInProgress}.", nameof(UpdateIsUpToDate), updatedAt, IsUpdateInProgress);
            // Up to date means no update time has been recorded yet, or an update is in progress,
            // or the last update is newer than now minus UpdateExpireInterval. For example, with a
            // 24-hour interval an update at 08:00 counts as current until 08:00 the next day. The
            // first check after that sets the flag to false, unless the updater's state is then
            // other than Ready.
            IsUpToDate = !updatedAt.HasValue || IsUpdateInProgress || updatedAt.Value > _calendarTimeService.GetCurrent().Subtract(_engineConfig.UpdateExpireInterval);
        }

        private void OnUpdateStarted(object sender, EventArgs e)
        {
            CheckIsUpdateInProgress();
            UpdateIsUpToDate();
        }

        private void OnEngineInfoChanged(object sender, EventArgs e)
        {
            // Only the up-to-date flag is recomputed here, and the in-progress flag keeps its last
            // value until an updater event arrives.
            UpdateIsUpToDate();
        }

        private void DoUpdateStateCheck(object state)
        {
            // System.Threading.Timer runs this callback on a thread-pool thread, so
            // IsUpToDateChanged can be raised there as well as on the threads that raise the
            // updater and engine info events.
            UpdateIsUpToDate();
        }

        private void CheckIsUpdateInProgress()
        {
            // Any updater state other than Ready counts as an update in progress.
            IsUpdateInProgress = _engineUpdater.State != EngineUpdateState.Ready;
        }
    }
}
