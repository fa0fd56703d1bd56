using System;

namespace Suite.Client.Vpn.Connection
{
    /// <summary>
    /// Provides notifications about the VPN connection.
    /// </summary>
    public interface IConnectionNotify
    {
        /// <summary>
        /// Raised when there is no traffic from tunnel for the specified timeout.
        /// </summary>
        event EventHandler ConnectionBroken;

        /// <summary>
        /// Raised when failed to connect to VPN service.
        /// </summary>
        event EventHandler<FailedToConnectEventArgs> FailedToConnect;

        /// <summary>
        /// Raised when manual connecting is started.
        /// </summary>
        event EventHandler<ManualConnectingEventArgs> ManualConnecting;
    }
}
