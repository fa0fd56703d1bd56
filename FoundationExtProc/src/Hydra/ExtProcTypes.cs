using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Foundation.Annotations;

namespace Foundation.ExtProc.Hydra
{
    /// <summary>
    /// The tunnel process failed or could not be reached.
    /// </summary>
    [Serializable]
    public class ExtProcException : Exception
    {
        public ExtProcException(string message)
            : base(message)
        {
        }

        public ExtProcException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The Hydra tunnel reported an error.
    /// </summary>
    [Serializable]
    public class HydraException : ExtProcException
    {
        public HydraException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// State of the tunnel host.
    /// </summary>
    public enum OperationalState
    {
        Idle,
        Connecting,
        Running,
        Stopped
    }

    /// <summary>
    /// Errors the tunnel host reports; the values are the tunnel's own error codes.
    /// </summary>
    public enum OperationalError
    {
        Config = 180,
        Broken = 181,
        Connect = 182,
        Internal = 183,
        ServerAuth = 184,
        CantSend = 185,
        TimeSkew = 186,
        ServerSwitch = 190,
        BlockedBandwidth = 191,
        BlockedAbuse = 192,
        BlockedMalware = 193,
        BlockedMisc = 194,
        RequestedByClient = 195,
        BlockedAuth = 196,
        ServerFull = 197
    }

    /// <summary>
    /// The kinds of network device the tunnel can run on.
    /// </summary>
    public enum NetworkDevice
    {
        Auto,
        TrafficManager,
        TunTap,
        WinTun
    }

    /// <summary>
    /// The adapters a tunnel's network device was set up with; VirtualAdapterIndex is null when the
    /// device has no adapter of its own.
    /// </summary>
    public readonly struct NetworkDeviceInfo
    {
        public NetworkDeviceInfo(NetworkDevice device, int primaryAdapterIndex, int? virtualAdapterIndex)
        {
            Device = device;
            PrimaryAdapterIndex = primaryAdapterIndex;
            VirtualAdapterIndex = virtualAdapterIndex;
        }

        public NetworkDevice Device { get; }

        public int PrimaryAdapterIndex { get; }

        public int? VirtualAdapterIndex { get; }
    }

    /// <summary>
    /// Bytes received and sent through the tunnel.
    /// </summary>
    public readonly struct TrafficCounters
    {
        public TrafficCounters(long rx, long tx)
        {
            Rx = rx;
            Tx = tx;
        }

        public long Rx { get; }

        public long Tx { get; }
    }

    /// <summary>
    /// A socket the tunnel process opened; equal when both ends and the protocol are equal.
    /// </summary>
    public sealed class SocketInfo : IEquatable<SocketInfo>
    {
        public SocketInfo(IPEndPoint localAddress, IPEndPoint remoteAddress, ProtocolType protocolType)
        {
            LocalAddress = localAddress;
            RemoteAddress = remoteAddress;
            ProtocolType = protocolType;
        }

        public IPEndPoint LocalAddress { get; }

        public IPEndPoint RemoteAddress { get; }

        public ProtocolType ProtocolType { get; }

        public bool Equals(SocketInfo other) =>
            other is not null && Equals(LocalAddress, other.LocalAddress) && Equals(RemoteAddress, other.RemoteAddress) && ProtocolType == other.ProtocolType;

        public override bool Equals(object obj) => Equals(obj as SocketInfo);

        public override int GetHashCode() => ((LocalAddress?.GetHashCode() ?? 0) * 397 ^ (RemoteAddress?.GetHashCode() ?? 0)) * 397 ^ (int)ProtocolType;
    }

    /// <summary>
    /// A launched tunnel process: the event that stops it, the process and its executable.
    /// </summary>
    public sealed class MelraDorConnectParameters : IDisposable
    {
        public MelraDorConnectParameters([NotNull] string stopEventName, [NotNull] EventWaitHandle stopEvent, [NotNull] Process process, [NotNull] string executablePath)
        {
            StopEventName = Check.NotNull(stopEventName, nameof(stopEventName));
            StopEvent = Check.NotNull(stopEvent, nameof(stopEvent));
            Process = Check.NotNull(process, nameof(process));
            ExecutablePath = Check.NotNull(executablePath, nameof(executablePath));
        }

        public string StopEventName { get; }

        public EventWaitHandle StopEvent { get; }

        public Process Process { get; }

        public string ExecutablePath { get; }

        public void Dispose()
        {
            StopEvent.Dispose();
            Process.Dispose();
        }
    }

    public enum ConnectionStateCode
    {
        Connected = 0,
        SocketError = 1,
        UnexpectedClose = 2,
        Timeout = 3,
        ServerAuthError = 4,
        Disconnected = 5
    }

    /// <summary>
    /// One server the tunnel tried while connecting.
    /// </summary>
    public interface IConnectionLogEntry
    {
        string Host { get; }

        IPAddress Address { get; }

        int Port { get; }

        ConnectionStateCode StateCode { get; }

        int ErrorCode { get; }

        /// <summary>Milliseconds the try took.</summary>
        long Duration { get; }

        /// <summary>What the server was tried for, e.g. "server".</summary>
        string Route { get; }

        string Sni { get; }
    }
}
