/*
 * Keeps only the files whose name begins with the diagnostics data zip prefix constant, leaving
 * order and everything else unchanged.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using Foundation.Diagnostics;
using Foundation.Diagnostics.LogsGatherers.Filters;

namespace Suite.Diagnostics.Filters
{
    internal class DiagnosticToolLogFilesFilter : IDiagnosticToolLogFilesFilter
    {
        public IEnumerable<IFileInfo> FilterResults(IEnumerable<IFileInfo> files)
        {
            return files.Where(p => p.Name.StartsWith(DiagnosticsConstants.SdpDiagnosticsDataZip));
        }
    }
}
