/*
 * Merges the entries of every injected and plugin-supplied files gatherer into one async stream.
 * Each gatherer runs on its own task and adds to a shared BlockingCollection. A watcher task waits
 * for all of them and then completes adding. The consuming loop yields entries as they arrive, so
 * entries from different gatherers come out interleaved.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition.Extensibility;
using Foundation.Diagnostics.Backup;
using Microsoft.Extensions.Logging;

namespace Foundation.Diagnostics.AppDiagnostics
{
    internal sealed class AppDiagnosticsGatherer : IAppDiagnosticsGatherer
    {
        private readonly ILogger<AppDiagnosticsGatherer> _logger;
        private readonly IEnumerable<IFilesGatherer> _fileGatherers;
        private readonly IPluginCatalog<IFilesGatherer> _fileGathererPlugin;

        public AppDiagnosticsGatherer(
            ILogger<AppDiagnosticsGatherer> logger,
            IEnumerable<IFilesGatherer> fileGatherers,
            IPluginCatalog<IFilesGatherer> fileGathererPlugin)
        {
            _logger = Check.NotNull(logger, nameof(logger));
            _fileGatherers = Check.NotNull(fileGatherers, nameof(fileGatherers));
            _fileGathererPlugin = Check.NotNull(fileGathererPlugin, nameof(fileGathererPlugin));
        }

        public async IAsyncEnumerable<FileGathererEntry> CollectAsync(
            IDiagnosticsBackup backup,
            [EnumeratorCancellation] CancellationToken token)
        {
            Check.NotNull(backup, nameof(backup));
            await Task.CompletedTask.ConfigureAwait(false);
            var collection = new BlockingCollection<FileGathererEntry>();

            try
            {
                var tasks = new List<Task>();
                // Statically registered gatherers run first, then plugins; a gatherer present in
                // both sources runs twice.
                foreach (var gatherer in _fileGatherers.Concat(_fileGathererPlugin.Plugins))
                {
                    tasks.Add(Task.Run(async () =>
                    {
                        await foreach (var entry in gatherer.CollectAsync(backup, token).WithCancellation(token).ConfigureAwait(false))
                        {
                            collection.Add(entry);
                        }
                    }, token));
                }

                // The watcher is not awaited, so a gatherer's exception reaches only the log and
                // never the consumer of this stream.
                _ = Task.Run(() =>
                {
                    try
                    {
                        Task.WaitAll(tasks.ToArray());
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "An error occurred while waiting for the gathering tasks to complete");
                    }
                    finally
                    {
                        collection.CompleteAdding(); // in all cases, complete the adding to the collection since we no longer use the thread with the Task.WaitAll
                    }
                }, token);

                // A timeout of -1 blocks until an entry arrives. It returns false once adding is
                // completed and the collection is empty, and throws OperationCanceledException
                // when the token is cancelled.
                while (collection.TryTake(out var entry, -1, token))
                {
                    yield return entry!;
                }
            }
            finally
            {
                // Runs when the stream ends and also when the consumer stops enumerating early.
                collection.Dispose();
            }
        }
    }
}
