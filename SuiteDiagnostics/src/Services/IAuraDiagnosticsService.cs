/*
 * Collection yields an AppDiagnosticsReport, which every other member takes in order to send it as
 * an error, crash or user report, or to save it to a path.
 */
using System.Threading;
using System.Threading.Tasks;
using Foundation.Diagnostics.AppDiagnostics;
using Foundation.ErrorTracking.Dto;

namespace Suite.Diagnostics.Services
{
    public interface IAuraDiagnosticsService
    {
        Task<AppDiagnosticsReport> CollectAsync(CancellationToken cancellationToken = default);

        Task SendErrorAsync(ExceptionInfo exception, AppDiagnosticsReport report);

        Task SendCrashAsync(ExceptionInfo exception, AppDiagnosticsReport report);

        Task SaveAsync(string path, AppDiagnosticsReport report);

        /// <summary>
        /// Of the send methods, only this one returns a value.
        /// </summary>
        Task<string> SendUserReport(string description, AppDiagnosticsReport report);
    }
}
