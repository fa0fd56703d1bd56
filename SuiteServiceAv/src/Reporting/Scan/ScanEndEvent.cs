/*
 * Defines the JSON payload reported when a scan ends, with a duration and a notes object; the
 * reporting service uses it for both completed and canceled scans.
 */
using System;
using Foundation.Common.Serialization.Json;
using Foundation.Tracking.Declarative;
using Newtonsoft.Json;

namespace Suite.Service.Av.Reporting.Scan
{
  [EventMetadata("scan_end")]
  public class ScanEndEvent : ScanEvent
  {
    #region Public properties

    /// <summary>
    /// The value comes from the scan's elapsed time.
    /// </summary>
    [JsonProperty("duration")]
    [JsonConverter(typeof(UnixTimeConverter))]
    public TimeSpan Duration { get; set; }

    [JsonProperty("notes")]
    public ScanEndEventDetails Details { get; set; }

    #endregion
  }
}
