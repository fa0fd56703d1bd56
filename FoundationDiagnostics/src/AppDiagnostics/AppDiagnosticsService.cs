/*
 * Builds a diagnostics zip archive inside a freshly created backup directory and returns it in a
 * report with a new id. The public CollectAsync creates the backup through the factory and
 * registers it for disposal with the service. The private overload then streams entries from the
 * app diagnostics gatherer into the archive, flushes the logger, and streams the diagnostic tool's
 * log files into the same archive. A failure to add one file is logged and skipped, while any
 * other failure is logged with the collection id and rethrown.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Diagnostics.Backup;
using Foundation.Diagnostics.LogsGatherers;
using Foundation.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Diagnostics.AppDiagnostics
{
    internal sealed class AppDiagnosticsService : IAppDiagnosticsService, IDisposable
    {
        private readonly System.IO.Abstractions.IFileSystem _fileSystem;
        private readonly IFlushableLogger _logger;
        private readonly IDiagnosticsBackupFactory _backupFactory;
        private readonly IFileArchiveFactory _archiveFactory;
        private readonly IAppDiagnosticsGatherer _appDiagnosticsGatherer;
        private readonly IDiagnosticToolLogFilesGatherer _diagnosticToolLogFilesGatherer;
        /// <summary>
        /// Holds each backup created by CollectAsync, so backups are disposed together only when
        /// the service itself is disposed.
        /// </summary>
        private readonly DisposableBag _disposableBag = new DisposableBag(1);

        public AppDiagnosticsService(IFlushableLogger<AppDiagnosticsService> logger,
                                     IAppDiagnosticsGatherer appDiagnosticsGatherer,
                                     IDiagnosticsBackupFactory backupFactory,
                                     IFileArchiveFactory archiveFactory,
                                     System.IO.Abstractions.IFileSystem fileSystem,
                                     IDiagnosticToolLogFilesGatherer diagnosticToolLogFilesGatherer)
        {
            _logger = Check.NotNull(logger, nameof(logger));
            _appDiagnosticsGatherer = Check.NotNull(appDiagnosticsGatherer, nameof(appDiagnosticsGatherer));
            _archiveFactory = Check.NotNull(archiveFactory, nameof(archiveFactory));
            _backupFactory = Check.NotNull(backupFactory, nameof(backupFactory));
            _fileSystem = Check.NotNull(fileSystem, nameof(fileSystem));
            _diagnosticToolLogFilesGatherer = Check.NotNull(diagnosticToolLogFilesGatherer, nameof(diagnosticToolLogFilesGatherer));
        }

        public void Dispose()
        {
            _disposableBag.Dispose();
        }

        public async Task<AppDiagnosticsReport> CollectAsync(CancellationToken token)
        {
            // The tracker is disposed when this method returns, so it spans backup creation and
            // the whole collection.
            using var timer = DurationTracker.DebugDuration<AppDiagnosticsService>(TimeSpan.Zero, nameof(AppDiagnosticsService));
            var backup = _backupFactory.Create();
            // The backup is kept alive past this call because the returned archive sits inside the
            // backup's directory.
            _disposableBag.Add(backup);
            return await CollectAsync(backup, token).ConfigureAwait(false);
        }

        private async Task<AppDiagnosticsReport> CollectAsync(IDiagnosticsBackup backup, CancellationToken token)
        {
            // One id ties the start and end log messages to the returned report.
            var id = Guid.NewGuid();
            _logger.LogInformation("Start collection backup {id}", id);
            var completedSuccessfully = false;
            try
            {
                // The archive is disposed when the try block ends, which happens after the report
                // has captured its file.
                using var compressor = _archiveFactory.Create(_fileSystem.Path.Combine(backup.Directory.FullName, "Compressed.zip"));

                await foreach (var entry in _appDiagnosticsGatherer.CollectAsync(backup).WithCancellation(token).ConfigureAwait(false))
                {
                    // A file that cannot be added is only logged, so the archive still gets every
                    // other entry.
                    try
                    {
                        await compressor.AddFileAsync(entry.File, entry.Scope).ConfigureAwait(false);
                    }
                    catch (Exception catched)
                    {
                        _logger.LogError(catched, "Add file to archive was failed");
                    }
                }

                _logger.LogInformation("End collection backup {id}", id);

                // Flushing here pushes buffered entries, including the end message, out before the
                // log files are gathered into the archive.
                _logger.Flush();

                await foreach (var entry in _diagnosticToolLogFilesGatherer.CollectAsync(backup, token))
                {
                    try
                    {
                        await compressor.AddFileAsync(entry.File, entry.Scope).ConfigureAwait(false);
                    }
                    catch (Exception catched)
                    {
                        _logger.LogError(catched, "Add file to archive was failed");
                    }
                }

                return new AppDiagnosticsReport(id, compressor.File);
            }
            catch
            {
                // Only failures outside the per-file adds reach this point, such as archive
                // creation, gatherer enumeration or cancellation; they are logged with the id and
                // rethrown to the caller.
                _logger.LogError("Diagnostics collect failed. Diagnostics package was not created. Backup id {id}.", id);
                completedSuccessfully = true;
                throw;
            }
            finally
            {
                if (!completedSuccessfully)
                {
                    _logger.LogInformation("End collection backup {id}", id);
                }
            }
        }
    }
}
