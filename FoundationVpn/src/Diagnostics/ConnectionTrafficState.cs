namespace Foundation.Vpn.Diagnostics
{
    /// <summary>
    /// How traffic flows through the connection, as its health check sees it.
    /// </summary>
    public enum ConnectionTrafficState
    {
        Unknown,
        TrafficAllFine,
        TrafficInReceiveDropped,
        TrafficInTransmitDropped
    }
}
