/*
 * Declares a service that asynchronously produces an app diagnostics report and accepts an
 * optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Diagnostics.AppDiagnostics;

public interface IAppDiagnosticsService
{
    Task<AppDiagnosticsReport> CollectAsync(CancellationToken token = default);
}
