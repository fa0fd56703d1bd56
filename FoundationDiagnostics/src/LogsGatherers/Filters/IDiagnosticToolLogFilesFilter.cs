namespace Foundation.Diagnostics.LogsGatherers.Filters;

/// <summary>
/// Picks the diagnostics tool's own log files out of a log folder.
/// </summary>
public interface IDiagnosticToolLogFilesFilter : ILogFilesFilter
{
}
