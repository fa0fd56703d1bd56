/*
 * Declares a tracking event tagged "other_report" that carries every ThreatDetectedEventArgs value
 * plus an action string. Its JSON keys are set through Newtonsoft.Json attributes rather than
 * taken from the property names.
 */
using System;
using Foundation.Tracking.Declarative;
using Newtonsoft.Json;

namespace Calvotor.Aura.Scanner.Tracking;

[EventMetadata("other_report")]
internal class HashEmptyEvent
{
    [JsonProperty("action")]
    public string Action { get; init; }
    [JsonProperty("file")]
    public string FilePath { get; init; }
    [JsonProperty("malware")]
    public string MalwareName { get; init; }
    [JsonProperty("detection_source")]
    public string DetectionSource { get; init; }
    [JsonProperty("unpacker")]
    public string UnpackerType { get; init; }
    [JsonProperty("md5")]
    public string MD5Hash { get; init; }
    [JsonProperty("pe_hash")]
    public string PEHash { get; init; }
    [JsonProperty("online_scan_required")]
    public bool IsOnlineScanRequired { get; init; }
    [JsonProperty("detection_unsafe")]
    public bool IsDetectionUnsafe { get; init; }
    [JsonProperty("scope_cancellable")]
    public bool IsScopeCancellable { get; init; }
    /// <summary>
    /// Unlike ThreatDetectedEventArgs, FileType is a string here, so a ScanFileType value must be
    /// converted before it is assigned.
    /// </summary>
    [JsonProperty("file_type")]
    public string FileType { get; init; }
}
