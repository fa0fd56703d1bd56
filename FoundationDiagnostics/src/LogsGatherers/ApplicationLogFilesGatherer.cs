using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Runtime.CompilerServices;
using System.Threading;
using Foundation.Annotations;
using Foundation.Diagnostics.Backup;
using Microsoft.Extensions.Logging;

namespace Foundation.Diagnostics.LogsGatherers;

/// <summary>
/// Copies application log files into the backup folder and yields only those copies confirmed to
/// exist afterwards.
/// </summary>
internal sealed class ApplicationLogFilesGatherer : LogFilesGathererBase
{
    private readonly ILogger<ApplicationLogFilesGatherer> _logger;
    private readonly ILogEnumerationProperties _logEnumerationProperties;
    private readonly IApplicationLogFilesGathererCollectPrepender _prepender;
    private readonly IAppLogFilesEnumerator _appLogFilesEnumerator;

    /// <summary>
    ///     Initializes a new instance of the <see cref="ApplicationLogFilesGatherer" /> class.
    /// </summary>
    /// <param name="logger">The object which represents logging services.</param>
    /// <param name="fileSystem">The object which represents operations related to file system.</param>
    /// <param name="logEnumerationProperties">The object which represents a enumeration strategy for seeking log files.</param>
    /// <param name="prepender">The object which prepends items to collect for logs gatherers.</param>
    /// <param name="appLogFilesEnumerator">
    ///     The object which represents an erorr trackers logs enumeration
    ///     operations.
    /// </param>
    public ApplicationLogFilesGatherer(
        ILogger<ApplicationLogFilesGatherer> logger,
        IFileSystem fileSystem,
        ILogEnumerationProperties logEnumerationProperties,
        IApplicationLogFilesGathererCollectPrepender prepender,
        IAppLogFilesEnumerator appLogFilesEnumerator)
        : base(fileSystem: fileSystem)
    {
        _logger = Check.NotNull(value: logger);
        _logEnumerationProperties = Check.NotNull(value: logEnumerationProperties);
        _prepender = Check.NotNull(value: prepender);
        _appLogFilesEnumerator = Check.NotNull(value: appLogFilesEnumerator);
    }

    /// <summary>
    ///     Implementation of <see cref="IFileGatherer.CollectAsync" />.
    /// </summary>
    /// <param name="backup">
    ///     The object which represents a set of operations related to a backup of diagnostics data.
    /// </param>
    /// <param name="token">
    ///     The <see cref="CancellationToken" /> propagating notification that operations should be canceled.
    /// </param>
    /// <returns>
    ///     The object representing the asynchronous operation.
    /// </returns>
    protected override async IAsyncEnumerable<FileGathererEntry> CollectAsyncCore(
        IDiagnosticsBackup backup,
        [EnumeratorCancellation] CancellationToken token)
    {
        // Prepending runs before any enumeration so that items it adds are present when the log
        // folders are scanned.
        await _prepender.Prepend(token).ConfigureAwait(false);
        foreach (LogEnumerationProperty logEnumerationProperty in _logEnumerationProperties.GetLogEnumerationProperties())
        {
            foreach (IFileInfo logFile in _appLogFilesEnumerator.EnumerateAppLogFiles(
                path: logEnumerationProperty.Path,
                searchPattern: logEnumerationProperty.Pattern,
                filter: logEnumerationProperty.Filter))
            {
                string path = PreparePath(backup: backup, scope: logEnumerationProperty.Scope, logFile: logFile);
                // The destination info object is created before the copy; its Exists check
                // afterwards decides whether the entry is yielded.
                IFileInfo file = FileSystem.FileInfo.FromFileName(fileName: path);
                try
                {
                    // CopyTo does not overwrite, so two logs with the same name in one scope make
                    // the second copy fail and be logged.
                    logFile.CopyTo(destFileName: path);
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception: exception, message: "The log file {Path} cannot be copied to {Destination}.", logFile.FullName, path);
                    continue;
                }

                // Files missing after an apparently successful copy are dropped silently rather
                // than yielded.
                if (!file.Exists)
                {
                    continue;
                }

                yield return new FileGathererEntry(
                    file,
                    logEnumerationProperty.Scope);
            }
        }
    }

    private string PreparePath(IDiagnosticsBackup backup, string? scope, IFileInfo logFile)
    {
        // Null or empty scope puts the file directly in the backup root.
        if (string.IsNullOrEmpty(value: scope))
        {
            return FileSystem.Path.Combine(backup.Directory.FullName, logFile.Name);
        }

        IDirectoryInfo scopeDirectory = FileSystem.DirectoryInfo.FromDirectoryName(directoryName: FileSystem.Path.Combine(backup.Directory.FullName, scope));
        if (!scopeDirectory.Exists)
        {
            scopeDirectory.Create();
            // Refresh is needed because DirectoryInfo caches Exists; without it the check below
            // would still read false after creation.
            scopeDirectory.Refresh();
        }

#pragma warning disable LC0001 // The path is hardcoded.
        // If the scope folder still cannot be made, the scope becomes a file name prefix in the
        // root, e.g. scope "App" and "log.txt" give "App_log.txt".
        return scopeDirectory.Exists ? FileSystem.Path.Combine(scopeDirectory.FullName, logFile.Name) : FileSystem.Path.Combine(backup.Directory.FullName, scope + "_" + logFile.Name);
#pragma warning restore LC0001 // The path is hardcoded.
    }
}
