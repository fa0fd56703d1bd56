/*
 * Reports download and installation of the database package as paired start and end telemetry
 * events. Initialize subscribes four package manager handlers, each of which ignores other
 * packages and forwards to TrackUpdateStart or TrackUpdateEnd. Those methods do their work as
 * items on a private task queue that share the attempt id and start time, so an end event is only
 * sent after a matching start has set them. Dispose and DisposeAsync detach the handlers and then
 * release the queue through its ownership token.
 */
using System;
using System.Threading.Tasks;
using Calvotor.PackageManager;
using Foundation.Annotations;
using Foundation.Common.Time;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Tracking;
using Foundation.Tracking.Declarative;
using Suite.Common.Av;

namespace Suite.Service.Av.Reporting.UpdateDatabase
{
    internal sealed class UpdateDatabaseReportingService : IContainerScopeService
    {
        private readonly ICalendarTimeService _calendarTimeService;
        private readonly IMetaEventTracker _eventTracker;
        private readonly IPackageManager _packageManager;
        private readonly ITaskQueue _taskQueue;
        private readonly ITaskQueueOwnershipToken _taskQueueOwnershipToken;

        /// <summary>
        /// Set when an attempt opens; the end event subtracts it to get the duration and then
        /// resets it to default.
        /// </summary>
        private DateTimeOffset _startTime;

        /// <summary>
        /// Guid.Empty means no attempt is open; any other value means a start was tracked and its
        /// end has not yet been sent.
        /// </summary>
        private Guid _updateAttemptId;

        public UpdateDatabaseReportingService(IPackageManager packageManager, IMetaEventTracker eventTracker,
            ICalendarTimeService calendarTimeService)
        {
            Check.NotNull(packageManager, nameof(packageManager));
            Check.NotNull(eventTracker, nameof(eventTracker));
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));

            _packageManager = packageManager;
            _eventTracker = eventTracker;
            _calendarTimeService = calendarTimeService;
            // The service keeps the ownership token and disposes it in Dispose or DisposeAsync.
            _taskQueue = TaskQueueFactory.CreateWithLogging("ReportingUpdateDatabaseTasks",
                out _taskQueueOwnershipToken);
        }

        public async ValueTask DisposeAsync()
        {
            // Handlers are detached first so that no new work is enqueued once the queue token is
            // disposed.
            Unsubscribe();
            await _taskQueueOwnershipToken.DisposeAsync().ConfigureAwait(false);
        }

        /// <summary>
        ///     Initializer
        /// </summary>
        public void Initialize()
        {
            _packageManager.DownloadStarted += OnDownloadStarted;
            _packageManager.DownloadFailed += OnDownloadFailed;
            _packageManager.InstallationCompleted += OnInstallationComplete;
            _packageManager.InstallationFailed += OnInstallationFailed;
        }

        public void Dispose()
        {
            Unsubscribe();
            _taskQueueOwnershipToken.Dispose();
        }

        private void Unsubscribe()
        {
            _packageManager.DownloadStarted -= OnDownloadStarted;
            _packageManager.DownloadFailed -= OnDownloadFailed;
            _packageManager.InstallationCompleted -= OnInstallationComplete;
            _packageManager.InstallationFailed -= OnInstallationFailed;
        }

        private void OnDownloadStarted(object sender, PackageEventArgs e)
        {
            if (!e.Package.MatchName(Constants.DatabasePackageName))
            {
                return;
            }

            TrackUpdateStart(e.Package);
        }

        private void OnDownloadFailed(object sender, PackageDownloadFailedEventArgs e)
        {
            if (!e.Package.MatchName(Constants.DatabasePackageName))
            {
                return;
            }

            // Download failures report error code 2, installation failures report 1, and a
            // completed installation reports the default 0 with a null description.
            TrackUpdateEnd(2, e.Exception.Message);
        }

        private void OnInstallationComplete(object sender, PackageEventArgs e)
        {
            if (!e.Package.MatchName(Constants.DatabasePackageName))
            {
                return;
            }

            TrackUpdateEnd();
        }

        private void OnInstallationFailed(object sender, PackageInstallationFailedEventArgs e)
        {
            if (!e.Package.MatchName(Constants.DatabasePackageName))
            {
                return;
            }

            TrackUpdateEnd(1, e.Exception.Message);
        }

        private void TrackUpdateStart(Package package)
        {
            _taskQueue.WithOperationName("ReportingUpdateDatabaseTasks").Enqueue(() =>
            {
                // A further download start while an attempt is open is ignored, keeping the first
                // id and start time.
                if (_updateAttemptId != Guid.Empty)
                {
                    return;
                }

                _updateAttemptId = Guid.NewGuid();
                _startTime = _calendarTimeService.GetCurrent();

                // The reason is always reported as application start, whatever caused the
                // download.
                var updateStartEvent = new UpdateStartEvent
                {
                    Version = package.Version?.ToString(),
                    CheckAttemptId = _updateAttemptId,
                    Reason = AntivirusReason.AppStart.ToReportingFormat()
                };

                _eventTracker.Track(updateStartEvent);
            });
        }

        private void TrackUpdateEnd(int errorCode = default, string errorDescription = default)
        {
            _taskQueue.WithOperationName("ReportingUpdateDatabaseTasks").Enqueue(() =>
            {
                // An end with no open attempt, such as an installation finishing without a tracked
                // download start, sends nothing.
                if (_updateAttemptId == Guid.Empty)
                {
                    return;
                }

                // Duration is the time since the start, so a start at 10:00:00 and an end at
                // 10:00:45 give 45 seconds.
                var updateEndEvent = new UpdateEndEvent
                {
                    CheckAttemptId = _updateAttemptId,
                    Duration = _calendarTimeService.GetCurrent() - _startTime,
                    ErrorCode = errorCode,
                    ErrorDescription = errorDescription
                };

                // Clearing the id lets the next download start open a new attempt.
                _updateAttemptId = Guid.Empty;
                _startTime = default;

                _eventTracker.Track(updateEndEvent);
            });
        }
    }
}
