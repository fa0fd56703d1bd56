/*
 * Tracks the run state of four system services plus a WSC state source and turns them into three
 * change-notifying flags: ElamPplRunning, OnAccessRunning and WscRunning. Each service is read
 * through its own ServiceStatusWatcher. Three inputs feed the same Update methods: state and
 * exit-code changes from the watchers, the WSC provider's IsRunningChanged event, and a one-second
 * polling loop on a task queue. Each flag's setter logs and raises its event only when the value
 * actually changes. Refresh reads the watchers before deriving the flags, and disposal detaches
 * the handlers before disposing the watchers.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Calvotor.Aura.Manager.NsaLib;
using Calvotor.Common;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.SecurityCenter;
using Foundation.Common.Threading;
using Foundation.Interop.Service;
using Foundation.Service;
using JetBrains.Annotations;
using NLog;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Calvotor.Aura.Manager.State
{
    /// <summary>
    /// Observes the relevant, well-known system services for changes in
    /// their run states.
    /// </summary>
    internal partial class ServicesStateProvider : IServicesStateProvider, IServicesDetailedStateProvider, IDisposable, IAsyncDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Interval between polling passes in the constructor's loop; each pass runs Refresh once
        /// and then waits this long.
        /// </summary>
        private static readonly TimeSpan MiniFilterRefreshPeriod = TimeSpan.FromSeconds(1.0);

        /// <summary>
        /// Source of WscRunning; its IsRunning is also one of the conditions for ElamPplRunning.
        /// </summary>
        [NotNull] private readonly IWscServiceStateProvider _wscServiceStateProvider;

        /// <summary>
        /// Its State alone decides OnAccessRunning, and it is exposed as
        /// OnAccessMiniFilterDriverState.
        /// </summary>
        [NotNull] private readonly ServiceStatusWatcher _miniFilterWatcher;

        /// <summary>
        /// Its state is only logged by CurrentOnAccessIsRunning and exposed as
        /// OnAccessSecurityDriverState; it never changes OnAccessRunning.
        /// </summary>
        [NotNull] private readonly ServiceStatusWatcher _onAccessSecurityWatcher;

        /// <summary>
        /// Feeds ElamPplRunning, where a Stopped state with one of two listed exit codes still
        /// counts as acceptable.
        /// </summary>
        [NotNull] private readonly ServiceStatusWatcher _onAccessSvcWatcher;

        /// <summary>
        /// Must report Running for ElamPplRunning to be true.
        /// </summary>
        [NotNull] private readonly ServiceStatusWatcher _saholWatcher;

        /// <summary>
        /// Unsubscribes the mini-filter and security-driver watchers, whose changes trigger
        /// UpdateOnAccessRunning.
        /// </summary>
        [NotNull] private readonly IDisposable _onAccessSubscriptions;

        /// <summary>
        /// Unsubscribes the on-access service watcher and _saholWatcher, whose changes trigger
        /// UpdateElamPplRunning.
        /// </summary>
        [NotNull] private readonly IDisposable _elamSubscriptions;

        [NotNull] private readonly ITaskQueue _taskQueue;

        [NotNull] private readonly ITaskQueueOwnershipToken _taskQueueOwnershipToken;

        /// <summary>
        /// Set by the first Dispose or DisposeAsync call; any later call returns at once.
        /// </summary>
        private bool _isDisposed;

        private bool _elamPplRunning;

        private bool _onAccessRunning;

        private bool _wscRunning;

        /// <summary>
        /// Last mini-filter state that was logged. It is null until the first check, so the first
        /// check always writes a log entry, and later entries appear only when the state flips.
        /// </summary>
        private bool? _miniFilterIsRunning;

        /// <summary>
        /// Same role as _miniFilterIsRunning, for the security driver.
        /// </summary>
        private bool? _securityProductIsRunning;

        public ServicesStateProvider([NotNull] IWscServiceStateProvider wscServiceStateProvider)
        {
            _wscServiceStateProvider = Check.NotNull(wscServiceStateProvider, nameof(wscServiceStateProvider));

            _miniFilterWatcher = new ServiceStatusWatcher(NmPlatformConstants.MiniFilterDriverName);
            _onAccessSecurityWatcher = new ServiceStatusWatcher(NmPlatformConstants.OnAccessSecurityDriverName);
            _onAccessSvcWatcher = new ServiceStatusWatcher(NmPlatformConstants.OnAccessSvcName);
            _saholWatcher = new ServiceStatusWatcher(NmPlatformConstants.ElamPplDriverName);

            // Both subscriptions funnel into one handler, and disposing the composite removes them
            // together.
            _elamSubscriptions = Disposable.Create(
                SubscribeToChanges(_onAccessSvcWatcher, OnAnyDriverStateChanged),
                SubscribeToChanges(_saholWatcher, OnAnyDriverStateChanged));

            _onAccessSubscriptions = Disposable.Create(
                SubscribeToChanges(_miniFilterWatcher, OnOnAccessSvcStateChanged),
                SubscribeToChanges(_onAccessSecurityWatcher, OnOnAccessSvcStateChanged));

            // The event drives WscRunning directly with the value it carries, while Refresh
            // re-reads IsRunning.
            _wscServiceStateProvider.IsRunningChanged += OnWscIsRunningChanged;
            // Runs before the polling loop exists so the flags hold real values when the
            // constructor returns. Events raised here reach no handler, since nothing outside can
            // subscribe yet: if every condition holds, ElamPplRunning goes from false to true and
            // is logged, but nobody is notified.
            Refresh();

            _taskQueue =
                TaskQueueFactory.CreateWithLogging(nameof(NmPlatformConstants.MiniFilterDriverName), out _taskQueueOwnershipToken);
            _taskQueue.WithOperationName(nameof(ServicesStateProvider)).Enqueue(
                async token =>
                {
                    // Task.Delay throws OperationCanceledException once the token is cancelled;
                    // catching it lets the loop end without a fault.
                    try
                    {
                        // Polling picks up changes that arrive without a watcher event; the loop
                        // runs until its token is cancelled.
                        while (!token.IsCancellationRequested)
                        {
                            Refresh();
                            await Task.Delay(MiniFilterRefreshPeriod, token).ConfigureAwait(false);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                });
        }

        /// <summary>
        /// The early-launch driver and its dependent services are running.
        /// </summary>
        public bool ElamPplRunning
        {
            get => _elamPplRunning;
            private set
            {
                // Same-value assignments return early, so Refresh can assign every second while
                // the log and event occur only on a transition.
                if (_elamPplRunning == value)
                {
                    return;
                }

                _elamPplRunning = value;

                // The field is updated before logging and raising, so handlers that read
                // ElamPplRunning see the new value.
                Logger.Info(CultureInfo.InvariantCulture, Observer, Service + nameof(ElamPplRunning), value);
                ElamPplRunningChanged?.Invoke(this, new ValueEventArgs<bool>(value));
            }
        }

        public event EventHandler<ValueEventArgs<bool>> ElamPplRunningChanged;

        /// <summary>
        /// On-access server installed and running.
        /// </summary>
        public bool OnAccessRunning
        {
            get => _onAccessRunning;
            private set
            {
                // Same transition-only rule as ElamPplRunning.
                if (_onAccessRunning == value)
                {
                    return;
                }

                _onAccessRunning = value;

                Logger.Info(CultureInfo.InvariantCulture, Observer, Service + nameof(OnAccessRunning), value);
                OnAccessRunningChanged?.Invoke(this, new ValueEventArgs<bool>(value));
            }
        }

        public event EventHandler<ValueEventArgs<bool>> OnAccessRunningChanged;

        /// <summary>
        /// The WSC is running
        /// </summary>
        public bool WscRunning
        {
            get => _wscRunning;
            private set
            {
                // Same transition-only rule as ElamPplRunning.
                if (_wscRunning == value)
                {
                    return;
                }

                _wscRunning = value;

                Logger.Info(CultureInfo.InvariantCulture, Observer, Service + nameof(WscRunning), value);
                WscRunningChanged?.Invoke(this, new ValueEventArgs<bool>(value));
            }
        }

        /// <summary>
        /// Raised when the running state of <see cref="WscRunning"/> has changed.
        /// </summary>
        public event EventHandler<ValueEventArgs<bool>> WscRunningChanged;

        /// <inheritdoc />
        public ServiceState OnAccessMiniFilterDriverState => _miniFilterWatcher.State;

        /// <inheritdoc />
        public ServiceState OnAccessSecurityDriverState => _onAccessSecurityWatcher.State;

        /// <inheritdoc />
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            // The ownership token is given up before the handlers are removed and before the
            // watchers that the polling loop refreshes are disposed.
            _taskQueueOwnershipToken.Dispose();
            _wscServiceStateProvider.IsRunningChanged -= OnWscIsRunningChanged;
            _elamSubscriptions.Dispose();
            _onAccessSubscriptions.Dispose();

            _saholWatcher.Dispose();
            _onAccessSvcWatcher.Dispose();
            _onAccessSecurityWatcher.Dispose();
            _miniFilterWatcher.Dispose();
        }

        /// <inheritdoc />
        public async ValueTask DisposeAsync()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            // Same order as Dispose, but awaits the token's asynchronous disposal.
            await _taskQueueOwnershipToken.DisposeAsync().ConfigureAwait(false);
            _wscServiceStateProvider.IsRunningChanged -= OnWscIsRunningChanged;
            _elamSubscriptions.Dispose();
            _onAccessSubscriptions.Dispose();

            _saholWatcher.Dispose();
            _onAccessSvcWatcher.Dispose();
            _onAccessSecurityWatcher.Dispose();
            _miniFilterWatcher.Dispose();
        }

        /// <summary>
        /// Refreshes the states of the individual underlying services from the SCM (Service Control Manager).  Any
        /// changes are detected and raised as individual events, but no initial property values are raised (i.e. consider that
        /// a sensible default and invoke <see cref="Refresh"/> to perform an initial state discovery).
        /// </summary>
        public void Refresh()
        {
            // Watchers are refreshed first so the Update calls below derive the flags from current
            // states. Their change events may already call the Update methods during these calls.
            _miniFilterWatcher.Refresh();
            _onAccessSecurityWatcher.Refresh();
            _onAccessSvcWatcher.Refresh();
            _saholWatcher.Refresh();

            UpdateOnAccessRunning();
            UpdateElamPplRunning();
            // Re-reads the WSC provider's IsRunning on every pass rather than relying only on its
            // event.
            UpdateWscRunning();
        }

        [NotNull]
        private static IDisposable SubscribeToChanges([NotNull] ServiceStatusWatcher serviceStatusWatcher,
                                                      [NotNull] EventHandler observer)
        {
            // Two typed local functions adapt the untyped observer to both watcher events. The
            // removal below uses the same functions, so it detaches exactly what was attached.
            void ForwardStateChange(object? s, ValueChangedEventArgs<ServiceState> e)
            {
                observer(s, e);
            }

            void ForwardWin32ExitCodeChange(object? s, ValueChangedEventArgs<int> e)
            {
                observer(s, e);
            }

            serviceStatusWatcher.StateChange += ForwardStateChange;
            serviceStatusWatcher.Win32ExitCodeChange += ForwardWin32ExitCodeChange;

            return Disposable.Create(() =>
            {
                serviceStatusWatcher.StateChange -= ForwardStateChange;
                serviceStatusWatcher.Win32ExitCodeChange -= ForwardWin32ExitCodeChange;
            });
        }

        /// <summary>
        /// Any change on the on-access service or _saholWatcher re-evaluates only ElamPplRunning.
        /// </summary>
        private void OnAnyDriverStateChanged(object? sender, EventArgs eventArgs)
        {
            UpdateElamPplRunning();
        }

        /// <summary>
        /// Any change on the mini-filter or security-driver watcher re-evaluates only
        /// OnAccessRunning.
        /// </summary>
        private void OnOnAccessSvcStateChanged(object? sender, EventArgs eventArgs)
        {
            UpdateOnAccessRunning();
        }

        private void OnWscIsRunningChanged(object? sender, ValueEventArgs<bool> e)
        {
            // Takes the value carried by the event rather than querying the provider.
            WscRunning = e.Value;
        }

        private void UpdateElamPplRunning()
        {
            ElamPplRunning = GetElamPplIsRunning();
        }

        private void UpdateOnAccessRunning()
        {
            OnAccessRunning = CurrentOnAccessIsRunning();
        }

        private void UpdateWscRunning()
        {
            WscRunning = _wscServiceStateProvider.IsRunning;
        }

        private bool GetElamPplIsRunning()
        {
            // The checks run in order: _saholWatcher Running, WSC running, then the on-access
            // service. For example, with _saholWatcher Running, WSC running and the on-access
            // service Stopped with exit code 31, the result is true; with exit code 0 it is false.
            if (_saholWatcher.State != ServiceState.Running)
            {
                return false;
            }

            if (!_wscServiceStateProvider.IsRunning)
            {
                return false;
            }

            bool serviceOk = _onAccessSvcWatcher.State == ServiceState.Running;
            if (!serviceOk)
            {
                // Only Stopped qualifies here; any other non-running state fails regardless of the
                // exit code.
                bool stoppedWithError = _onAccessSvcWatcher.State == ServiceState.Stopped
                                     && (_onAccessSvcWatcher.Win32ExitCode == 31
                                      || _onAccessSvcWatcher.Win32ExitCode == 1077);
                serviceOk = stoppedWithError;
            }

            if (!serviceOk)
            {
                return false;
            }

            return true;
        }

        private bool CurrentOnAccessIsRunning()
        {
            // Starts true, and only the mini-filter branch can clear it; the security-driver
            // branch below only logs.
            var ret = true;

            if (_miniFilterWatcher.State == ServiceState.Running)
            {
                // Logs only when the remembered state differs, which includes the first check
                // while it is null.
                if (_miniFilterIsRunning != true)
                {
                    Logger.Info(CultureInfo.InvariantCulture, Service + Minifilter, Observer, Running, _miniFilterWatcher.Name);

                    _miniFilterIsRunning = true;
                }
            }
            else
            {
                if (_miniFilterIsRunning != false)
                {
                    Logger.Error(CultureInfo.InvariantCulture, Service + Minifilter + NotRunning, Observer, Running, _miniFilterWatcher.Name);

                    _miniFilterIsRunning = false;
                }
                // Cleared on every pass where the mini-filter is not Running, even when the log
                // entry was skipped.
                ret = false;
            }

            if (_onAccessSecurityWatcher.State == ServiceState.Running)
            {
                if (_securityProductIsRunning != true)
                {
                    Logger.Info(CultureInfo.InvariantCulture, Service + Minifilter, Observer, Running, _onAccessSecurityWatcher.Name);

                    _securityProductIsRunning = true;
                }
            }
            else
            {
                if (_securityProductIsRunning != false)
                {
                    // The result is not changed here, so a stopped security driver still leaves
                    // OnAccessRunning true while the mini-filter runs.
                    Logger.Error(CultureInfo.InvariantCulture, SecurityProduct + NotRunning, Observer, Running, _onAccessSecurityWatcher.Name);

                    _securityProductIsRunning = false;
                }
            }
            return ret;
        }
    }
}
