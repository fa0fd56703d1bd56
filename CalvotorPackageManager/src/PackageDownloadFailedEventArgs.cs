using System;
using Foundation.Annotations;

namespace Calvotor.PackageManager
{
    /// <summary>
    /// A package download failed, with what it failed with.
    /// </summary>
    public sealed class PackageDownloadFailedEventArgs : PackageEventArgs
    {
        internal PackageDownloadFailedEventArgs(Package package, Exception exception)
            : base(package)
        {
            Exception = Check.NotNull(exception, nameof(exception));
        }

        public Exception Exception { get; }
    }
}
