using Foundation.Common;
using Foundation.Rpc;
using System;
using System.Runtime.Serialization;

namespace Suite.Common.Av.Communication.Callbacks
{
    /// <summary>
    /// Update information about the custom scan invoked earlier.
    /// </summary>
    [DataContract]
    public sealed record CurrentScanInfoCallback : Callback
    {
        /// <summary>
        /// An identifier for the scanning processs started earlier.
        /// </summary>
        [DataMember]
        public required Guid Id { get; init; } = Guid.Empty;

        /// <summary>
        /// This is set to <see cref="CommonResult.Succeeded"/> when exiting customscan normally, otherwice the other failure 
        /// reasons are included.
        /// <para> The possibility of other reason being <see cref="CommonResult.Cancelled"/> is quite slim,
        /// as we don't have cancel button for customscan. </para>
        /// </summary>
        [DataMember]
        public required Reason Reason { get; init; } = Reason.Empty;

        /// <summary>
        /// <see cref="Percentage"/> progress from current scanning, anywhere between 0.0 →1.0.
        /// </summary>
        [DataMember]
        public required Percentage Progress { get; init; }

        /// <summary>
        /// How many files have been scanned.
        /// </summary>
        [DataMember]
        public required long FilesScannedCount { get; init; }

        /// <summary>
        /// How many malware threats has been found.
        /// </summary>
        [DataMember]
        public required long ThreatsFound { get; init; }

        /// <summary>
        /// The last end-finished scanned file. This name containts a file name, not the full path to file.
        /// <para> See the <see cref="OneOfScanningFile"/> to find out the file in current progress. </para>
        /// </summary>
        [DataMember]
        public required string LastScannedFile { get; init; } = string.Empty;

        /// <summary>
        /// One(perhaps not the only) of files under scanning process from many at the very moment. 
        /// <para/>
        /// <para>This name containts a file name, not the full path to file.</para>
        /// </summary>
        [DataMember]
        public required string OneOfScanningFile { get; init; } = string.Empty;

        /// <summary>
        /// When this scanning process/session STARTED.
        /// </summary>
        [DataMember]
        public required DateTimeOffset StartedAt { get; init; }

        /// <summary>
        /// Time spent already durying the scanning process.
        /// </summary>
        [DataMember]
        public required TimeSpan ElapsedTime { get; init; }

        /// <summary>
        /// Estimated time left based on the progress and resource usage.
        /// <para>
        /// This is an estimate based on current scan progress and is available on Core versions greater than 26.3.
        /// Older versions report zero as the estimated time.
        /// </para>
        /// </summary>
        [DataMember]
        public required TimeSpan EstimatedTime { get; init; }
    }
}
