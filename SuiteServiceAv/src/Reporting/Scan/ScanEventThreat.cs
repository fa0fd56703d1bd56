/*
 * Describes one threat found by a scan, mapped to JSON keys such as "hash" for FileHash.
 */
using Newtonsoft.Json;

namespace Suite.Service.Av.Reporting.Scan
{
  public class ScanEventThreat
  {
    /// <summary>
    /// The properties are init-only, so their values can only be set in an object initializer or
    /// during deserialization.
    /// </summary>
    [JsonProperty("path")]
    public string Path { get; init; }

    [JsonProperty("hash")]
    public string FileHash { get; init; }

    [JsonProperty("resolution")]
    public string Resolution { get; init; }

    [JsonProperty("type")]
    public string Type { get; init; }

    [JsonProperty("name")]
    public string Name { get; init; }

    [JsonProperty("scanner_type")]
    public string ScannerType { get; init; }

    [JsonProperty("unpacker_type")]
    public string UnpackerType { get; init; }
  }
}
