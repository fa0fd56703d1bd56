/*
 * Base notes holding the scan type, which the service fills with the lowercased type name and
 * which can only be set during initialization.
 */
using Newtonsoft.Json;

namespace Suite.Service.Av.Reporting.Scan
{
  public class ScanEventDetails
  {
    private readonly string scanType;

    #region Public properties

    [JsonProperty("scan_type")]
    public string ScanType { get => scanType; init => scanType = value; }

    #endregion
  }
}
