/*
 * Prepend step that does nothing, completing at once without checking cancellation.
 */
namespace Foundation.Diagnostics.LogsGatherers;

internal sealed class ApplicationLogFilesGathererCollectPrependerDummy : IApplicationLogFilesGathererCollectPrepender
{
  public Task Prepend(CancellationToken cancellationToken)
    => Task.CompletedTask;
}
