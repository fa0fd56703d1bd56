using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Serialization;
using ComTypes = Foundation.ExtProc.Hydra.ComTypes;

namespace Foundation.ExtProc.Hydra
{
    /// <summary>
    /// The host of a Hydra tunnel: the tunnel manager of the launched tunnel process, reached
    /// through its COM class. Calls go to the tunnel manager; the tunnel's notifications come back
    /// as events. Exhausted completes when the process ends.
    /// </summary>
    public sealed class MelraDor : ComTypes.ITunnelController, IDisposable
    {
        private readonly MelraDorConnectParameters parameters;
        private readonly ComTypes.ITunnelManager manager;
        /// <summary>
        /// Continuations run asynchronously, so code awaiting Exhausted does not run inline on the
        /// Exited event or a COM callback.
        /// </summary>
        private readonly TaskCompletionSource<bool> exhausted = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private bool disposed;

        private MelraDor(MelraDorConnectParameters parameters, ComTypes.ITunnelManager manager)
        {
            this.parameters = parameters;
            this.manager = manager;

            // Exited is raised only when EnableRaisingEvents is true. The HasExited check
            // afterwards covers a process that ended before the handler was attached; TrySetResult
            // makes a second completion harmless.
            parameters.Process.EnableRaisingEvents = true;
            parameters.Process.Exited += (sender, e) => exhausted.TrySetResult(true);
            if (parameters.Process.HasExited)
            {
                exhausted.TrySetResult(true);
            }

            // Assigned last: from here the tunnel manager may call back. Notifications that arrive
            // before anyone subscribes have no handler and are dropped.
            manager.AssignController(this);
        }

        public event EventHandler<ValueEventArgs<OperationalState>> StateChanged;

        public event EventHandler<ValueEventArgs<OperationalError>> ErrorOccurred;

        public event EventHandler<ValueEventArgs<TrafficCounters>> TrafficChanged;

        public event EventHandler<ValueEventArgs<SocketInfo>> SocketCreated;

        public event EventHandler<ValueEventArgs<SocketInfo>> SocketClosed;

        /// <summary>Completes when the tunnel process has ended.</summary>
        public Task Exhausted => exhausted.Task;

        /// <summary>The tunnel process's executable.</summary>
        public string FullImageName => parameters.ExecutablePath;

        /// <summary>
        /// Reaches the tunnel manager of the launched process; throws ExtProcException when it
        /// cannot be reached.
        /// </summary>
        public static MelraDor Connect([NotNull] MelraDorConnectParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                ComTypes.ITunnelManager manager = new ComTypes.MelraDorClass();
                return new MelraDor(parameters, manager);
            }
            catch (Exception exception) when (exception is COMException || exception is NotSupportedException || exception is PlatformNotSupportedException || exception is TypeLoadException || exception is InvalidCastException)
            {
                throw new ExtProcException("The Hydra tunnel manager cannot be reached.", exception);
            }
        }

        public void Start() => Call(() => manager.Start());

        public void AssignIsolatedStoragePath(string path) => Call(() => manager.AssignIsolatedStoragePath(path));

        public void AssignConfiguration(string configuration) => Call(() => manager.AssignConfiguration(configuration));

        public void AssignInterfaceConfiguration(string localAddress, string remoteAddress, string mask) => Call(() => manager.AssignInterfaceConfiguration(localAddress, remoteAddress, mask));

        public void AssignDnsAddress(string address) => Call(() => manager.AssignDnsAddress(address));

        public void EnableAuditOutstandingSockets(bool enable) => Call(() => manager.EnableAuditOutstandingSockets(enable));

        public void EnableAuditTraffic(bool enable) => Call(() => manager.EnableAuditTraffic(enable));

        public void EnableDhcp(bool enable) => Call(() => manager.EnableDhcp(enable));

        public void SetWinTunAdapterName(string adapterName) => Call(() => manager.SetWinTunAdapterName(adapterName));

        public NetworkDeviceInfo InitNetworkDevice(NetworkDevice device, string hint) =>
            ToInfo(Call(() => manager.InitNetworkDevice((ComTypes.NetDeviceType)device, hint)));

        public NetworkDeviceInfo InitNetworkDeviceByAdapterId(long adapterId) =>
            ToInfo(Call(() => manager.InitNetworkDeviceByAdapterId(checked((uint)adapterId))));

        public Guid QuerySessionId() => Call(() => manager.QuerySessionId());

        public string QueryProtocolVersion() => Call(() => manager.GetVersionString());

        /// <summary>
        /// The servers the tunnel tried, from its JSON connection log.
        /// </summary>
        public IEnumerable<IConnectionLogEntry> QueryConnectionLog()
        {
            var log = Call(() => manager.QueryConnectionLog());
            // A null or empty log, or JSON that deserializes to null, gives an empty sequence.
            return (IEnumerable<IConnectionLogEntry>)(string.IsNullOrEmpty(log) ? null : ObjectFormatter.FromJson<List<HydraConnectionLogEntry>>(log))
                   ?? Enumerable.Empty<IConnectionLogEntry>();
        }

        /// <summary>
        /// Asks the tunnel to quit with the exit code, and signals its stop event.
        /// </summary>
        public void Quit(int exitCode)
        {
            try
            {
                Call(() => manager.Quit(exitCode));
            }
            finally
            {
                parameters.StopEvent.Set();
            }
        }

        public void Dispose()
        {
            // Second and later calls do nothing.
            if (disposed)
            {
                return;
            }

            disposed = true;
            // The stop event is set only while the process is still running. Dispose does not wait
            // for it to exit.
            if (!parameters.Process.HasExited)
            {
                parameters.StopEvent.Set();
            }

            // ReleaseComObject applies only to a COM wrapper. Any other ITunnelManager is left as
            // is.
            if (Marshal.IsComObject(manager))
            {
                Marshal.ReleaseComObject(manager);
            }

            parameters.Dispose();
        }

        void ComTypes.ITunnelController.NotifyState(ComTypes.TunnelState state)
        {
            var operationalState = state switch
            {
                ComTypes.TunnelState.TunnelConnecting => OperationalState.Connecting,
                ComTypes.TunnelState.TunnelConnected => OperationalState.Running,
                ComTypes.TunnelState.TunnelDisconnected => OperationalState.Stopped,
                _ => OperationalState.Idle
            };

            StateChanged?.Invoke(this, new ValueEventArgs<OperationalState>(operationalState));
        }

        void ComTypes.ITunnelController.NotifyError(ComTypes.TunnelError error) =>
            ErrorOccurred?.Invoke(this, new ValueEventArgs<OperationalError>((OperationalError)(int)error));

        /// <summary>
        /// NotifyFin is reported as Stopped, the same as TunnelDisconnected.
        /// </summary>
        void ComTypes.ITunnelController.NotifyFin() =>
            StateChanged?.Invoke(this, new ValueEventArgs<OperationalState>(OperationalState.Stopped));

        /// <summary>
        /// The exit code is discarded. This completes Exhausted just as the process's Exited event
        /// does.
        /// </summary>
        void ComTypes.ITunnelController.NotifyExit(int exitCode) => exhausted.TrySetResult(true);

        void ComTypes.ITunnelController.AuditSocketCreate(byte[] sockAddr, byte protocol) =>
            SocketCreated?.Invoke(this, new ValueEventArgs<SocketInfo>(ToSocketInfo(sockAddr, protocol)));

        void ComTypes.ITunnelController.AuditSocketClose(byte[] sockAddr, byte protocol) =>
            SocketClosed?.Invoke(this, new ValueEventArgs<SocketInfo>(ToSocketInfo(sockAddr, protocol)));

        void ComTypes.ITunnelController.AuditTraffic(ComTypes.TRAFFIC_COUNTERS counters) =>
            TrafficChanged?.Invoke(this, new ValueEventArgs<TrafficCounters>(new TrafficCounters(
                (long)((ulong)counters.RxHi << 32 | counters.RxLo),
                (long)((ulong)counters.TxHi << 32 | counters.TxLo))));

        /// <summary>
        /// Both Fireshield callbacks are accepted and ignored.
        /// </summary>
        void ComTypes.ITunnelController.FireshieldDomainBlocked(uint domainsBlockedCount)
        {
        }

        void ComTypes.ITunnelController.FireshieldUnsafeResource(ComTypes.UNSAFE_BLOCKED_RESOURCE unsafeBlockedResource)
        {
        }

        private static NetworkDeviceInfo ToInfo(ComTypes.NETWORK_DEVICE_INFO info) =>
            new NetworkDeviceInfo((NetworkDevice)info.NetDeviceType, (int)info.PrimaryAdapterIndex, info.VirtualAdapterIndex == 0 ? (int?)null : (int)info.VirtualAdapterIndex);

        /// <summary>
        /// A socket address as the tunnel sends it: a sockaddr_in (family, port, IPv4) or
        /// sockaddr_in6 (family, port, flow info, IPv6).
        /// </summary>
        private static SocketInfo ToSocketInfo(byte[] sockAddr, byte protocol)
        {
            IPEndPoint remote = null;
            // A null array or one shorter than 8 bytes gives a null remote endpoint. The local
            // address is always null.
            if (sockAddr != null && sockAddr.Length >= 8)
            {
                // The port is in network byte order at offsets 2–3. Bytes 0x01, 0xBB give 443.
                var port = sockAddr[2] << 8 | sockAddr[3];
                // IPv6 needs 24 bytes: family 2, port 2, flow info 4, address 16 at offset 8.
                // Anything else is read as IPv4 at offset 4. The family is read in machine byte
                // order.
                if (sockAddr.Length >= 24 && BitConverter.ToUInt16(sockAddr, 0) == (ushort)AddressFamily.InterNetworkV6)
                {
                    remote = new IPEndPoint(new IPAddress(sockAddr.Skip(8).Take(16).ToArray()), port);
                }
                else
                {
                    remote = new IPEndPoint(new IPAddress(sockAddr.Skip(4).Take(4).ToArray()), port);
                }
            }

            return new SocketInfo(null, remote, (ProtocolType)protocol);
        }

        /// <summary>
        /// COM failures and a released COM object become ExtProcException with the same message.
        /// Other exceptions pass through unchanged.
        /// </summary>
        private T Call<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (COMException exception)
            {
                throw new ExtProcException(exception.Message, exception);
            }
            catch (InvalidComObjectException exception)
            {
                throw new ExtProcException(exception.Message, exception);
            }
        }

        /// <summary>
        /// Wraps an Action as a Func so both overloads share the same exception mapping.
        /// </summary>
        private void Call(Action call) => Call(() =>
        {
            call();
            return true;
        });
    }
}
