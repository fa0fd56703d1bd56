/*
 * Base for the scan reports, holding a check-attempt id shared by a scan's start and end reports.
 * It also carries an error code and text, which stay at 0 and null unless the service sets them
 * for a canceled scan.
 */
using System;
using Newtonsoft.Json;

namespace Suite.Service.Av.Reporting.Scan
{
  public abstract class ScanEvent
  {
    #region Public properties

    [JsonProperty("caid")]
    public Guid CheckAttemptId { get; set; }

    #endregion

    #region Protected constructor

    protected ScanEvent()
    { }

    #endregion

    #region Public properties

    [JsonProperty("error")]
    public string ErrorDescription { get; set; }

    [JsonProperty("error_code")]
    public int ErrorCode { get; set; }

    #endregion
  }
}
