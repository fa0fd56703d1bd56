namespace Foundation.Diagnostics.LogsGatherers;

/// <summary>
/// Gathers the diagnostics tool's own log files, apart from the application logs.
/// </summary>
public interface IDiagnosticToolLogFilesGatherer : IFilesGatherer
{
}
