/*
 * Start-of-scan event named "scan_start", extending ScanEvent with a reason string.
 */
using Foundation.Tracking.Declarative;
using Newtonsoft.Json;

namespace Suite.Service.Av.Reporting.Scan
{
  [EventMetadata("scan_start")]
  public class ScanStartEvent : ScanEvent
  {
    [JsonProperty("reason")]
    public string Reason { get; set; }

    /// <summary>
    /// Serialized under the key "notes", not "details".
    /// </summary>
    [JsonProperty("notes")]
    public ScanEventDetails Details { get; set; }
  }
}
