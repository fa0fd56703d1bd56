// Stand-in for the VPN SDK's tunnel (UnifiedSDK.Tunnel): it checks its start parameters, connects to
// the first server of the credentials, reports its state and the traffic counted on the adapter it
// runs over since it connected, and disconnects. It carries no traffic of its own.
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Tunnel.Model.Common;
using UnifiedSDK.Tunnel.Model.Tunnel;
using UnifiedSDK.Tunnel.Model.Tunnel.Firewall.Modules;
using UnifiedSDK.Tunnel.Model.Tunnel.Hydra.Common;

namespace UnifiedSDK.Tunnel
{
    internal sealed class TunnelProvider : ITunnelProvider, ITunnelNotifications
    {
        private static readonly TimeSpan TrafficInterval = TimeSpan.FromSeconds(1);
        private readonly object sync = new object();
        private readonly FirewallProvider firewall;
        private OperationalState state = OperationalState.Idle;
        private ProvidedServer connectedServer;
        private NetworkInterface primaryInterface;
        private long rxAtStart;
        private long txAtStart;
        private Timer trafficTimer;

        public TunnelProvider(FirewallProvider firewall)
        {
            this.firewall = firewall;
        }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public event EventHandler<TrafficCountersEventArgs> TrafficChanged;

        public event EventHandler<ValueEventArgs<SocketInfo>> SocketCreated;

        public event EventHandler<ValueEventArgs<SocketInfo>> SocketClosed;

        public int PrimaryNetworkInterfaceIndex
        {
            get { lock (sync) { return primaryInterface == null ? 0 : IndexOf(primaryInterface); } }
        }

        /// <summary>The stand-in has no adapter of its own; it reports the loopback adapter while connected.</summary>
        public int TunnelNetworkInterfaceIndex
        {
            get { lock (sync) { return state == OperationalState.Connected ? NetworkInterface.LoopbackInterfaceIndex : 0; } }
        }

        public void StartTunnel(IStartTunnelParameters parameters, CancellationToken cancellationToken)
        {
            if (parameters == null) throw new ArgumentNullException(nameof(parameters));

            var server = parameters.Credentials?.Servers.FirstOrDefault()
                         ?? throw new InvalidOperationException("No server to connect to.");

            if (parameters is IStartWireguardTunnelParameters wireGuard && string.IsNullOrWhiteSpace(wireGuard.Config))
            {
                throw new ArgumentException("The WireGuard configuration is empty.", nameof(parameters));
            }

            lock (sync)
            {
                if (state == OperationalState.Connected || state == OperationalState.Connecting)
                {
                    throw new InvalidOperationException("The tunnel is already started.");
                }

                state = OperationalState.Connecting;
            }

            RaiseState(OperationalState.Connecting, 0);

            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                var primary = NetworkInterface.GetAllNetworkInterfaces()
                                  .FirstOrDefault(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                              ?? NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault();

                lock (sync)
                {
                    primaryInterface = primary;
                    (rxAtStart, txAtStart) = ReadCounters(primary);
                    connectedServer = server;
                    state = OperationalState.Connected;
                    trafficTimer = new Timer(_ => ReportTraffic(), null, TimeSpan.Zero, TrafficInterval);
                }
            }
            catch
            {
                lock (sync)
                {
                    state = OperationalState.Disconnected;
                }

                RaiseState(OperationalState.Disconnected, 0);
                throw;
            }

            if (parameters.EnableKillSwitch)
            {
                firewall.Killswitch.Enable();
            }

            if (parameters.EnablePreventIpLeak)
            {
                firewall.PreventIPLeak.Enable();
            }

            RaiseState(OperationalState.Connected, NetworkInterface.LoopbackInterfaceIndex);
        }

        public Task StopTunnelAsync(bool reconnecting)
        {
            Timer timer;

            lock (sync)
            {
                if (state == OperationalState.Disconnected || state == OperationalState.Idle)
                {
                    return Task.CompletedTask;
                }

                state = OperationalState.Disconnecting;
                timer = trafficTimer;
                trafficTimer = null;
            }

            RaiseState(OperationalState.Disconnecting, 0);
            timer?.Dispose();

            if (!reconnecting)
            {
                firewall.Killswitch.Disable();
                firewall.PreventIPLeak.Disable();
            }

            lock (sync)
            {
                state = OperationalState.Disconnected;
                connectedServer = null;
            }

            RaiseState(OperationalState.Disconnected, 0);
            return Task.CompletedTask;
        }

        public ProvidedServer GetConnectedServerInfo()
        {
            lock (sync)
            {
                return connectedServer;
            }
        }

        /// <summary>
        /// A socket the tunnel does not route through itself.
        /// </summary>
        public Socket CreateProtectedSocket()
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Bind(new IPEndPoint(IPAddress.Any, 0));
            SocketCreated?.Invoke(this, new ValueEventArgs<SocketInfo>(ToInfo(socket)));
            return socket;
        }

        public void ReleaseProtectedSocket(Socket socket)
        {
            if (socket == null) throw new ArgumentNullException(nameof(socket));

            var info = ToInfo(socket);
            socket.Close();
            SocketClosed?.Invoke(this, new ValueEventArgs<SocketInfo>(info));
        }

        private static SocketInfo ToInfo(Socket socket) =>
            new SocketInfo(socket.LocalEndPoint as IPEndPoint, socket.Connected ? socket.RemoteEndPoint as IPEndPoint : null, socket.ProtocolType);

        private void ReportTraffic()
        {
            long rx;
            long tx;

            lock (sync)
            {
                if (state != OperationalState.Connected)
                {
                    return;
                }

                var (rxNow, txNow) = ReadCounters(primaryInterface);
                rx = Math.Max(0, rxNow - rxAtStart);
                tx = Math.Max(0, txNow - txAtStart);
            }

            TrafficChanged?.Invoke(this, new TrafficCountersEventArgs(rx, tx));
        }

        private static (long, long) ReadCounters(NetworkInterface networkInterface)
        {
            try
            {
                var statistics = networkInterface?.GetIPv4Statistics();
                return statistics == null ? (0, 0) : (statistics.BytesReceived, statistics.BytesSent);
            }
            catch (NetworkInformationException)
            {
                return (0, 0);
            }
            catch (PlatformNotSupportedException)
            {
                return (0, 0);
            }
        }

        private static int IndexOf(NetworkInterface networkInterface)
        {
            try
            {
                return networkInterface.GetIPProperties().GetIPv4Properties()?.Index ?? 0;
            }
            catch (NetworkInformationException)
            {
                return 0;
            }
        }

        private void RaiseState(OperationalState newState, int tunnelAdapterIndex)
        {
            StateChanged?.Invoke(this, new StateChangedEventArgs(newState, tunnelAdapterIndex));
        }
    }
}
