/*
 * Records VPN session history. While a session is connected, a nested monitor captures the
 * connection type, network name and start time, and refreshes the duration every second. The outer
 * service mirrors each snapshot into ActiveSessionInfo and active-session storage. When a session
 * ends or fails to connect, the monitor is disposed and a completed record with an end time is
 * raised through SessionCompleted, which the service itself handles by appending it to an
 * immutable list. That list changes only through a compare-and-swap loop that persists it and
 * raises SessionsChanged, and a periodic timer trims entries older than the history depth.
 * Initialize must run first: it loads stored sessions, subscribes to session events and starts
 * trimming.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Common.Networking;
using Foundation.Common.Networking.Wireless;
using Foundation.Common.Time;
using Foundation.Composition;
using Foundation.Networking;
using Foundation.Networking.Wireless;
using Suite.Common.Vpn;
using Suite.Common.Vpn.Statistics;
using Suite.Service.Vpn.Config;
using Foundation.Vpn;

#endregion

namespace Suite.Service.Vpn.Statistics
{
    internal sealed class VpnSessionInfoService
        : IVpnActiveSessionInfoService,
          IVpnCompletedSessionsInfoService,
          IContainerScopeService, IDisposable
    {
        #region Nested Types

        /// <summary>
        /// Holds one connected session's snapshot. The snapshot is created once at construction and
        /// then replaced with a new duration on every timer tick.
        /// </summary>
        private class ActiveSessionInfoMonitoring : IDisposable
        {
            #region Static Fields

            /// <summary>
            /// The duration is refreshed only on these ticks, so it has one-second resolution.
            /// </summary>
            private static readonly TimeSpan UpdateInterval = TimeSpan.FromSeconds(1.0);

            #endregion

            #region Fields

            private readonly VpnSessionInfoService _owner;
            private readonly object _syncRoot;
            private readonly Timer _timer;
            /// <summary>
            /// Started in the constructor, so the duration counts from the moment monitoring
            /// begins, independent of the calendar clock used for StartTime.
            /// </summary>
            private readonly Stopwatch _durationStopwatch;

            private VpnSessionInfo _sessionInfo;
            private bool _disposed;

            #endregion

            #region Construction

            public ActiveSessionInfoMonitoring([NotNull] VpnSessionInfoService owner)
            {
                _syncRoot = new object();
                _durationStopwatch = Stopwatch.StartNew();
                _owner = owner;
                var networkInterface = _owner._primaryNetworkInterfaceProvider.PrimaryIPv4HardwareNetworkInterface;
                var (networkName, isSecure, isWifiConnection, isConnected) = GetConnectionInfo(networkInterface);
                // ConnectionType is WiFi only when the WLAN query succeeded; an unknown interface
                // yields Ethernet with an empty name.
                _sessionInfo = new VpnSessionInfo
                {
                    ConnectionType = isWifiConnection ? InternetConnectionType.WiFi : InternetConnectionType.Ethernet,
                    NetworkName = networkName,
                    StartTime = _owner._calendarTimeService.GetCurrent()
                };
                // Created last so the first tick, one interval after construction, sees every
                // field already assigned.
                _timer = new Timer(ProcessTimer, null, UpdateInterval, UpdateInterval);
            }
            #endregion

            #region Public Events

            public event EventHandler SessionInfoChanged;

            #endregion

            #region Public Properties

            public VpnSessionInfo SessionInfo
            {
                get => _sessionInfo;
                private set
                {
                    // Records compare by value, so the event fires only when some property
                    // actually differs, which in practice is every tick because Duration grows.
                    if (_sessionInfo != value)
                    {
                        _sessionInfo = value;
                        // Raised on the timer thread while the monitor's lock is held; the outer
                        // handler UpdateActiveSession therefore runs there too.
                        SessionInfoChanged.SafeInvoke(this, EventArgs.Empty);
                    }
                }
            }

            #endregion

            #region IDisposable Members

            public void Dispose()
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;

                // Only the timer is released; SessionInfo stays readable, which
                // StopMonitoringActiveSession relies on when it builds the completed record right
                // after disposing.
                _timer.DisposeAndWait();
            }
            #endregion

            #region Methods

            /// <summary>
            /// Gets the connection information of the active network interface.
            /// </summary>
            /// <param name="networkInterfaceIndex">The index of the active network interface.</param>
            /// <returns>
            /// Returns a tuple with information about the network name, its security, the type of connection and the connection status.
            /// </returns>
            private (string networkName, bool isSecure, bool isWirelessConnection, bool isConnected) GetConnectionInfo(NetworkInterfaceIndex networkInterfaceIndex)
            {
                // With no primary interface the session is labelled non-wireless with an empty
                // network name.
                if (networkInterfaceIndex == NetworkInterfaceIndex.Unknown)
                {
                    return (string.Empty, true, false, false);
                }

                var networkInterfaceGuid = networkInterfaceIndex.GetNetworkInterfaceGuid();

                // A successful WLAN query means a wireless link, and its profile name becomes the
                // network name; any other interface is reported as wired under the fixed name
                // "Ethernet".
                if (_owner._wlanService.TryQueryWirelessConnectionInfo(networkInterfaceGuid, out var connectionInfo))
                {
                    return (connectionInfo.ProfileName, connectionInfo.IsSecure, true, connectionInfo.IsConnected);
                }

                return ("Ethernet", true, false, true);
            }

            private void UpdateDuration()
            {
                lock (_syncRoot)
                {
                    // `with` copies the record with a new Duration; the lock keeps overlapping
                    // timer callbacks from publishing out of order.
                    SessionInfo = SessionInfo with { Duration = _durationStopwatch.Elapsed };
                }
            }

            private void ProcessTimer(object? o)
            {
                UpdateDuration();
            }
            #endregion
        }
        #endregion

        #region Fields

        private readonly IVpnSessionEvents _sessionEvents;
        private readonly ICalendarTimeService _calendarTimeService;
        private readonly IPrimaryNetworkInterfaceProvider _primaryNetworkInterfaceProvider;
        private readonly IWlanService _wlanService;
        private readonly IVpnSessionHistoryTrimSetting _trimSetting;
        private readonly IVpnCompletedSessionsInfoStorage _completedSessionsInfoStorage;
        private readonly IVpnActiveSessionInfoStorage _activeSessionInfoStorage;

        private readonly object _syncRoot;
        private readonly Timer _trimTimer;

        /// <summary>
        /// Null whenever no session is being monitored; it is replaced or cleared only under
        /// _syncRoot.
        /// </summary>
        private ActiveSessionInfoMonitoring? _activeInfoMonitoring;
        private VpnSessionInfo? _activeSessionInfo;
        /// <summary>
        /// Never mutated in place; ChangeSessions swaps in a new immutable list atomically.
        /// </summary>
        private IImmutableList<VpnSessionInfo> _sessions;

        private bool _disposed;

        #endregion

        #region Construction

        public VpnSessionInfoService(
            [NotNull] IVpnSessionEvents sessionEvents,
            [NotNull] ICalendarTimeService calendarTimeService,
            [NotNull] IPrimaryNetworkInterfaceProvider primaryNetworkInterfaceProvider,
            [NotNull] IWlanService wlanService,
            [NotNull] IVpnSessionHistoryTrimSetting trimSetting,
            [NotNull] IVpnCompletedSessionsInfoStorage completedSessionsInfoStorage,
            [NotNull] IVpnActiveSessionInfoStorage activeSessionInfoStorage)
        {
            Check.NotNull(sessionEvents, nameof(sessionEvents));
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));
            Check.NotNull(primaryNetworkInterfaceProvider, nameof(primaryNetworkInterfaceProvider));
            Check.NotNull(wlanService, nameof(wlanService));
            Check.NotNull(trimSetting, nameof(trimSetting));
            Check.NotNull(completedSessionsInfoStorage, nameof(completedSessionsInfoStorage));
            Check.NotNull(activeSessionInfoStorage, nameof(activeSessionInfoStorage));

            _sessionEvents = sessionEvents;
            _calendarTimeService = calendarTimeService;
            _primaryNetworkInterfaceProvider = primaryNetworkInterfaceProvider;
            _wlanService = wlanService;
            _trimSetting = trimSetting;
            _completedSessionsInfoStorage = completedSessionsInfoStorage;
            _activeSessionInfoStorage = activeSessionInfoStorage;

            _syncRoot = new object();
            _sessions = ImmutableList<VpnSessionInfo>.Empty;
            // Created without a schedule; Initialize starts it once sessions are loaded.
            _trimTimer = new Timer(ProcessTrimTimer);
        }

        #endregion

        #region Public Events

        public event EventHandler? ActiveSessionInfoChanged;

        public event ValueEventHandler<VpnSessionInfo>? SessionCompleted;

        public event EventHandler? SessionsChanged;

        public event EventHandler? TrimHappened;

        #endregion

        #region Public Properties

        public VpnSessionInfo? ActiveSessionInfo
        {
            get => _activeSessionInfo;
            private set
            {
                if (_activeSessionInfo != value)
                {
                    _activeSessionInfo = value;
                    ActiveSessionInfoChanged.SafeInvoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Returns the current immutable snapshot, so callers enumerating it are unaffected by
        /// later swaps.
        /// </summary>
        public IEnumerable<VpnSessionInfo> Sessions => _sessions;

        #endregion

        #region Public Members

        public void Initialize()
        {
            LoadSessions();

            // The service listens to its own event, so completed sessions reach the history
            // through the same notification external subscribers get.
            SessionCompleted += ProcessSessionCompleted;

            _sessionEvents.SessionStarted += ProcessSessionStarted;
            _sessionEvents.SessionEnded += ProcessSessionEnded;
            _sessionEvents.FailedToConnect += ProcessFailedToConnect;

            // A due time of zero trims immediately, then again every TrimInterval.
            _trimTimer.Change(TimeSpan.Zero, _trimSetting.TrimInterval);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            _trimTimer.DisposeAndWait();

            _sessionEvents.SessionStarted -= ProcessSessionStarted;
            _sessionEvents.SessionEnded -= ProcessSessionEnded;
            _sessionEvents.FailedToConnect -= ProcessFailedToConnect;

            // A session still active at disposal is emitted as completed and appended while the
            // self-subscription is still attached; it is removed only on the next line.
            StopMonitoringActiveSession();
            SessionCompleted -= ProcessSessionCompleted;
        }

        #endregion

        #region Methods

        private void ProcessSessionStarted(object sender, ValueEventArgs<IVpnConnectionInfo> e)
            => StartMonitoringActiveSession();

        private void ProcessSessionEnded(object sender, ValueEventArgs<IVpnConnectionInfo> e)
            => StopMonitoringActiveSession();

        private void ProcessFailedToConnect(object sender, FailedToConnectEventArgs e)
            => StopMonitoringActiveSession();

        private void ProcessActiveSessionInfoChanged(object? sender, EventArgs e)
            => UpdateActiveSession();

        #region Monitoring

        private void ProcessSessionCompleted(object sender, ValueEventArgs<VpnSessionInfo> e) => ChangeSessions(s => s.Add(e.Value));

        private void StartMonitoringActiveSession()
        {
            lock (_syncRoot)
            {
                // Closing any monitor already running records it as completed instead of dropping
                // it; the nested lock is re-entrant on the same thread.
                StopMonitoringActiveSession();

                _activeInfoMonitoring = new ActiveSessionInfoMonitoring(this);
                _activeInfoMonitoring.SessionInfoChanged += ProcessActiveSessionInfoChanged;

                // Publishes the initial snapshot at once instead of waiting for the first
                // one-second tick.
                UpdateActiveSession();
            }
        }

        private void StopMonitoringActiveSession()
        {
            lock (_syncRoot)
            {
                if (_activeInfoMonitoring == null)
                    return;

                // Detached before disposal so a late tick cannot republish a session that is being
                // closed.
                _activeInfoMonitoring.SessionInfoChanged -= ProcessActiveSessionInfoChanged;

                _activeInfoMonitoring.Dispose();
                var sessionInfo = _activeInfoMonitoring.SessionInfo;
                // Duration is taken from the last tick, not the stopwatch. For example, a session
                // stopped 3.7 s after start is recorded with about 3 s, while EndTime is read now.
                SessionCompleted.SafeEmit(this, new VpnSessionInfo
                {
                    ConnectionType = sessionInfo.ConnectionType,
                    NetworkName = sessionInfo.NetworkName,
                    StartTime = sessionInfo.StartTime,
                    EndTime = _calendarTimeService.GetCurrent(),
                    Duration = sessionInfo.Duration
                });
                // Cleared before the update below, so UpdateActiveSession sees no monitor, sets
                // ActiveSessionInfo to null and resets storage.
                _activeInfoMonitoring = null;

                UpdateActiveSession();
            }
        }

        private void UpdateActiveSession()
        {
            VpnSessionInfo activeSessionInfo = _activeInfoMonitoring?.SessionInfo;
            ActiveSessionInfo = activeSessionInfo;
            if (activeSessionInfo != null)
            {
                // Saved on every change, roughly once a second during a session, so storage always
                // holds the latest snapshot that LoadSessions can read back.
                _activeSessionInfoStorage.SaveSession(activeSessionInfo);
            }
            else
            {
                _activeSessionInfoStorage.ResetSession();
            }
        }

        #endregion

        #region Trim

        private IImmutableList<VpnSessionInfo> Trim(IImmutableList<VpnSessionInfo> oldSessions)
        {
            DateTimeOffset current = _calendarTimeService.GetCurrent();
            // Removes sessions whose EndTime lies before now minus HistoryDepth. For example, with
            // a 30-day depth at day 100, sessions ending before day 70 are dropped.
            return oldSessions.RemoveRange(oldSessions
                .Where(p => p.EndTime < (current - _trimSetting.HistoryDepth)).ToArray());
        }

        private void ProcessTrimTimer(object? o)
        {
            // TrimHappened is raised on every tick, whether or not any session was removed.
            ChangeSessions(Trim, saveSessions: true);
            TrimHappened.SafeInvoke(this, EventArgs.Empty);
        }

        #endregion

        #region Sessions

        /// <summary>
        /// Applies a change without a lock: it reads the list, computes a new one and swaps it in
        /// only if no other thread replaced the list meanwhile.
        /// </summary>
        private void ChangeSessions(Func<IImmutableList<VpnSessionInfo>, IImmutableList<VpnSessionInfo>> change, bool saveSessions = true)
        {
            for (; ; )
            {
                IImmutableList<VpnSessionInfo> oldSessions = _sessions;
                IImmutableList<VpnSessionInfo> newSessions = change(oldSessions);

                // When change returns the same instance, nothing is saved and no event is raised.
                if (oldSessions == newSessions)
                {
                    return;
                }

                if (Interlocked.CompareExchange(ref _sessions, newSessions, oldSessions) != oldSessions)
                {
                    // Retries with the fresh list, so change may run several times and must not
                    // have side effects of its own.
                    continue;
                }

                if (saveSessions)
                {
                    _completedSessionsInfoStorage.SaveSessions(_sessions);
                }

                SessionsChanged.SafeInvoke(this, EventArgs.Empty);
                return;
            }
        }

        private void LoadSessions()
        {
            // Storage returning null is treated as an empty history.
            IEnumerable<VpnSessionInfo> loadedSessions = _completedSessionsInfoStorage.LoadSessions() ?? Array.Empty<VpnSessionInfo>();
            IEnumerable<VpnSessionInfo> sessions = loadedSessions;

            var activeSession = _activeSessionInfoStorage.LoadSession();
            if (activeSession != null)
            {
                // A snapshot still in active-session storage is added to the history as if that
                // session had completed.
                sessions = sessions.Append(activeSession);
            }

            // Replaces the whole list. It is persisted only when an active snapshot was appended,
            // because otherwise the stored history is unchanged.
            ChangeSessions(s => s.Clear().AddRange(sessions), !sessions.SequenceEqual(loadedSessions));
            // Reset so the same snapshot is not appended again on the next load.
            _activeSessionInfoStorage.ResetSession();
        }

        #endregion

        #endregion
    }
}
