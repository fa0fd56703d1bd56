/*
 * Declares a single cancellable, asynchronous Prepend operation that returns a Task with no
 * result.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Diagnostics.LogsGatherers;

public interface IApplicationLogFilesGathererCollectPrepender
{

    Task Prepend(CancellationToken cancellationToken);
}
