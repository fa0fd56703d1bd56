/*
 * Holds the end-of-scan figures for an antivirus platform event. Each is written under a
 * snake_case contract name next to the fields inherited from the scan event base record.
 */
using System.Runtime.Serialization;

namespace Suite.Service.Av.AuraPlatform.Events
{
    [DataContract]
    internal record ScanEndPlatformEventData : ScanPlatformEventData
    {
        [DataMember(Name = "file_count", IsRequired = true)]
        public long FilesScanned { get; init; }
        
        [DataMember(Name = "files_discovered", IsRequired = true)]
        public long FilesDiscovered { get; init; }
        
        [DataMember(Name = "issue_count", IsRequired = true)]
        public long ThreatsFound { get; init; }
        
        /// <summary>
        /// Both time values are whole seconds. IsRequired makes a data contract reader reject input
        /// that lacks the member.
        /// </summary>
        [DataMember(Name = "duration", IsRequired = true)]
        public long ScanDurationSeconds { get; init; }
        
        [DataMember(Name = "completion_timestamp", IsRequired = true)]
        public long ScanEndTimestampSeconds { get; init; }
    }
}
