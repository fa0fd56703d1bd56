/*
 * Declares a filter that maps a sequence of log file infos to a filtered sequence.
 */
using System.Collections.Generic;
using System.IO.Abstractions;

namespace Foundation.Diagnostics.LogsGatherers.Filters;

public interface ILogFilesFilter
{
    IEnumerable<IFileInfo> FilterResults(IEnumerable<IFileInfo> files);
}
