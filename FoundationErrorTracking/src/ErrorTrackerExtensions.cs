using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.ErrorTracking.Dto;

namespace Foundation.ErrorTracking
{
    /// <summary>
    /// These shorthands fix the fatal flag of IErrorTracker.TrackErrorAsync. Both return the id of
    /// the sent report and throw when errorTracker is null.
    /// </summary>
    public static class ErrorTrackerExtensions
    {
        /// <summary>
        /// Sends a non-fatal report.
        /// </summary>
        public static Task<Guid> TrackErrorAsync(
            this IErrorTracker errorTracker,
            ExceptionInfo exception,
            IEnumerable<IFileInfo> attachments,
            IReadOnlyDictionary<string, object> properties) =>
            Check.NotNull(errorTracker, nameof(errorTracker)).TrackErrorAsync(exception, false, attachments, properties);

        /// <summary>
        /// Sends a fatal report.
        /// </summary>
        public static Task<Guid> TrackCrashAsync(
            this IErrorTracker errorTracker,
            ExceptionInfo exception,
            IEnumerable<IFileInfo> attachments,
            IReadOnlyDictionary<string, object> properties) =>
            Check.NotNull(errorTracker, nameof(errorTracker)).TrackErrorAsync(exception, true, attachments, properties);
    }
}
