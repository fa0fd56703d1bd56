/*
 * Pushes the product's registration, security status, expiration and substatus values to a WSC
 * agent from background tasks. Each public setter stores the newest value in a field and calls Run
 * on its own TaskRunner. The runner's task then reads that field and sends it. Every task first
 * waits for the agent to report Initialized. The registration task also waits for the WSC service,
 * and the expiration and substatus tasks also wait for _integrationTcs, which the registration
 * task completes. SetStatus must be called before registration runs, and disposal cancels the
 * shared token so that every pending wait returns.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.SecurityCenter;
using Foundation.Common.Threading;
using Foundation.Common.Time;
using Nito.AsyncEx;

namespace Calvotor.Wsc
{
    /// <summary>
    /// One TaskRunner per kind of notification keeps the registration, expiration and each
    /// substatus send independent of one another. All of them share one cancellation token and one
    /// integration signal.
    /// </summary>
    internal sealed class WscProductManager : IWscProductExpirationControl, IWscProductStatusControl, IWscProductScanSubstatusControl, IWscProductSettingsSubstatusControl, IWscProductProtectionUpdateSubstatusControl, IWscIntegrationStateProvider, IDisposable, IAsyncDisposable
    {
        #region Lazy

        private readonly ILogger _logger;

        private readonly IWscAgent _wscAgent;

        private readonly IWscServiceStateProvider _wscServiceStateProvider;

        private readonly ICalendarTimeService _calendarTimeService;

        private readonly IWscProductInfoProvider _wscProductInfoProvider;

        private readonly IWscIntegrationOptions _integrationOptions;

        /// <summary>
        /// Completes once, either after the first successful registration with initial status or
        /// after unregistration when integration is off. Every notify task waits on it before
        /// sending.
        /// </summary>
        private readonly TaskCompletionSource<object> _integrationTcs;

        private readonly TaskRunner _registerTaskRunner;

        private readonly TaskRunner _notifyExpirationTaskRunner;

        private readonly TaskRunner _notifyScanSubstatusTaskRunner;

        private readonly TaskRunner _notifySettingsSubstatusTaskRunner;

        private readonly TaskRunner _notifyProtectionUpdateSubstatusTaskRunner;

        /// <summary>
        /// Cancelled only by Dispose or DisposeAsync. It ends the agent, service and integration
        /// waits in every background task.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Created on first use so that all waiters share one task that ends when the token is
        /// cancelled.
        /// </summary>
        private readonly Lazy<Task> _cancellationLazyTask;

        /// <summary>
        /// Used only by disposal, so concurrent Dispose and DisposeAsync calls run one at a time
        /// and only the first does the work.
        /// </summary>
        private readonly AsyncLock _asyncLock;

        #endregion

        #region Status

        /// <summary>
        /// Each state in the array is sent in order during registration. It is replaced atomically
        /// through Interlocked, both by SetStatus and by the registration task.
        /// </summary>
        private SecurityState[] _status;

        /// <summary>
        /// Null means never set, and registration then sends true.
        /// </summary>
        private bool? _upToDate;

        /// <summary>
        /// Must be set before the expiration task runs, otherwise that task throws
        /// InvalidOperationException.
        /// </summary>
        private DateTimeOffset? _expirationTime;

        private ProductSubstatus? _scanSubstatus;

        private ProductSubstatus? _settingsSubstatus;

        private ProductSubstatus? _protectionUpdateSubstatus;

        #endregion

        #region State

        private bool _isIntegrated;

        private bool _disposed;

        /// <summary>
        /// True until the first successful RegisterAsync. After that, later registration runs only
        /// resend status, unless a FileNotFoundException forces a retry.
        /// </summary>
        private bool _logInitBeforeNotification;

        /// <summary>
        /// Backing delegate for IsIntegratedChanged, updated only through the compare-and-swap
        /// loops in the event accessors.
        /// </summary>
        private EventHandler _isIntegratedChanged;

        #endregion

        #region Constructors

        [SuppressMessage("ReSharper", "ObjectCreationAsStatement")]
        public WscProductManager(
            ILogger<WscProductManager> logger,
            IWscAgent wscAgent,
            IWscServiceStateProvider wscServiceStateProvider,
            ICalendarTimeService calendarTimeService,
            IWscProductInfoProvider wscProductInfoProvider,
            IWscIntegrationOptions integrationOptions)
        {
            // Continuations run asynchronously so that tasks awaiting integration do not run
            // inline inside the registration task when it calls TrySetResult.
            _integrationTcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            _cancellationTokenSource = new CancellationTokenSource();
            _asyncLock = new AsyncLock();
            // Makes the first registration run call RegisterAsync before sending any status.
            _logInitBeforeNotification = true;

            Check.NotNull(logger, nameof(logger));
            Check.NotNull(wscAgent, nameof(wscAgent));
            Check.NotNull(wscServiceStateProvider, nameof(wscServiceStateProvider));
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));
            Check.NotNull(wscProductInfoProvider, nameof(wscProductInfoProvider));
            Check.NotNull(integrationOptions, nameof(integrationOptions));

            _logger = logger;
            _wscAgent = wscAgent;
            _wscServiceStateProvider = wscServiceStateProvider;
            _calendarTimeService = calendarTimeService;
            _wscProductInfoProvider = wscProductInfoProvider;
            _integrationOptions = integrationOptions;
            // Lazy defers building the cancellation task until WaitForIntegrationAsync first needs
            // it.
            _cancellationLazyTask = new Lazy<Task>(CreateCancellationTask);
            // Each runner wraps exactly one of the background methods below, and the setters
            // trigger them through Run.
            _registerTaskRunner = new TaskRunner(RegisterTaskRunnerTask);
            _notifyExpirationTaskRunner = new TaskRunner(NotifyExpirationTaskRunnerTask);
            _notifyScanSubstatusTaskRunner = new TaskRunner(NotifyScanSubstatusTaskRunnerTask);
            _notifySettingsSubstatusTaskRunner = new TaskRunner(NotifySettingsSubstatusTaskRunnerTask);
            _notifyProtectionUpdateSubstatusTaskRunner = new TaskRunner(NotifyProtectionUpdateSubstatusTaskRunnerTask);
        }

        #endregion

        #region Events

        public event EventHandler IsIntegratedChanged
        {
            // Lock-free add. The new delegate is combined with a snapshot and installed only if
            // the field still holds that snapshot. Otherwise the loop retries with the value
            // CompareExchange returned, so concurrent subscribers never overwrite each other.
            add
            {
                EventHandler handler;
                EventHandler currentHandler = _isIntegratedChanged;
                do
                {
                    handler = currentHandler;
                    EventHandler updatedHandler = (EventHandler)System.Delegate.Combine(handler, value);
                    currentHandler = Interlocked.CompareExchange(ref _isIntegratedChanged, updatedHandler, handler);
                } while (currentHandler != handler);
            }
            // Same compare-and-swap retry as add, using Delegate.Remove. Removing a handler that
            // was never added leaves the list unchanged.
            remove
            {
                EventHandler handler;
                EventHandler currentHandler = _isIntegratedChanged;
                do
                {
                    handler = currentHandler;
                    EventHandler updatedHandler = (EventHandler)System.Delegate.Remove(handler, value);
                    currentHandler = Interlocked.CompareExchange(ref _isIntegratedChanged, updatedHandler, handler);
                } while (currentHandler != handler);
            }
        }

        #endregion

        #region IWscIntegrationStateProvider implementation

        /// <summary>
        /// The registration task is the only code here that sets this property, and it only sets it
        /// to true, on its first successful run.
        /// </summary>
        public bool IsIntegrated
        {
            get => _isIntegrated;
            private set
            {
                // Repeated assignments of the same value raise no event.
                if (value == _isIntegrated)
                {
                    return;
                }

                _isIntegrated = value;
                _isIntegratedChanged.SafeInvoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region IDisposable & IAsyncDisposable implementation

        /// <summary>
        /// The first call under the lock marks the object disposed and later calls return at once.
        /// The token is cancelled before the runners are disposed so that their tasks stop waiting.
        /// The token source is disposed last because those tasks read its Token.
        /// </summary>
        public void Dispose()
        {
            using (_asyncLock.Lock())
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                _cancellationTokenSource.Cancel();
                _registerTaskRunner.Dispose();
                _notifyExpirationTaskRunner.Dispose();
                _notifyScanSubstatusTaskRunner.Dispose();
                _notifySettingsSubstatusTaskRunner.Dispose();
                _notifyProtectionUpdateSubstatusTaskRunner.Dispose();
                _cancellationTokenSource.Dispose();
            }
        }

        /// <summary>
        /// Asynchronous counterpart of Dispose, with the same order. Each runner's DisposeAsync is
        /// awaited in turn before the token source is disposed.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            using (await _asyncLock.LockAsync().ConfigureAwait(false))
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                _cancellationTokenSource.Cancel();
                await _registerTaskRunner.DisposeAsync().ConfigureAwait(false);
                await _notifyExpirationTaskRunner.DisposeAsync().ConfigureAwait(false);
                await _notifyScanSubstatusTaskRunner.DisposeAsync().ConfigureAwait(false);
                await _notifySettingsSubstatusTaskRunner.DisposeAsync().ConfigureAwait(false);
                await _notifyProtectionUpdateSubstatusTaskRunner.DisposeAsync().ConfigureAwait(false);
                _cancellationTokenSource.Dispose();
            }
        }

        #endregion

        #region IWscProductStatusControl implementation

        /// <summary>
        /// The new array is published atomically, and registration is rerun so the states are sent
        /// again.
        /// </summary>
        public void SetStatus(SecurityState[] status)
        {
            Interlocked.Exchange(ref _status, status);
            _registerTaskRunner.Run();
        }

        /// <summary>
        /// Reruns registration because the up-to-date flag is sent together with every status
        /// state.
        /// </summary>
        public void SetUpToDate(bool upToDate)
        {
            _upToDate = upToDate;
            _registerTaskRunner.Run();
        }

        #endregion

        #region IWscProductExpirationControl implementation

        /// <summary>
        /// Only the expiration runner is triggered. Its task waits until integration is signalled
        /// before reading this value.
        /// </summary>
        public void SetExpirationTime(DateTimeOffset expirationTime)
        {
            _expirationTime = expirationTime;
            _notifyExpirationTaskRunner.Run();
        }

        #endregion

        #region IWscProductScanSubstatusControl implementation

        /// <summary>
        /// A value set before integration is still sent, because the registration task reruns this
        /// runner once integration completes.
        /// </summary>
        public void SetScanSubstatus(ProductSubstatus substatus)
        {
            _scanSubstatus = substatus;
            _notifyScanSubstatusTaskRunner.Run();
        }

        #endregion

        #region IWscProductSettingsSubstatusControl implementation

        /// <summary>
        /// Sent after integration, like the scan substatus.
        /// </summary>
        public void SetSettingsSubstatus(ProductSubstatus substatus)
        {
            _settingsSubstatus = substatus;
            _notifySettingsSubstatusTaskRunner.Run();
        }

        #endregion

        #region IWscProductProtectionUpdateSubstatusControl implementation

        /// <summary>
        /// Sent after integration, like the scan substatus.
        /// </summary>
        public void SetProtectionUpdateSubstatus(ProductSubstatus substatus)
        {
            _protectionUpdateSubstatus = substatus;
            _notifyProtectionUpdateSubstatusTaskRunner.Run();
        }

        #endregion

        #region Background tasks

        /// <summary>
        /// Builds the task that WaitForIntegrationAsync races against the integration signal, from
        /// the shared token.
        /// </summary>
        private Task CreateCancellationTask()
        {
            return TaskServices.ToCancelledTask(_cancellationTokenSource.Token);
        }

        [SuppressMessage("ReSharper", "AccessToDisposedClosure")]
        private async Task RegisterTaskRunnerTask()
        {
            try
            {
                await WaitForWscAgentInitializationAsync().ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation while waiting for the agent ends registration silently.
                // WaitForWscAgentInitializationAsync has already logged it.
                return;
            }

            // Waits only when the service is supported but not running. An unsupported service
            // skips straight to registration or unregistration.
            if (!_wscServiceStateProvider.IsRunning && _wscServiceStateProvider.IsSupported)
            {
                _logger.LogDebug("Waiting  for WSC service..");
                try
                {
                    await _wscServiceStateProvider.WaitIsRunningAsync(_cancellationTokenSource.Token)
                        .ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    _logger.LogDebug("WSC service start operation canceled");
                    return;
                }

                _logger.LogDebug("WSC service started");
            }

            // Unregister if current integration is turned off
            // Unregister is postponed after the WSC service is started, otherwise the unregister request would be lost
            if (!_integrationOptions.IsWscIntegrationEnabled)
            {
                // Unregistration happens only once. Completing the signal afterwards releases the
                // waiting notify tasks, which then see integration disabled and return without
                // sending.
                if (!_integrationTcs.Task.IsCompleted)
                {
                    try
                    {
                        await _wscAgent.UnregisterAsync().ConfigureAwait(false);
                    }
                    catch (FileNotFoundException)
                    {
                        // WSC service is not running and deleted all its temporary files.
                        // No persistent products registration is stored and it is no reason to fail here.
                    }

                    _integrationTcs.TrySetResult(null);
                }

                return;
            }

            // CompareExchange with null for both arguments is an atomic read. A missing status
            // throws here, and this method does not catch the exception.
            var registrationStatus = Interlocked.CompareExchange(ref _status, null, null) ?? throw new InvalidOperationException("Initial status is not set");
            var upToDate = _upToDate ?? true;

            // Allows exactly one retry after FileNotFoundException.
            var postponeLogged = false;

            // Runs at most twice. A first FileNotFoundException sets postponeLogged, and because
            // that flag is now true the next pass calls RegisterAsync again. A second
            // FileNotFoundException fails the filter and propagates.
            while (true)
            {
                if (_logInitBeforeNotification || postponeLogged)
                {
                    var productName = _wscProductInfoProvider.ProductName;
                    var remediationPath = _wscProductInfoProvider.RemediationPath;

                    _logger.LogTrace("Registering in WSC - name: '{productName}' - service: '{remediationPath}'", productName, remediationPath);

                    await _wscAgent.RegisterAsync(productName, remediationPath).ConfigureAwait(false);

                    _logger.LogInformation("Registered in WSC - name: '{productName}' - service: '{remediationPath}'", productName, remediationPath);

                    _logInitBeforeNotification = false;
                }

                try
                {
                    // Every state goes out with the same upToDate value. For example, the array
                    // [A, B] sends A and then B.
                    foreach (var securityState in registrationStatus)
                    {
                        _logger.LogTrace("Sending initial product status: {securityState} - UptoDate: {upToDate}", securityState, upToDate);
                        await _wscAgent.UpdateStatusAsync(securityState, upToDate).ConfigureAwait(false);
                        _logger.LogInformation("Sent initial product status: {securityState} - UptoDate: {upToDate}", securityState, upToDate);
                    }

                    if (registrationStatus.Length > 1)
                    {
                        // Shrinks the array to its last state, for example [A, B] becomes [B], so
                        // later runs resend only the latest state. The swap happens only if the
                        // array is still the same instance, so a newer SetStatus array is never
                        // overwritten.
                        Interlocked.CompareExchange(ref _status, new[] { registrationStatus[registrationStatus.Length - 1] }, registrationStatus);
                    }

                    break;
                }
                catch (FileNotFoundException) when (!postponeLogged)
                {
                    // WSC service is not running and deleted all its temporary files.
                    // No persistent products registration is stored and it is no reason to fail here.
                    // Just postpone registration log or automatically restart the whole registration process once more to force service restarting
                    _logger.LogInformation("WSC registration - service temporary files not found - postpone registration log or restart registration process");
                    postponeLogged = true;
                }
            }

            // Only the first successful run does this. The three substatus runners are restarted
            // so their current values are sent, then waiters are released and IsIntegratedChanged
            // is raised. The expiration runner is not restarted here.
            if (!_integrationTcs.Task.IsCompleted)
            {
                _notifyScanSubstatusTaskRunner.Run();
                _notifySettingsSubstatusTaskRunner.Run();
                _notifyProtectionUpdateSubstatusTaskRunner.Run();
                _integrationTcs.TrySetResult(null);
                IsIntegrated = true;
            }
        }

        [SuppressMessage("ReSharper", "AccessToDisposedClosure")]
        private async Task NotifyExpirationTaskRunnerTask()
        {
            try
            {
                await WaitForWscAgentInitializationAsync().ConfigureAwait(false);
                await WaitForIntegrationAsync().ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                _logger.LogDebug("NotifyExpirationTaskRunner operation canceled");
                return;
            }

            // With integration disabled, nothing is sent, even though the wait completed normally.
            if (!_integrationOptions.IsWscIntegrationEnabled)
            {
                return;
            }

            var expirationTime = _expirationTime ?? throw new InvalidOperationException("Expiration time is not set");
            // The cast truncates toward zero. For example, 2.7 days ahead gives 2, 0.5 days past
            // gives 0, and 3.2 days past gives -3.
            var daysToExpirationCount = (int)(expirationTime - _calendarTimeService.GetCurrent()).TotalDays;
            _logger.LogTrace("Notifying expiration: daysToExpirationCount: {daysToExpirationCount}", daysToExpirationCount);

            await _wscAgent.NotifyExpirationAsync(daysToExpirationCount).ConfigureAwait(false);

            _logger.LogInformation("Notified expiration: daysToExpirationCount: {daysToExpirationCount}", daysToExpirationCount);
        }

        [SuppressMessage("ReSharper", "AccessToDisposedClosure")]
        private async Task NotifyScanSubstatusTaskRunnerTask()
        {
            try
            {
                await WaitForWscAgentInitializationAsync().ConfigureAwait(false);
                await WaitForIntegrationAsync().ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                _logger.LogDebug("NotifyScanSubstatusTaskRunner operation canceled");
                return;
            }

            if (!_integrationOptions.IsWscIntegrationEnabled)
            {
                return;
            }

            // A substatus never set is sent as the enum's default value.
            var scanSubstatus = _scanSubstatus.GetValueOrDefault();
            _logger.LogTrace("Notifying scan substatus: {scanSubstatus}", scanSubstatus);

            await _wscAgent.UpdateScanSubstatusAsync(scanSubstatus).ConfigureAwait(false);

            _logger.LogInformation("Notified scan substatus: {scanSubstatus}", scanSubstatus);
        }

        [SuppressMessage("ReSharper", "AccessToDisposedClosure")]
        private async Task NotifySettingsSubstatusTaskRunnerTask()
        {
            try
            {
                await WaitForWscAgentInitializationAsync().ConfigureAwait(false);
                await WaitForIntegrationAsync().ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                _logger.LogDebug("NotifySettingsSubstatusTaskRunner operation canceled");
                return;
            }

            if (!_integrationOptions.IsWscIntegrationEnabled)
            {
                return;
            }

            // Same default rule as the scan substatus.
            var settingsSubstatus = _settingsSubstatus.GetValueOrDefault();
            _logger.LogTrace("Notifying settings substatus: {settingsSubstatus}", settingsSubstatus);

            await _wscAgent.UpdateSettingsSubstatusAsync(settingsSubstatus).ConfigureAwait(false);

            _logger.LogInformation("Notified settings substatus: {settingsSubstatus}", settingsSubstatus);
        }

        [SuppressMessage("ReSharper", "AccessToDisposedClosure")]
        private async Task NotifyProtectionUpdateSubstatusTaskRunnerTask()
        {
            try
            {
                await WaitForWscAgentInitializationAsync().ConfigureAwait(false);
                await WaitForIntegrationAsync().ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                _logger.LogDebug("NotifyProtectionUpdateSubstatusTaskRunner operation canceled");
                return;
            }

            if (!_integrationOptions.IsWscIntegrationEnabled)
            {
                return;
            }

            // Same default rule as the scan substatus.
            var protectionUpdateSubstatus = _protectionUpdateSubstatus.GetValueOrDefault();
            _logger.LogTrace("Notifying protection update substatus: {protectionUpdateSubstatus}", protectionUpdateSubstatus);

            await _wscAgent.UpdateProtectionUpdateSubstatusAsync(protectionUpdateSubstatus).ConfigureAwait(false);

            _logger.LogInformation("Notified protection update substatus: {protectionUpdateSubstatus}", protectionUpdateSubstatus);
        }

        /// <summary>
        /// Returns without waiting when the agent is already initialized. Otherwise it waits until
        /// Initialized becomes true, watching InitializedChanged through the subscribe and
        /// unsubscribe lambdas, until the shared token is cancelled.
        /// </summary>
        private async ValueTask WaitForWscAgentInitializationAsync()
        {
            try
            {
                if (!_wscAgent.Initialized)
                {
                    _logger.LogTrace("Waiting for WSC agent initialization...");

                    await TaskServices.WaitForStateAsync(
                        true,
                        () => _wscAgent.Initialized,
                        handler => _wscAgent.InitializedChanged += handler,
                        handler => _wscAgent.InitializedChanged -= handler,
                        _cancellationTokenSource.Token).ConfigureAwait(false);

                    _logger.LogDebug("WSC agent initialized");
                }
            }
            catch (OperationCanceledException)
            {
                _logger.LogDebug("WaitForWscAgentInitializationAsync cancelled");
                // Rethrown so that each calling task can catch it and return.
                throw;
            }
        }

        /// <summary>
        /// WhenAny never faults, so cancellation is detected only by the token check that follows.
        /// That check throws even if integration was signalled at the same moment, and every caller
        /// catches the resulting OperationCanceledException and returns.
        /// </summary>
        private async Task WaitForIntegrationAsync()
        {
            await Task.WhenAny(_integrationTcs.Task, _cancellationLazyTask.Value).ConfigureAwait(false);

            _cancellationTokenSource.Token.ThrowIfCancellationRequested();
        }
        #endregion
    }
}
