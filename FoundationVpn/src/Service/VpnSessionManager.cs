using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Networking;
using Foundation.Vpn.Commands;
using Foundation.Vpn.Networking;
using NLog;

namespace Foundation.Vpn.Service
{
    /// <summary>
    /// Runs the VPN session: connects with a protocol, keeps the connection, ends it, and tells
    /// everyone about it (state, session events, whether traffic goes through the tunnel, the
    /// adapters in use). One operation runs at a time.
    /// </summary>
    public sealed class VpnSessionManager :
        IVpnSessionManager,
        IVpnStateInfo,
        IVpnSessionEvents,
        IVpnConnectCommand,
        IVpnDisconnectCommand,
        IVpnProtocols,
        INetworkStateAwareness,
        INetworkAdapterInfoService,
        ITunnelConnectionInfo,
        IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private static readonly Reason BrokenReason = new Reason("ConnectionBroken", Reason.ReasonTrigger.System);
        private readonly IReadOnlyList<IVpnProtocol> protocols;
        private readonly IVpnOptionsProvider optionsProvider;
        /// <summary>
        /// Serializes BeginSession, RestartSession and EndSession so that only one connect or
        /// disconnect runs at a time. The sync lock only guards fields and is never held across an
        /// await.
        /// </summary>
        private readonly SemaphoreSlim operation = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards state, connection and currentProtocol. Events are always raised outside it.
        /// </summary>
        private readonly object sync = new object();
        private VpnState state = VpnState.Disconnected;
        private IVpnConnection connection;
        private string currentProtocol;

        public VpnSessionManager([NotNull] IEnumerable<IVpnProtocol> protocols, [NotNull] IVpnOptionsProvider optionsProvider)
        {
            Check.NotNull(protocols, nameof(protocols));

            // The sequence is copied once, so it is enumerated a single time and later changes to
            // it have no effect.
            this.protocols = protocols.ToArray();
            this.optionsProvider = Check.NotNull(optionsProvider, nameof(optionsProvider));
        }

        public event EventHandler<ValueEventArgs<VpnState>> StateChanged;

        public event EventHandler<ValueEventArgs<IVpnConnectionInfo>> SessionStarted;

        public event EventHandler<ValueEventArgs<IVpnConnectionInfo>> SessionRestarted;

        public event EventHandler<ValueEventArgs<IVpnConnectionInfo>> SessionEnded;

        public event EventHandler<ValueEventArgs<IVpnConnectionInfo>> ConnectionBroken;

        public event EventHandler<ValueEventArgs<Reason>> SessionAutoTerminated;

        public event EventHandler<FailedToConnectEventArgs> FailedToConnect;

        public event EventHandler<ValueEventArgs<bool>> IsTrafficDivertedChanged;

        public event EventHandler InfoChanged;

        public VpnState State
        {
            get { lock (sync) { return state; } }
        }

        /// <summary>
        /// This is derived from State. Changes are announced by SetState, not here.
        /// </summary>
        public bool IsTrafficDiverted => State == VpnState.Connected;

        public NetworkInterfaceIndex PrimaryAdapterInterfaceIndex => CurrentInfo?.PrimaryNetworkAdapterId ?? NetworkInterfaceIndex.Unknown;

        public NetworkInterfaceIndex TunnelAdapterInterfaceIndex => CurrentInfo?.VirtualNetworkAdapterId ?? NetworkInterfaceIndex.Unknown;

        public IPAddress RemoteAddress => CurrentInfo?.RemoteAddress;

        private IVpnConnectionInfo CurrentInfo
        {
            get { lock (sync) { return connection?.Info; } }
        }

        public async Task<IReadOnlyList<string>> GetSupportedProtocolsAsync()
        {
            var supported = new List<string>();
            foreach (var protocol in protocols)
            {
                if (await protocol.IsAvailable().ConfigureAwait(false))
                {
                    supported.Add(protocol.Name);
                }
            }

            return supported;
        }

        /// <summary>
        /// A null location becomes the empty code, which stands for the fastest location.
        /// </summary>
        public Task ConnectToAsync(string protocol, string location, Reason reason) =>
            BeginSession(protocol, new VpnLocation(location ?? string.Empty), reason);

        public Task DisconnectAsync(Reason reason) => EndSession(reason);

        /// <summary>
        /// Connects; a session already running is ended first. A failure raises FailedToConnect
        /// and is thrown.
        /// </summary>
        public async Task BeginSession([NotNull] string protocol, [NotNull] VpnLocation virtualLocation, [NotNull] Reason reason)
        {
            Check.NotNull(protocol, nameof(protocol));
            Check.NotNull(virtualLocation, nameof(virtualLocation));
            Check.NotNull(reason, nameof(reason));

            // Waits behind any running operation. The finally releases it even when connecting
            // throws.
            await operation.WaitAsync().ConfigureAwait(false);
            try
            {
                var info = await ConnectCoreAsync(protocol, virtualLocation, reason, restarting: false).ConfigureAwait(false);
                SessionStarted?.Invoke(this, new ValueEventArgs<IVpnConnectionInfo>(info));
            }
            finally
            {
                operation.Release();
            }
        }

        /// <summary>
        /// Connects again with the current protocol to the location.
        /// </summary>
        public async Task RestartSession([NotNull] VpnLocation virtualLocation, [NotNull] Reason reason)
        {
            Check.NotNull(virtualLocation, nameof(virtualLocation));
            Check.NotNull(reason, nameof(reason));

            await operation.WaitAsync().ConfigureAwait(false);
            try
            {
                // currentProtocol is set only on a successful connect and never cleared, so a
                // restart after a session ended reconnects with the last protocol used.
                var protocol = currentProtocol ?? throw new InvalidOperationException("No session to restart.");
                var info = await ConnectCoreAsync(protocol, virtualLocation, reason, restarting: true).ConfigureAwait(false);
                // A restart raises only SessionRestarted, never SessionEnded for the connection it
                // replaced.
                SessionRestarted?.Invoke(this, new ValueEventArgs<IVpnConnectionInfo>(info));
            }
            finally
            {
                operation.Release();
            }
        }

        public async Task EndSession([NotNull] Reason reason)
        {
            Check.NotNull(reason, nameof(reason));

            await operation.WaitAsync().ConfigureAwait(false);
            try
            {
                var info = await DisconnectCoreAsync(reason).ConfigureAwait(false);
                // Null means nothing was connected, so ending an idle session raises no
                // SessionEnded.
                if (info != null)
                {
                    SessionEnded?.Invoke(this, new ValueEventArgs<IVpnConnectionInfo>(info));
                }
            }
            finally
            {
                operation.Release();
            }
        }

        public void Dispose()
        {
            IVpnConnection current;
            lock (sync)
            {
                // The connection is taken out under the lock, so a Broken event racing with
                // Dispose finds no connection and returns.
                current = connection;
                connection = null;
            }

            if (current != null)
            {
                current.Broken -= OnConnectionBroken;
                current.Dispose();
            }

            operation.Dispose();
        }

        private async Task<IVpnConnectionInfo> ConnectCoreAsync(string protocolName, VpnLocation virtualLocation, Reason reason, bool restarting)
        {
            // Names match case-insensitively, and the first match wins when names repeat.
            var protocol = protocols.FirstOrDefault(p => string.Equals(p.Name, protocolName, StringComparison.OrdinalIgnoreCase));

            try
            {
                // This is inside the try, so an unknown protocol also sets Disconnected, raises
                // FailedToConnect and is thrown.
                if (protocol == null)
                {
                    throw new VpnException($"The protocol '{protocolName}' is not known.");
                }

                // The old connection is gone before the new one is tried. A failure after this
                // leaves no connection at all.
                var previous = await DisconnectCoreAsync(reason).ConfigureAwait(false);
                if (previous != null && !restarting)
                {
                    SessionEnded?.Invoke(this, new ValueEventArgs<IVpnConnectionInfo>(previous));
                }

                SetState(VpnState.Connecting);

                var options = optionsProvider.GetOptions(virtualLocation);
                // Each attempt gets a fresh id, and DurationTracker logs under it.
                var attempt = await protocol.CreateConnectionAttemptAsync(Guid.NewGuid(), options, reason).ConfigureAwait(false);
                var log = new ConnectionLog();
                var newConnection = await protocol.ConnectAsync(attempt, log, new DurationTracker(attempt.Properties.ConnectionAttemptId), CancellationToken.None).ConfigureAwait(false);

                // The connection is published only once ConnectAsync returns. While connecting,
                // CurrentInfo is null and the adapter indexes are Unknown.
                lock (sync)
                {
                    connection = newConnection;
                    currentProtocol = protocol.Name;
                }

                // OnConnectionBroken ignores any sender that is not the published connection.
                newConnection.Broken += OnConnectionBroken;
                SetState(VpnState.Connected);
                InfoChanged.SafeInvoke(this);

                return newConnection.Info;
            }
            catch (Exception exception)
            {
                Logger.Warn(exception, "Connecting with {0} to '{1}' failed.", protocolName, virtualLocation.Code);
                // Disconnected is set even when the failure came before any state change. SetState
                // makes that a no-op.
                SetState(VpnState.Disconnected);
                FailedToConnect?.Invoke(this, new FailedToConnectEventArgs(protocolName, virtualLocation, reason, exception));
                // A bare throw keeps the original stack for the caller of BeginSession or
                // RestartSession.
                throw;
            }
        }

        /// <summary>
        /// Disconnects the current connection; returns its info, or null when there was none.
        /// </summary>
        private async Task<IVpnConnectionInfo> DisconnectCoreAsync(Reason reason)
        {
            IVpnConnection current;
            lock (sync)
            {
                current = connection;
                // The connection is cleared before disconnecting, so a Broken event it raises
                // meanwhile is ignored.
                connection = null;
            }

            if (current == null)
            {
                return null;
            }

            current.Broken -= OnConnectionBroken;
            var info = current.Info;
            // Disconnecting is always followed by Disconnected in the finally, even when
            // DisconnectAsync throws.
            SetState(VpnState.Disconnecting);

            try
            {
                await current.DisconnectAsync(reason).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // A failing disconnect is logged and swallowed, so the caller still gets the info
                // and the state still ends up Disconnected.
                Logger.Warn(exception, "Disconnecting failed; the connection is released anyway.");
            }
            finally
            {
                current.Dispose();
                SetState(VpnState.Disconnected);
                InfoChanged.SafeInvoke(this);
            }

            // The info was read before Dispose.
            return info;
        }

        /// <summary>
        /// This can run while an operation holds the semaphore and does not take it. The sender
        /// check drops events from a connection that was already replaced or released.
        /// </summary>
        private void OnConnectionBroken(object sender, ConnectionBrokenEventArgs e)
        {
            IVpnConnection current;
            lock (sync)
            {
                current = connection;
                if (!ReferenceEquals(current, sender))
                {
                    return;
                }

                connection = null;
            }

            Logger.Warn("The connection broke: {0}", e.Message);
            current.Broken -= OnConnectionBroken;
            var info = current.Info;
            current.Dispose();

            SetState(VpnState.Disconnected);
            InfoChanged.SafeInvoke(this);
            // Order: state, InfoChanged, ConnectionBroken, then SessionAutoTerminated with the
            // system-triggered BrokenReason.
            ConnectionBroken?.Invoke(this, new ValueEventArgs<IVpnConnectionInfo>(info));
            SessionAutoTerminated?.Invoke(this, new ValueEventArgs<Reason>(BrokenReason));
        }

        /// <summary>
        /// Setting the current state again raises nothing. For example, Connected to Disconnecting
        /// raises StateChanged, then IsTrafficDivertedChanged(false), while Connecting to Connected
        /// raises IsTrafficDivertedChanged(true).
        /// </summary>
        private void SetState(VpnState newState)
        {
            bool divertedBefore;
            lock (sync)
            {
                if (state == newState)
                {
                    return;
                }

                divertedBefore = state == VpnState.Connected;
                state = newState;
            }

            // Handlers run outside the lock, so they can read State or start an operation without
            // holding sync.
            StateChanged?.Invoke(this, new ValueEventArgs<VpnState>(newState));

            var divertedNow = newState == VpnState.Connected;
            if (divertedBefore != divertedNow)
            {
                IsTrafficDivertedChanged?.Invoke(this, new ValueEventArgs<bool>(divertedNow));
            }
        }

        /// <summary>
        /// Writes the servers an attempt tried to the log.
        /// </summary>
        private sealed class ConnectionLog : IVpnConnectionLogConsumer
        {
            public void AddEntry(VpnConnectionLogEntry entry)
            {
                Logger.Debug("Tried {0} ({1}:{2}): state {3}, error {4}", entry.Host, entry.Address, entry.Port, entry.StateCode, entry.ErrorCode);
            }

            /// <summary>
            /// Nothing is buffered, so there is nothing to flush.
            /// </summary>
            public void Complete()
            {
            }
        }

        /// <summary>
        /// Writes how long each step of an attempt took to the log.
        /// </summary>
        private sealed class DurationTracker : IVpnOperationDurationTracker
        {
            private readonly Guid attemptId;
            /// <summary>
            /// The stopwatch starts at construction and restarts at each step, so each figure
            /// covers one step.
            /// </summary>
            private readonly System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
            private string operation;

            public DurationTracker(Guid attemptId)
            {
                this.attemptId = attemptId;
            }

            public void TrackOperationStart(string operationName)
            {
                // The first call has no earlier step to log.
                if (operation != null)
                {
                    Logger.Trace("[{0}] {1} took {2} ms", attemptId, operation, stopwatch.ElapsedMilliseconds);
                }

                operation = operationName;
                stopwatch.Restart();
            }
        }
    }
}
