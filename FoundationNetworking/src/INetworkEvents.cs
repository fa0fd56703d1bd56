using System;

namespace Foundation.Networking
{
    public interface INetworkEvents
    {
        /// <summary>
        /// The connectivity of a network connection has changed; subscribers query the new state
        /// themselves.
        /// </summary>
        event EventHandler ConnectivityChanged;
    }
}
