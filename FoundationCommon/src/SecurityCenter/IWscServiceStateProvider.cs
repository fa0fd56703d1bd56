using System;
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Common.SecurityCenter
{
    /// <summary>
    /// Whether the Security Center service is there and running.
    /// </summary>
    public interface IWscServiceStateProvider
    {
        /// <summary>
        /// False on systems without the Security Center (servers).
        /// </summary>
        bool IsSupported { get; }

        bool IsRunning { get; }

        event EventHandler<ValueEventArgs<bool>> IsRunningChanged;

        /// <summary>
        /// Completes once the service runs.
        /// </summary>
        Task WaitIsRunningAsync(CancellationToken cancellationToken);
    }
}
