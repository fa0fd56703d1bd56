/*
 * Holds the notes attached to scan reports: the scanned-file and threat counts plus the list of
 * threats, all set once at construction. The reporting service also attaches it to start events,
 * where only the scan type is set and the counts stay zero.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Suite.Service.Av.Reporting.Scan
{
  public class ScanEndEventDetails : ScanEventDetails
  {
    private readonly long filesScannedCount;
    private readonly long threatsFound;
    private readonly ICollection<ScanEventThreat> threats;

    #region Public properties

    [JsonProperty("scanned_total")]
    public long FilesScannedCount { get => filesScannedCount; init => filesScannedCount = value; }

    [JsonProperty("found_threats")]
    public long ThreatsFound { get => threatsFound; init => threatsFound = value; }

    /// <summary>
    /// This property has no setter, so callers fill the list created in the constructor, and an
    /// empty list is serialized when no threats were found.
    /// </summary>
    [JsonProperty("threats")]
    public ICollection<ScanEventThreat> Threats => threats;

    #endregion

    public ScanEndEventDetails()
    {
      threats = new List<ScanEventThreat>();
    }
  }
}
