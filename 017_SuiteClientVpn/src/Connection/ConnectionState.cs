namespace Suite.Client.Vpn.Connection
{
    /// <summary>
    /// Specifies connection state.
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// Specifies VPN is not connected.
        /// </summary>
        Disconnected,
        /// <summary>
        /// Specifies that VPN is in a transitional state as it tries to connect.
        /// </summary>
        Connecting,
        /// <summary>
        /// Specifies that VPN connection is completely established.
        /// </summary>
        Connected,
        /// <summary>
        /// Specifies that VPN is in a transitional state as it tries to disconnect.
        /// </summary>
        Disconnecting,
        /// <summary>
        /// Specifies that VPN is in a transitional state while canceling.
        /// </summary>
        Canceling,
    }
}
