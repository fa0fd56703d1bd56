namespace Foundation.Firewall.Events
{
    using System;
    using Foundation.Common;

    /// <summary>
    /// The filtering engine's worker thread starting and ending.
    /// </summary>
    public interface IFilteringThreadEvents
    {
        event EventHandler ThreadStart;

        event EventHandler ThreadEnd;
    }

    /// <summary>
    /// Raises <see cref="IFilteringThreadEvents"/>; called by the filtering engine.
    /// </summary>
    internal interface IFilteringThreadEventsInternal
    {
        /// <summary>
        /// Kept in an internal interface, so only this assembly can raise ThreadStart and
        /// ThreadEnd.
        /// </summary>
        void OnThreadStart();

        void OnThreadEnd();
    }

    /// <summary>
    /// TCP notifications from the filtering engine, subscribed to by code outside it.
    /// </summary>
    public interface ITcpEvents
    {
        /// <summary>
        /// Handlers may set RemoteEndPoint or FilteringFlags on the parameters to redirect or
        /// refilter the connection.
        /// </summary>
        event ValueEventHandler<ITcpConnectionEventParameters> ConnectRequest;

        event ValueEventHandler<ITcpConnectionEventParameters> Connected;

        event ValueEventHandler<ITcpConnectionEventParameters> Closed;

        event ValueEventHandler<ITcpDataEventParameters> Receive;

        event ValueEventHandler<ITcpDataEventParameters> Send;

        /// <summary>
        /// CanReceive and CanSend carry nothing but the connection id.
        /// </summary>
        event ValueEventHandler<IConnectionIdEventParameters> CanReceive;

        event ValueEventHandler<IConnectionIdEventParameters> CanSend;
    }

    /// <summary>
    /// Raises <see cref="ITcpEvents"/>; called by the filtering engine.
    /// </summary>
    internal interface ITcpEventsInternal
    {
        void OnConnectRequest(ITcpConnectionEventParameters parameters);

        void OnConnected(ITcpConnectionEventParameters parameters);

        void OnClosed(ITcpConnectionEventParameters parameters);

        void OnReceive(ITcpDataEventParameters parameters);

        void OnSend(ITcpDataEventParameters parameters);

        void OnCanReceive(IConnectionIdEventParameters parameters);

        void OnCanSend(IConnectionIdEventParameters parameters);
    }

    /// <summary>
    /// UDP notifications. Unlike TCP, the connect-request parameters here have no setters, so a
    /// handler cannot redirect the socket.
    /// </summary>
    public interface IUdpEvents
    {
        event ValueEventHandler<IUdpConnectionEventParameters> ConnectRequest;

        /// <summary>
        /// Created and Closed carry the process id and local endpoint. Receive and Send carry the
        /// remote endpoint and the datagram.
        /// </summary>
        event ValueEventHandler<IUdpSocketEventParameters> Created;

        event ValueEventHandler<IUdpSocketEventParameters> Closed;

        event ValueEventHandler<IUdpDataEventParameters> Receive;

        event ValueEventHandler<IUdpDataEventParameters> Send;

        event ValueEventHandler<IConnectionIdEventParameters> CanReceive;

        event ValueEventHandler<IConnectionIdEventParameters> CanSend;
    }

    /// <summary>
    /// Raises <see cref="IUdpEvents"/>; called by the filtering engine.
    /// </summary>
    internal interface IUdpEventsInternal
    {
        void OnConnectRequest(IUdpConnectionEventParameters parameters);

        void OnCreated(IUdpSocketEventParameters parameters);

        void OnClosed(IUdpSocketEventParameters parameters);

        void OnReceive(IUdpDataEventParameters parameters);

        void OnSend(IUdpDataEventParameters parameters);

        void OnCanReceive(IConnectionIdEventParameters parameters);

        void OnCanSend(IConnectionIdEventParameters parameters);
    }

    /// <summary>
    /// Raw IP packets, not tied to any connection or socket.
    /// </summary>
    public interface IIPEvents
    {
        event ValueEventHandler<IIPEventParameters> IPReceive;

        event ValueEventHandler<IIPEventParameters> IPSend;
    }

    /// <summary>
    /// Raises <see cref="IIPEvents"/>; called by the filtering engine.
    /// </summary>
    internal interface IIPEventsInternal
    {
        void OnIPReceive(IIPEventParameters parameters);

        void OnIPSend(IIPEventParameters parameters);
    }
}
