/*
 * Snapshot of a running scan: reason, progress, file and threat counts, file names and timing,
 * compared by value as a record.
 */
namespace Suite.Service.Av
{
    using System;
    using Foundation.Common;

    public sealed record CurrentScanInfo
    {
        /// <summary>
        /// Settable, unlike the init-only members, so an Id can be assigned after construction.
        /// </summary>
        public Guid Id { get; set; }

        public Reason Reason { get; init; } = Foundation.Common.Reason.Empty;

        public Percentage Progress { get; init; }

        public long FilesScannedCount { get; init; }

        public long ThreatsFound { get; init; }

        public string LastScannedFile { get; init; } = string.Empty;

        public string OneOfScanningFile { get; init; } = string.Empty;

        public DateTimeOffset StartedAt { get; init; }

        public TimeSpan ElapsedTime { get; init; }

        public TimeSpan EstimatedTime { get; init; }
    }
}
