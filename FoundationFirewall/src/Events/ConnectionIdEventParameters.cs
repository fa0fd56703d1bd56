namespace Foundation.Firewall.Events
{
    /// <summary>
    /// Represents the connection id based event parameters
    /// </summary>
    public class ConnectionIdEventParameters : IConnectionIdEventParameters
    {
        private readonly ulong m_connectionId;

        /// <summary>
        /// Creates a new instance of <see cref="ConnectionIdEventParameters"/>
        /// </summary>
        /// <param name="connectionId"></param>
        public ConnectionIdEventParameters(ulong connectionId)
        {
            // Any ulong is accepted, zero included; the value never changes afterwards.
            m_connectionId = connectionId;
        }

        /// <inheritdoc/>
        public ulong ConnectionId => m_connectionId;
    }
}
