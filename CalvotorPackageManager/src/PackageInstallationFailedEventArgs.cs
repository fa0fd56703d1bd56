/*
 * Event data pairing a package with the exception from its failed installation; both are set once
 * at construction and are read-only afterwards.
 */
using System;
using Foundation.Annotations;

namespace Calvotor.PackageManager
{
    /// <summary>
    /// Provides data for <see cref="PackageInstallationFailed"/>.
    /// </summary>
    public sealed class PackageInstallationFailedEventArgs : PackageEventArgs
    {
        private readonly Exception exception;

        /// <summary>
        /// Internal, so only code in this assembly can create these arguments; the package itself
        /// is handed to the base class.
        /// </summary>
        internal PackageInstallationFailedEventArgs(Package package, Exception exception)
            : base(package)
        {
            this.exception = Check.NotNull(exception, nameof(exception));
        }

        /// <summary>
        /// Получает ошибку.
        /// </summary>
        public Exception Exception => exception;
    }
}
