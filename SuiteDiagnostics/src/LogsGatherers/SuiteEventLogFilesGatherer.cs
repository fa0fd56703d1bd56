/*
 * Configures the shared event log gathering with a provider-name query for the suite's service and
 * a fixed list of Application log entries.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using Foundation.Diagnostics.LogsGatherers;
using Suite.Identity;

namespace Suite.Diagnostics.LogsGatherers;

internal sealed class SuiteEventLogFilesGatherer : EventLogFilesGathererBase
{
  private readonly string _eventLogQuery;

  private readonly IEnumerable<(string logName, string backupFileName)> _eventLogList;

  public SuiteEventLogFilesGatherer(IFileSystem fileSystem) : base(fileSystem)
  {
    // Matches providers whose name equals either display name; event log queries compare names
    // exactly.
    _eventLogQuery = "*[System[Provider[@Name='" + Defs.ProductVersionedServiceDisplayName + "' or @Name='" +
                     Defs.ProductVersionedServiceDisplayName2 + "']]]";

    // Both pairs name the Application log; the second element of each is passed on as the
    // backupFileName value.
    _eventLogList = new[]
    {
      ("Application", ".NET Runtime"),
      ("Application", "Application Error"),
    };
  }

  protected override string EventLogQuery => _eventLogQuery;

  protected override IEnumerable<(string logName, string backupFileName)> EventLogList => _eventLogList;
}
