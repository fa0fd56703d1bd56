/*
 * Declares an internal enumerator of app log files that takes a path, a search pattern and a log
 * files filter.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using Foundation.Diagnostics.LogsGatherers.Filters;

namespace Foundation.Diagnostics.LogsGatherers;

internal interface IAppLogFilesEnumerator
{
    IEnumerable<IFileInfo> EnumerateAppLogFiles(string path, string searchPattern, ILogFilesFilter filter);
}
