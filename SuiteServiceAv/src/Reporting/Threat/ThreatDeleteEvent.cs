/*
 * Declares the JSON shape of threat events. ThreatEvent carries an attempt id and a details object
 * with processed and not-processed counts and a list of per-threat entries; subclasses only add an
 * event name through EventMetadata.
 */
using Foundation.Tracking.Declarative;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

namespace Suite.Service.Av.Reporting.Threat
{
    [EventMetadata("threat_delete")]
    public class ThreatDeleteEvent : ThreatEvent { }

    public class ThreatEvent
    {
        [JsonProperty("caid")]
        public Guid CheckAttemptId { get; set; }
        /// <summary>
        /// Details is get-only and created with the event, so callers set counts and add threats on
        /// it rather than replace it.
        /// </summary>
        [JsonProperty("notes")]
        public ThreatEventDetails Details { get; } = new();
    }

    public class ThreatEventDetails
    {
        [JsonProperty("processed_threats")]
        public int ThreatsProcessedCount { get; set; }
        [JsonProperty("not_processed_threats")]
        public int ThreatsNotProcessedCount { get; set; }
        [JsonProperty("threats")]
        public ICollection<ThreatEventThreat> Threats { get; } = new List<ThreatEventThreat>();
    }

    /// <summary>
    /// Properties are init-only, so an entry cannot change after it is created.
    /// </summary>
    public class ThreatEventThreat
    {
        [JsonProperty("path")]
        public string Path { get; init; }
        [JsonProperty("hash")]
        public string FileHash { get; init; }
        [JsonProperty("is_processed")]
        public bool IsProcessed { get; init; }
        [JsonProperty("type")]
        public string Type { get; init; }
        [JsonProperty("name")]
        public string Name { get; init; }
        [JsonProperty("scanner_type")]
        public string ScannerType { get; init; }
    }
}
