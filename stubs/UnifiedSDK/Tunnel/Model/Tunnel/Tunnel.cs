// Stand-in for the VPN SDK's tunnel contracts (UnifiedSDK.Tunnel.Model.Tunnel).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Tunnel.Model.Common;
using UnifiedSDK.Tunnel.Model.Tunnel.Hydra.Common;

namespace UnifiedSDK.Tunnel.Model.Tunnel
{
    public interface ITunnelProvider
    {
        /// <summary>Index of the adapter the tunnel runs over.</summary>
        int PrimaryNetworkInterfaceIndex { get; }

        /// <summary>Index of the tunnel's own adapter; 0 while not connected.</summary>
        int TunnelNetworkInterfaceIndex { get; }

        void StartTunnel(IStartTunnelParameters parameters, CancellationToken cancellationToken);

        Task StopTunnelAsync(bool reconnecting);

        ProvidedServer GetConnectedServerInfo();

        Socket CreateProtectedSocket();

        void ReleaseProtectedSocket(Socket socket);
    }

    public interface ITunnelNotifications
    {
        event EventHandler<StateChangedEventArgs> StateChanged;

        event EventHandler<TrafficCountersEventArgs> TrafficChanged;

        event EventHandler<ValueEventArgs<SocketInfo>> SocketCreated;

        event EventHandler<ValueEventArgs<SocketInfo>> SocketClosed;
    }

    public interface IStartTunnelParameters
    {
        Protocol Protocol { get; }

        Credentials Credentials { get; }

        bool EnableKillSwitch { get; }

        bool EnablePreventIpLeak { get; }

        bool BlockLocalNetworks { get; }

        bool RouteViaVpnEnabled { get; }

        string AccessToken { get; }
    }

    public interface IStartHydraTunnelParameters : IStartTunnelParameters
    {
        Hydra.Config.HydraConfiguration HydraConfiguration { get; }

        AdapterConfiguration AdapterConfig { get; }

        string Password { get; }

        string HydraFireshieldConfig { get; }

        IEnumerable<string> ConfigPatches { get; }

        bool ApplyRemoteConfigPatches { get; }
    }

    public interface IStartWireguardTunnelParameters : IStartTunnelParameters
    {
        /// <summary>The tunnel's configuration text ([Interface] and [Peer] sections).</summary>
        string Config { get; }

        ServiceConfiguration ServiceConfiguration { get; }
    }

    /// <summary>
    /// Addresses the tunnel adapter is set up with.
    /// </summary>
    public class AdapterConfiguration
    {
        public string AdapterName { get; set; }

        public IPAddress DefaultDnsAddress { get; set; }

        public IPAddress LocalAddress { get; set; }

        public IPAddress RemoteAddress { get; set; }

        public IPAddress NetworkMask { get; set; }

        public bool UseDhcp { get; set; }
    }

    /// <summary>
    /// Names of the service that runs a tunnel.
    /// </summary>
    public class ServiceConfiguration
    {
        public string ShortName { get; set; }

        public string LongName { get; set; }

        public string Description { get; set; }
    }
}
