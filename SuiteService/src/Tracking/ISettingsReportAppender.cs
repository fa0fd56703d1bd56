using System.Collections.Generic;

namespace Suite.Service.Tracking
{
  /// <summary>
  /// Interface for appending settings report data to telemetry events.
  /// </summary>
  public interface ISettingsReportAppender
  {
    /// <summary>
    /// Enumerates the setting values.
    /// </summary>
    /// <returns>Enumerable collection of key value pairs where value can be any object.</returns>
    IEnumerable<KeyValuePair<string, object>> EnumerateSettings();
  }
}
