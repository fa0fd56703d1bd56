using System;
using Foundation.Common;

namespace Suite.Client.Vpn.Connection
{
    /// <summary>
    /// Provides information about connection state.
    /// </summary>
    public interface IConnectionStateInfo
    {
        /// <summary>
        /// Raised when <see cref="State"/> is changed.
        /// </summary>
        event EventHandler<ValueEventArgs<ConnectionState>> StateChanged;

        /// <summary>
        /// Gets a current connection state.
        /// </summary>
        ConnectionState State { get; }
    }
}
