/*
 * Lists the files directly inside one directory that match a search pattern, then passes that list
 * through the given filter and returns the filter's result. A missing directory yields an empty
 * list. A security or access failure while listing is logged as an error and is not thrown, so the
 * filter still runs on an empty or partial list.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Foundation.Annotations;
using Foundation.Diagnostics.LogsGatherers.Filters;
using Microsoft.Extensions.Logging;
using System.IO.Abstractions;
using System.Runtime.CompilerServices;
using System.Security;

namespace Foundation.Diagnostics.LogsGatherers;

internal class AppLogFilesEnumerator(ILogger<AppLogFilesEnumerator> logger, IFileSystem fileSystem) : IAppLogFilesEnumerator
{
  private readonly ILogger _logger = Check.NotNull(logger, nameof(logger));
  private readonly IFileSystem _fileSystem = Check.NotNull(fileSystem, nameof(fileSystem));

  public IEnumerable<IFileInfo> EnumerateAppLogFiles(string path, string searchPattern, ILogFilesFilter filter)
  {
    var fileInfos = new List<IFileInfo>();
    var directoryInfo = _fileSystem.DirectoryInfo.FromDirectoryName(path);
    if (directoryInfo.Exists)
    {
      try
      {
        // Files in subdirectories are not listed, and files added before an exception stay in the
        // list.
        foreach (var file in directoryInfo.EnumerateFiles(searchPattern, SearchOption.TopDirectoryOnly))
        {
          fileInfos.Add(file);
        }
      }
      catch (SecurityException ex)
      {
        _logger.LogError(ex, "Could not access directory '{FullName}'.", directoryInfo.FullName);
      }
      catch (UnauthorizedAccessException ex)
      {
        _logger.LogError(ex, "Could not access directory '{FullName}'.", directoryInfo.FullName);
      }
    }

    return filter.FilterResults(fileInfos);
  }
}
