/*
 * Supplies the diagnostic tool's log enumeration properties as a sequence.
 */
using System.Collections.Generic;

namespace Foundation.Diagnostics.LogsGatherers;

public interface IDiagnosticToolEnumerationProperties
{
    IEnumerable<LogEnumerationProperty> GetDiagnosticToolEnumerationProperties();
}
