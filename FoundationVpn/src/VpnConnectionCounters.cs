namespace Foundation.Vpn
{
    /// <summary>
    /// Bytes received and sent through a connection since it started.
    /// </summary>
    public sealed class VpnConnectionCounters
    {
        public VpnConnectionCounters(long received, long sent)
        {
            Received = received;
            Sent = sent;
        }

        public long Received { get; }

        public long Sent { get; }
    }
}
