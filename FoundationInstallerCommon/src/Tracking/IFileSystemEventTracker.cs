using System;
using Foundation.Tracking;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Appends events to the product's report file.
    /// </summary>
    public interface IFileSystemEventTracker : IEventTracker, IDisposable, IAsyncDisposable
    {
    }
}
