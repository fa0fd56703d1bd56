/*
 * Carries a false-positive report tagged with the event name "av_false_positive", and serializes
 * its properties under snake_case JSON keys.
 */
using Foundation.Tracking.Declarative;
using Newtonsoft.Json;

namespace Suite.Service.Av.Reporting.Feedback
{
  [EventMetadata("av_false_positive")]
  public class FalsePositiveEvent
  {
    [JsonProperty("file_hash")]
    public string FileHash { get; set; }

    [JsonProperty("file_path")]
    public string FilePath { get; set; }

    [JsonProperty("file_name")]
    public string FileName { get; set; }

    [JsonProperty("user_note")]
    public string UserNote { get; set; }

    /// <summary>
    /// The three file fields start as empty strings rather than null. UserNote is not set here and
    /// stays null until it is assigned.
    /// </summary>
    public FalsePositiveEvent()
    {
      FileHash = string.Empty;
      FilePath = string.Empty;
      FileName = string.Empty;
    }
  }
}
