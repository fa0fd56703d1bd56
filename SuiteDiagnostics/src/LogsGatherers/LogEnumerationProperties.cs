/*
 * Wraps another log enumeration source and appends entries for the Av.Aura.Temp folder, first
 * under the common temp paths and then under every per-user temp path from the path catalog.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Diagnostics;
using Foundation.Diagnostics.LogsGatherers;
using Foundation.Diagnostics.LogsGatherers.Filters;

namespace Suite.Diagnostics.LogsGatherers;

internal class LogEnumerationProperties : LogEnumerationPropertiesBase
{
  private readonly ILogEnumerationProperties _decoratee;

  private readonly IDiagnosticsPathCatalog _pathCatalog;

  public LogEnumerationProperties(ILogEnumerationProperties decoratee, IDiagnosticsPathCatalog pathCatalog)
  {
    Check.NotNull(decoratee);
    Check.NotNull(pathCatalog);

    _decoratee = decoratee;
    _pathCatalog = pathCatalog;
  }

  public override IEnumerable<LogEnumerationProperty> GetLogEnumerationProperties()
  {
    // The same folder name list is reused for the common search and for each per-user search.
    var tempFolderNames = new[] {"Av.Aura.Temp"};

    IEnumerable<LogEnumerationProperty> properties = _decoratee.GetLogEnumerationProperties().Concat(
      GetProperties(_pathCatalog.EnumerateCommonTempPaths(), tempFolderNames, DefaultLogFilesFilter.Instance, string.Empty));

    // Each pair supplies its path set as Value and its Key as the last argument, where the common
    // search above passes an empty string instead.
    foreach (var item in _pathCatalog.EnumerateAllUsersTempPaths())
    {
      properties = properties.Concat(
        GetProperties(item.Value, tempFolderNames, DefaultLogFilesFilter.Instance, item.Key));
    }

    return properties;
  }
}
