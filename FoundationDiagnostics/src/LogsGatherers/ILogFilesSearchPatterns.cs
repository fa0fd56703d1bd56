/*
 * Declares an internal source of two search-pattern sequences, one for app logs and one for Msi
 * logs.
 */
using System.Collections.Generic;

namespace Foundation.Diagnostics.LogsGatherers;

internal interface ILogFilesSearchPatterns
{
    IEnumerable<string> AppLogSearchPatterns { get; }
    IEnumerable<string> MsiLogSearchPatterns { get; }
}
