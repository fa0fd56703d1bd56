using System;
using System.Runtime.CompilerServices;

namespace Foundation.Common.Diagnostics
{
    /// <summary>
    /// Extension forms of ExceptionPolicy.ReportException. Both methods do the same thing.
    /// </summary>
    public static class ExceptionReportingExtensions
    {
        /// <summary>
        /// Reports the exception through <see cref="ExceptionPolicy"/>.
        /// </summary>
        public static void ReportException(
            this Exception exception,
            [CallerMemberName] string? memberName = null,
            [CallerFilePath] string? filePath = null,
            [CallerLineNumber] int lineNumber = 0)
        {
            // The caller values are passed on explicitly; leaving them out would make the policy
            // record this method as the origin.
            ExceptionPolicy.ReportException(exception, null, memberName, filePath, lineNumber);
        }

        /// <summary>
        /// Reports the exception through <see cref="ExceptionPolicy"/>, as <see cref="ReportException"/> does.
        /// </summary>
        public static void Report(
            this Exception exception,
            [CallerMemberName] string? memberName = null,
            [CallerFilePath] string? filePath = null,
            [CallerLineNumber] int lineNumber = 0)
        {
            ExceptionPolicy.ReportException(exception, null, memberName, filePath, lineNumber);
        }
    }
}
