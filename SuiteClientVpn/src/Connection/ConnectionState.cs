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

        /// <summary>
        /// The subscription has ended, so no connection can be made.
        /// </summary>
        NoSubscription,

        /// <summary>
        /// Canceling, as the presentation names it.
        /// </summary>
        Cancelling = Canceling,

        /// <summary>
        /// No connection and none being made: disconnected.
        /// </summary>
        Idle = Disconnected,

        /// <summary>
        /// A new attempt after a lost connection is a connection being made.
        /// </summary>
        Reconnecting = Connecting,

        /// <summary>
        /// The tunnel is up.
        /// </summary>
        Active = Connected,

        /// <summary>
        /// The tunnel is up; this version reports no limited state apart from it.
        /// </summary>
        Limited = Connected,
    }
}
