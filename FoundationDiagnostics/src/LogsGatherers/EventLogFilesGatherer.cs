/*
 * Picks the Application, System and Security event logs and exports every event of each, using the
 * query "*", to a backup file named after that log.
 */
using System.Diagnostics.Eventing.Reader;
using System.IO.Abstractions;

namespace Foundation.Diagnostics.LogsGatherers;

internal sealed class EventLogFilesGatherer : EventLogFilesGathererBase
{
  private readonly string _eventLogQuery;
  private readonly IEnumerable<(string logName, string backupFileName)> _eventLogList;

  public EventLogFilesGatherer(IFileSystem fileSystem) : base(fileSystem)
  {
    _eventLogQuery = "*";
    // The order in this list is the order of export and of the yielded entries.
    _eventLogList = [
      (logName: "Application", backupFileName: "EventLogFilesGatherer.Application"),
      (logName: "System", backupFileName: "EventLogFilesGatherer.System"),
      (logName: "Security", backupFileName: "EventLogFilesGatherer.Security")
    ];
  }

  protected override string EventLogQuery => _eventLogQuery;

  protected override IEnumerable<(string logName, string backupFileName)> EventLogList => _eventLogList;
}
