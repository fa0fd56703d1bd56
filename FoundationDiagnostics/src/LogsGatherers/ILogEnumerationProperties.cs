/*
 * Supplies a sequence of log enumeration properties for the logs gatherers.
 */
using System.Collections.Generic;

namespace Foundation.Diagnostics.LogsGatherers;

public interface ILogEnumerationProperties
{
    IEnumerable<LogEnumerationProperty> GetLogEnumerationProperties();
}
