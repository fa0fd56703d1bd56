using System;

namespace Foundation.Common
{
    /// <summary>
    /// An object that tells when it has been disposed, so that those following it can let go.
    /// </summary>
    public interface INotifyDisposed
    {
        /// <summary>
        /// Raised once, when the object has been disposed.
        /// </summary>
        event EventHandler Disposed;
    }
}
