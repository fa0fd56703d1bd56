using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common;

namespace Foundation.Networking
{
    /// <summary>
    /// Tells whether this machine is connected to a network and to the internet.
    /// </summary>
    public interface INetworkConnectivityProvider
    {
        bool IsConnected { get; }

        bool IsConnectedToInternet { get; }

        event ValueEventHandler<bool> IsConnectedChanged;

        event ValueEventHandler<bool> IsConnectedToInternetChanged;

        /// <summary>
        /// Completes with true once the internet is reachable.
        /// </summary>
        Task<bool> WaitForInternetConnection(CancellationToken token);

        /// <summary>
        /// Completes with true once the internet is reachable, or with false when the timeout
        /// passes first.
        /// </summary>
        Task<bool> WaitForInternetConnection(TimeSpan timeout, CancellationToken token);
    }
}
