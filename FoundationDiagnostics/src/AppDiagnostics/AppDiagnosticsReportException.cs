/*
 * Signals a failure while producing an app diagnostics report. It adds no data and only forwards
 * the standard message, inner-exception and serialization constructors to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Foundation.Diagnostics.AppDiagnostics
{
    [Serializable]
    internal sealed class AppDiagnosticsReportException : Exception
    {
        public AppDiagnosticsReportException()
        {
        }

        public AppDiagnosticsReportException(string message) : base(message)
        {
        }

        public AppDiagnosticsReportException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public AppDiagnosticsReportException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
