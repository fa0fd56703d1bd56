namespace Foundation.Firewall.Events
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using Rules;

    /// <summary>
    /// Names the connection or socket an event is about.
    /// </summary>
    public interface IConnectionIdEventParameters
    {
        ulong ConnectionId { get; }
    }

    /// <summary>
    /// A TCP connection being requested, made or closed. A handler of a connect request may send
    /// the connection elsewhere or change how it is filtered.
    /// </summary>
    public interface ITcpConnectionEventParameters : IConnectionIdEventParameters
    {
        int ProcessId { get; }

        FilteringRuleDirection Direction { get; }

        AddressFamily AddressFamily { get; }

        IPEndPoint LocalEndPoint { get; }

        IPEndPoint RemoteEndPoint { get; set; }

        FilteringFlags FilteringFlags { get; set; }
    }

    /// <summary>
    /// Data received or sent on a TCP connection.
    /// </summary>
    public interface ITcpDataEventParameters : IConnectionIdEventParameters
    {
        ReadOnlyMemory<byte> Data { get; }
    }

    /// <summary>
    /// A UDP socket being created or closed.
    /// </summary>
    public interface IUdpSocketEventParameters : IConnectionIdEventParameters
    {
        int ProcessId { get; }

        IPEndPoint LocalEndPoint { get; }
    }

    /// <summary>
    /// A UDP socket asking to connect to a remote endpoint.
    /// </summary>
    public interface IUdpConnectionEventParameters : IConnectionIdEventParameters
    {
        IPEndPoint RemoteEndPoint { get; }
    }

    /// <summary>
    /// A datagram received from or sent to a remote endpoint.
    /// </summary>
    public interface IUdpDataEventParameters : IConnectionIdEventParameters
    {
        IPEndPoint RemoteEndPoint { get; }

        ReadOnlyMemory<byte> Data { get; }
    }

    /// <summary>
    /// An IP packet received or sent.
    /// </summary>
    public interface IIPEventParameters
    {
        ReadOnlyMemory<byte> Data { get; }
    }
}
