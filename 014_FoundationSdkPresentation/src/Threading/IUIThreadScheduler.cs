using System;
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Sdk.Presentation.Threading
{
    /// <summary>
    /// Runs work on the UI thread.
    /// </summary>
    public interface IUIThreadScheduler
    {
        /// <summary>
        /// True when the caller is on the UI thread.
        /// </summary>
        bool CheckAccess();

        /// <summary>
        /// Runs the function on the UI thread and waits for its result.
        /// </summary>
        T Invoke<T>(Func<T> func);

        Task<T> InvokeAsync<T>(Func<T> func, CancellationToken cancellationToken);

        /// <summary>
        /// Creates a frame whose Push keeps the UI thread processing work until the frame is
        /// disposed.
        /// </summary>
        IUIThreadSchedulerFrame CreateFrame();
    }
}
