/*
 * Declares a launcher for a diagnostics app that reports whether it is available and reports
 * errors and crashes asynchronously from an exception.
 */
using System;
using System.Threading.Tasks;

namespace Foundation.Diagnostics.Launcher;

public interface IDiagnosticsLauncher
{
    bool IsAvailable { get; }

    Task ReportErrorAsync(Exception exception);
    Task ReportCrashAsync(Exception exception);

    /// <summary>
    /// The launch methods either return a task that can be awaited, taking optional arguments, or
    /// return void, and both can run as admin.
    /// </summary>
    Task LaunchAndWaitAsync(string arguments = null, bool asAdmin = false);

    void LaunchDiagnosticApp(bool asAdmin = false);
}
