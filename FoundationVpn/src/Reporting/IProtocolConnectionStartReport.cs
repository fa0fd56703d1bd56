namespace Foundation.Vpn.Reporting
{
    /// <summary>
    /// Tells which protocol a report of a connection start belongs to, and what it adds to it.
    /// </summary>
    public interface IProtocolConnectionStartReport
    {
        string Protocol { get; }

        /// <summary>
        /// Adds the protocol's own facts about the attempt to the report's properties.
        /// </summary>
        void Fill(IVpnConnectionAttemptInfo connectionAttemptInfo, System.Collections.Generic.IDictionary<string, object> properties);
    }
}
