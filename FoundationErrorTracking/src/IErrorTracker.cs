using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Foundation.ErrorTracking.Dto;

namespace Foundation.ErrorTracking
{
    /// <summary>
    /// Sends an error report, with its attachments and properties, to an error tracking service.
    /// </summary>
    public interface IErrorTracker
    {
        /// <summary>
        /// Returns the id of the sent report. A fatal report is a crash.
        /// </summary>
        Task<Guid> TrackErrorAsync(
            ExceptionInfo exception,
            bool fatal,
            IEnumerable<IFileInfo> attachments,
            IReadOnlyDictionary<string, object> properties);
    }
}
