using System;
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Update
{
    /// <summary>
    /// Finds, downloads and installs the application's updates.
    /// </summary>
    public interface IUpdater
    {
        /// <summary>
        /// Raised when <see cref="UpdateState"/> or <see cref="UpdateDetails"/> changes.
        /// </summary>
        event EventHandler UpdateChanged;

        event EventHandler<UpdateFailEventArgs> UpdateFailed;

        UpdateState UpdateState { get; }

        /// <summary>
        /// The offered update; null while none is.
        /// </summary>
        UpdateDetails? UpdateDetails { get; }

        /// <summary>
        /// Installs the downloaded update now, as the user asks; false when there is none or it failed.
        /// </summary>
        Task<bool> StartUpdateInstall(CancellationToken cancellationToken);
    }
}
