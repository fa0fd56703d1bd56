/*
 * Reacts to discovered diagnostic-report configuration by keeping a stored record per config id,
 * writing a LAUNCH_COUNTER value to the system data container, and reporting a triggered exception
 * through the diagnostics launcher once a delay since the record's creation has passed. Initialize
 * subscribes to the configuration stream. Each usable config is processed under an async lock, and
 * processing first cancels any pending timer. If the delay is still running, a one-shot timer
 * hands the config and record to OnTimer, which sends the same report. Dispose ends the
 * subscription and tears the timer down.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Reactive;
using Foundation.Common.Serialization;
using Foundation.Common.Time;
using Foundation.ServiceDiscovery.Configuration;
using Foundation.Composition;
using Foundation.Diagnostics.Launcher;
using Foundation.Sdk;
using NLog;
using Nito.AsyncEx;
using Suite.Service.ServiceDiscovery.DiagnosticReports;
using TimerExtensions = Foundation.Common.Extensions.TimerExtensions;

namespace Suite.Service.Diagnostics
{
    internal sealed class TriggeredDiagnosticsService : IContainerScopeService
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IServiceConfigurationDiscoverer<DiagnosticReportsConfig> _configurationDiscoverer;
        private readonly IDiagnosticsLauncher _diagnosticsLauncher;
        private readonly IDiagnosticReportInfoStorage _reportInfoStorage;
        private readonly ICalendarTimeService _calendarTimeService;
        private readonly IDataContainer _dataContainer;
        /// <summary>
        /// Serializes ProcessAsync so that overlapping configuration notifications cannot
        /// interleave their timer replacement and record storage.
        /// </summary>
        private readonly AsyncLock _asyncLock;
        private IDisposable? _configurationSubscription;
        /// <summary>
        /// One-shot timer armed by ProcessAsync while a report is still waiting for its delay; null
        /// otherwise.
        /// </summary>
        private System.Threading.Timer? _triggerTimer;

        public TriggeredDiagnosticsService(IServiceConfigurationDiscoverer<DiagnosticReportsConfig> configurationDiscoverer,
            IDiagnosticsLauncher diagnosticsLauncher, IDiagnosticReportInfoStorage reportInfoStorage, ICalendarTimeService calendarTimeService,
            IDataContainerCatalog dataContainerCatalog)
        {
            Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));
            Check.NotNull(diagnosticsLauncher, nameof(diagnosticsLauncher));
            Check.NotNull(reportInfoStorage, nameof(reportInfoStorage));
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));
            Check.NotNull(dataContainerCatalog, nameof(dataContainerCatalog));

            _configurationDiscoverer = configurationDiscoverer;
            _diagnosticsLauncher = diagnosticsLauncher;
            _reportInfoStorage = reportInfoStorage;
            _calendarTimeService = calendarTimeService;
            // Only the system container is kept from the catalog; both breadcrumb writes go to it.
            _dataContainer = dataContainerCatalog.SystemDataContainer;
            _asyncLock = new AsyncLock();
        }

        public void Initialize()
        {
            _configurationSubscription = _configurationDiscoverer.GetObservable().Subscribe(OnConfig);
        }

        public void Dispose()
        {
            _configurationSubscription?.Dispose();
            DisposeTimer();
        }

        /// <summary>
        /// Observer callback, hence void; the Default config is ignored, and a config without an id
        /// only logs a warning.
        /// </summary>
        private async void OnConfig(DiagnosticReportsConfig config)
        {
            if (config != DiagnosticReportsConfig.Default)
            {
                if (string.IsNullOrEmpty(config.Id))
                {
                    Logger.Warn("Configured report id is null or empty!");
                }
                else
                {
                    using (await _asyncLock.LockAsync().ConfigureAwait(false))
                    {
                        await ProcessAsync(config).ConfigureAwait(false);
                    }
                }
            }
        }

        private async Task ProcessAsync(DiagnosticReportsConfig config)
        {
            // Cancelling the earlier timer first keeps at most one report pending, scheduled for
            // the newest config.
            DisposeTimer();
            bool shouldStoreInfo;
            if (_reportInfoStorage.TryRestore(out var info))
            {
                // A record stored for a different config id is replaced, which restarts the delay;
                // the same id keeps its original CreateTimeUtc.
                shouldStoreInfo = info.ConfigId != config.Id;
                if (shouldStoreInfo)
                {
                    info = new DiagnosticReportInfo
                    {
                        ConfigId = config.Id
                    };
                }
                else if (info.SentTimeUtc.HasValue && !config.IsRecurrent)
                {
                    // A non-recurrent config that was already sent stops here, leaving breadcrumbs
                    // and timers untouched.
                    return;
                }
            }
            else
            {
                shouldStoreInfo = true;
                info = new DiagnosticReportInfo
                {
                    ConfigId = config.Id
                };
            }

            // The debug logging flag is applied on every processed config, before the timing
            // decision.
            if (config.EnableDebugLogging)
            {
                await EnableBreadCrumbsAsync()
                    .ConfigureAwait(false);
            }
            else
            {
                await DisableBreadCrumbsAsync()
                    .ConfigureAwait(false);
            }

            var nowUtc = _calendarTimeService.GetCurrent();
            if (shouldStoreInfo)
            {
                info = info with
                {
                    CreateTimeUtc = nowUtc
                };
                _reportInfoStorage.Store(info);
            }

            // Remaining delay, e.g. abstinence 3600 s with a record created 1000 s ago gives 2600
            // s and a timer; created 4000 s ago gives -400 s and an immediate report. A freshly
            // stored record gives the full delay.
            var invokingTime = TimeSpan.FromSeconds(config.ReportTimeAbstinenceInSeconds) - (nowUtc - info.CreateTimeUtc);
            if (invokingTime.TotalSeconds <= 0)
            {
                await DoTriggeredDiagnosticsAsync(config, info)
                    .ConfigureAwait(false);
            }
            else
            {
                // An infinite period makes the timer fire only once.
                _triggerTimer = new System.Threading.Timer(OnTimer, new TriggerState(config, info), invokingTime, Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>
        /// Receives the config and record captured when the timer was armed, not any newer ones.
        /// </summary>
        private async void OnTimer(object state)
        {
            var triggerState = (TriggerState)state;

            await DoTriggeredDiagnosticsAsync(triggerState.Config, triggerState.Info)
                .ConfigureAwait(false);
        }

        private void DisposeTimer()
        {
            if (_triggerTimer != null)
            {
                TimerExtensions.DisposeAndWait(_triggerTimer);
                // Clearing the field lets later DisposeTimer calls skip the disposal.
                _triggerTimer = null;
            }
        }

        private async Task EnableBreadCrumbsAsync()
        {
            // Task.Run moves the synchronous container write off the calling thread.
            await Task.Run(EnableBreadCrumbs)
                .ConfigureAwait(false);
        }

        private async Task DisableBreadCrumbsAsync()
        {
            await Task.Run(DisableBreadCrumbs)
                .ConfigureAwait(false);
        }

        private async Task DoTriggeredDiagnosticsAsync(DiagnosticReportsConfig config, DiagnosticReportInfo info)
        {
            // False whenever sending throws, see SendTheTriggeredExceptionAsync.
            var reportRequestCreationStatus = await SendTheTriggeredExceptionAsync(config)
                .ConfigureAwait(false);
            if (reportRequestCreationStatus)
            {
                // SentTimeUtc is stored only after a successful send; after a failure the record
                // is unchanged, so the next processing of that config finds the delay elapsed and
                // reports immediately.
                _reportInfoStorage.Store(info with
                {
                    SentTimeUtc = _calendarTimeService.GetCurrent()
                });

                // Recurrent configs keep the breadcrumb value as set; non-recurrent ones reset it
                // to 0 once sent.
                if (!config.IsRecurrent)
                {
                    await DisableBreadCrumbsAsync()
                        .ConfigureAwait(false);
                }
            }
        }

        private async Task<bool> SendTheTriggeredExceptionAsync(DiagnosticReportsConfig config)
        {
            try
            {
                // The exception's payload is the config id serialized as JSON.
                var detailsJson = new TriggeredDiagnosticsReportExceptionDetails
                {
                    ConfigId = config.Id
                }.ToJson();

                await _diagnosticsLauncher.ReportErrorAsync(new TriggeredDiagnosticReportException(detailsJson))
                    .ConfigureAwait(false);
                return true;
            }
            catch (Exception e)
            {
                // Any send failure is logged and turned into false rather than propagated.
                Logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Writes 1 to LAUNCH_COUNTER; DisableBreadCrumbs writes 0.
        /// </summary>
        private void EnableBreadCrumbs() => _dataContainer.Write("LAUNCH_COUNTER", 1);

        private void DisableBreadCrumbs() => _dataContainer.Write("LAUNCH_COUNTER", 0);

        private record TriggerState(DiagnosticReportsConfig Config, DiagnosticReportInfo Info);
    }
}
