/*
 * Declares a tracking event tagged "other_report" whose three init-only strings serialize through
 * Newtonsoft.Json as action, file and scan_result.
 */
using System;
using Foundation.Tracking.Declarative;
using Newtonsoft.Json;

namespace Calvotor.Aura.Scanner.Tracking
{
    [EventMetadata("other_report")]

    internal class FileScanResultEvent
    {
        [JsonProperty("action")]
        public string Action { get; init; }
        [JsonProperty("file")]
        public string FileName { get; init; }
        [JsonProperty("scan_result")]
        public string ScanResult { get; init; }

    }
}
