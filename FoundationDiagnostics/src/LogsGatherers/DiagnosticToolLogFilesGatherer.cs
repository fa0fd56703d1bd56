/*
 * Turns each diagnostic-tool enumeration property into log file entries. For every property it
 * lists the files under that property's path that match its pattern and pass its filter. It yields
 * each file tagged with the property's scope. Properties are read and files listed lazily, step by
 * step as the caller iterates the async stream. The backup argument is not used.
 */
using Foundation.Annotations;
using Foundation.Diagnostics.Backup;
using System.IO.Abstractions;
using System.Runtime.CompilerServices;

namespace Foundation.Diagnostics.LogsGatherers;

internal class DiagnosticToolLogFilesGatherer : LogFilesGathererBase, IDiagnosticToolLogFilesGatherer
{
  private readonly IDiagnosticToolEnumerationProperties _logEnumerationProperties;
  private readonly IAppLogFilesEnumerator _appLogFileEnumerator;

  public DiagnosticToolLogFilesGatherer(IFileSystem fileSystem, IDiagnosticToolEnumerationProperties logEnumerationProperties, IAppLogFilesEnumerator appLogFilesEnumerator) : base(fileSystem)
  {
    Check.NotNull(logEnumerationProperties, nameof(logEnumerationProperties));
    Check.NotNull(appLogFilesEnumerator, nameof(appLogFilesEnumerator));
    _logEnumerationProperties = logEnumerationProperties;
    _appLogFileEnumerator = appLogFilesEnumerator;
  }

  protected override async IAsyncEnumerable<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup, [EnumeratorCancellation] CancellationToken token = new CancellationToken())
  {
    // This await is already complete, so it does no asynchronous work; everything after it runs
    // synchronously during iteration.
    await Task.CompletedTask.ConfigureAwait(false);
    foreach (var property in _logEnumerationProperties.GetDiagnosticToolEnumerationProperties())
    {
      foreach (var fileInfo in _appLogFileEnumerator.EnumerateAppLogFiles(property.Path, property.Pattern, property.Filter))
      {
        yield return new FileGathererEntry(fileInfo, property.Scope);
      }
    }
  }
}
